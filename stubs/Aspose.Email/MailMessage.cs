// Replacement for Aspose.Email's MailMessage and its parts (Aspose.Email is paid and not served):
// the members src/ calls, over MimeKit's MimeMessage, writing Outlook .msg through MsgKit and
// reading it back through MsgReader.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using MimeKit;

namespace Aspose.Email
{
	public class MailAddress
	{
		public string Address { get; }
		public string DisplayName { get; }

		public MailAddress(string address, string displayName = "")
		{
			Address = address ?? "";
			DisplayName = displayName ?? "";
		}

		public override string ToString() => DisplayName.Length > 0 ? $"{DisplayName} <{Address}>" : Address;
	}

	public class MailAddressCollection : List<MailAddress>
	{
		internal MailAddressCollection(InternetAddressList list) : base(list.Mailboxes.Select(m => new MailAddress(m.Address, m.Name))) { }
		public override string ToString() => string.Join(", ", this);
	}

	/// <summary>
	/// This stub's resource is empty and carries no content, name or content id, unlike Aspose's,
	/// which holds the part's data. Only the number of resources is meaningful here.
	/// </summary>
	public class LinkedResource
	{
	}

	public class LinkedResourceCollection : List<LinkedResource>
	{
		/// <summary>The parts of a multipart/related beside its root, which is the body they serve.</summary>
		internal LinkedResourceCollection(MimeEntity entity)
		{
			if (entity is MultipartRelated related)
				AddRange(related.Where(p => p != related.Root).Select(p => new LinkedResource()));
		}
	}

	public class AlternateView
	{
		public LinkedResourceCollection LinkedResources { get; }
		internal AlternateView(MimeEntity entity) { LinkedResources = new LinkedResourceCollection(entity); }
	}

	public class AlternateViewCollection : List<AlternateView>
	{
	}

	public class SaveOptions
	{
		public static SaveOptions DefaultMsg { get; } = new SaveOptions();
	}

	public class MailMessage
	{
		internal MimeMessage Mime { get; }

		internal MailMessage(MimeMessage mime) { Mime = mime; }

		public Mime.HeaderCollection Headers => new Mime.HeaderCollection(Mime.Headers);
		public DateTime Date => Mime.Date.UtcDateTime.ToLocalTime();
		public string Subject => Mime.Subject;
		public MailAddress From => new MailAddressCollection(Mime.From).FirstOrDefault() ?? new MailAddress("");
		/// <summary>
		/// Each read builds a new collection from the MIME headers, so adding to To or CC changes
		/// nothing in the message, unlike Aspose, whose collections are live. Subject, From and
		/// Date also have no setter here.
		/// </summary>
		public MailAddressCollection To => new MailAddressCollection(Mime.To);
		public MailAddressCollection CC => new MailAddressCollection(Mime.Cc);

		/// <summary>The inline parts of the HTML body when it is not one of several alternatives.</summary>
		public LinkedResourceCollection LinkedResources => new LinkedResourceCollection(Find<MultipartRelated>(Mime.Body, outsideAlternative: true));

		public AlternateViewCollection AlternateViews
		{
			get
			{
				var views = new AlternateViewCollection();
				if (Find<MultipartAlternative>(Mime.Body, false) is MultipartAlternative alternative)
					views.AddRange(alternative.Select(p => new AlternateView(p)));
				return views;
			}
		}

		static T Find<T>(MimeEntity entity, bool outsideAlternative) where T : Multipart
		{
			if (entity is T found)
				return found;
			if (entity is Multipart multipart && !(outsideAlternative && multipart is MultipartAlternative))
				return multipart.Select(p => Find<T>(p, outsideAlternative)).FirstOrDefault(p => p != null);
			return null;
		}

		/// <summary>Writes an Outlook .msg: addresses, subject, date, bodies, attachments and inline
		/// parts, and the original header block as the transport headers.</summary>
		public void Save(string path, SaveOptions options)
		{
			// The options argument is ignored, and the stub always writes Outlook .msg, unlike
			// Aspose, whose Save writes the format the options name.
			MailboxAddress from = Mime.From.Mailboxes.FirstOrDefault() ?? new MailboxAddress("", "");
			using var email = new MsgKit.Email(new MsgKit.Sender(from.Address, from.Name, MsgKit.Enums.AddressType.Smtp, MsgKit.Enums.MessageFormat.TextAndHtml, false, false), Mime.Subject ?? "", false, false, false);
			foreach (MailboxAddress to in Mime.To.Mailboxes)
				email.Recipients.AddTo(to.Address, to.Name, MsgKit.Enums.AddressType.Smtp, MsgKit.Enums.MapiObjectType.MAPI_MAILUSER, MsgKit.Enums.RecipientRowDisplayType.MessagingUser);
			foreach (MailboxAddress cc in Mime.Cc.Mailboxes)
				email.Recipients.AddCc(cc.Address, cc.Name, MsgKit.Enums.AddressType.Smtp, MsgKit.Enums.MapiObjectType.MAPI_MAILUSER, MsgKit.Enums.RecipientRowDisplayType.MessagingUser);
			email.BodyText = Mime.TextBody;
			email.BodyHtml = Mime.HtmlBody;
			email.SentOn = Mime.Date.UtcDateTime;
			email.InternetMessageId = Mime.MessageId;
			using var headers = new MemoryStream();
			Mime.Headers.WriteTo(headers);
			email.TransportMessageHeadersText = Encoding.UTF8.GetString(headers.ToArray());
			foreach (MimePart part in Mime.BodyParts.OfType<MimePart>().Where(p => p.IsAttachment || p.ContentId != null))
			{
				var content = new MemoryStream();
				part.Content.DecodeTo(content);
				content.Position = 0;
				email.Attachments.Add(content, part.FileName ?? part.ContentId ?? "attachment", -1, !part.IsAttachment, part.ContentId);
			}
			if (File.Exists(path))
				File.Delete(path);
			email.Save(path);
		}

		/// <summary>Reads an Outlook .msg (by its extension) or an .eml file.</summary>
		public static MailMessage Load(string path)
		{
			if (!path.EndsWith(".msg", StringComparison.OrdinalIgnoreCase))
				return new MailMessage(MimeMessage.Load(path));
			using var msg = new MsgReader.Outlook.Storage.Message(path, FileAccess.Read);
			var mime = new MimeMessage();
			if (!string.IsNullOrEmpty(msg.TransportMessageHeaders))
			{
				// The original header block, less the parts that describe the old body.
				using var headers = new MemoryStream(Encoding.UTF8.GetBytes(msg.TransportMessageHeaders.TrimEnd() + "\r\n\r\n"));
				mime.Headers.Clear();
				foreach (Header header in HeaderList.Load(headers).Where(h => !h.Field.StartsWith("Content-", StringComparison.OrdinalIgnoreCase) && h.Id != HeaderId.MimeVersion))
					mime.Headers.Add(header);
			}
			else
			{
				mime.Subject = msg.Subject ?? "";
				mime.From.Add(new MailboxAddress(msg.Sender?.DisplayName ?? "", msg.Sender?.Email ?? ""));
				foreach (var recipient in msg.Recipients)
					(recipient.Type == MsgReader.Outlook.RecipientType.Cc ? mime.Cc : mime.To).Add(new MailboxAddress(recipient.DisplayName ?? "", recipient.Email ?? ""));
				if (msg.SentOn.HasValue)
					mime.Date = msg.SentOn.Value;
			}
			var builder = new BodyBuilder { TextBody = string.IsNullOrEmpty(msg.BodyText) ? null : msg.BodyText, HtmlBody = string.IsNullOrEmpty(msg.BodyHtml) ? null : msg.BodyHtml };
			foreach (var attachment in msg.Attachments.OfType<MsgReader.Outlook.Storage.Attachment>())
			{
				MimeEntity part = attachment.IsInline && builder.HtmlBody != null
					? builder.LinkedResources.Add(attachment.FileName, attachment.Data)
					: builder.Attachments.Add(attachment.FileName, attachment.Data);
				part.ContentId = attachment.ContentId;
			}
			mime.Body = builder.ToMessageBody();
			return new MailMessage(mime);
		}
	}
}

namespace Aspose.Email.Mime
{
	public class HeaderCollection
	{
		readonly HeaderList headers;

		internal HeaderCollection(HeaderList headers) { this.headers = headers; }

		public int Count => headers.Count;
		public string GetKey(int index) => headers[index].Field;

		/// <summary>The raw values of every header of that name, unfolded, encoded words left as they stand.</summary>
		public string[] GetValues(string name) =>
			headers.Where(h => h.Field.Equals(name, StringComparison.OrdinalIgnoreCase))
				.Select(h => Regex.Replace(Encoding.UTF8.GetString(h.RawValue), @"\r?\n(?=[ \t])", "").Trim()).ToArray();
	}
}
