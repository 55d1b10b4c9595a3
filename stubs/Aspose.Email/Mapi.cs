// Replacement for Aspose.Email's MAPI message view (Aspose.Email is paid and not served): the
// members src/ calls, read from the MimeKit message behind a MailMessage.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MimeKit;

namespace Aspose.Email.Mapi
{
	public class MapiConversionOptions
	{
		public static MapiConversionOptions UnicodeFormat { get; } = new MapiConversionOptions();
	}

	public class MapiRecipient
	{
		public string EmailAddress { get; }
		internal MapiRecipient(string address) { EmailAddress = address; }
	}

	public class MapiRecipientCollection : List<MapiRecipient>
	{
	}

	public class MapiAttachment
	{
		public string LongFileName { get; }
		public string DisplayName { get; }
		public string FileName { get; }
		public byte[] BinaryData { get; }

		internal MapiAttachment(MimePart part)
		{
			LongFileName = DisplayName = FileName = part.FileName;
			using var content = new MemoryStream();
			part.Content?.DecodeTo(content);
			BinaryData = content.ToArray();
		}

		public void Save(string path) => File.WriteAllBytes(path, BinaryData);
	}

	public class MapiAttachmentCollection : List<MapiAttachment>
	{
	}

	public class MapiMessage
	{
		public MapiRecipientCollection Recipients { get; } = new MapiRecipientCollection();
		public DateTime DeliveryTime { get; private set; }
		public string Subject { get; private set; }
		public string Body { get; private set; }
		public string SenderEmailAddress { get; private set; }
		public string DisplayTo { get; private set; }
		public string DisplayCc { get; private set; }
		public MapiAttachmentCollection Attachments { get; } = new MapiAttachmentCollection();

		/// <summary>Display lists join names (else addresses) with "; "; attachments include inline parts.</summary>
		public static MapiMessage FromMailMessage(MailMessage message, MapiConversionOptions options)
		{
			// The options argument is never read, so every conversion gives the same result; in
			// Aspose.Email the conversion options choose how the MAPI message stores its strings,
			// such as Unicode or ANSI.
			MimeMessage mime = message.Mime;
			static string Display(InternetAddressList list) => string.Join("; ", list.Mailboxes.Select(m => string.IsNullOrEmpty(m.Name) ? m.Address : m.Name));
			var mapi = new MapiMessage
			{
				DeliveryTime = message.Date,
				Subject = mime.Subject ?? "",
				Body = mime.TextBody ?? mime.HtmlBody ?? "",
				SenderEmailAddress = message.From.Address,
				DisplayTo = Display(mime.To),
				DisplayCc = Display(mime.Cc),
			};
			mapi.Recipients.AddRange(mime.To.Mailboxes.Concat(mime.Cc.Mailboxes).Concat(mime.Bcc.Mailboxes).Select(m => new MapiRecipient(m.Address)));
			mapi.Attachments.AddRange(mime.BodyParts.OfType<MimePart>().Where(p => p.IsAttachment || p.ContentId != null).Select(p => new MapiAttachment(p)));
			return mapi;
		}
	}
}
