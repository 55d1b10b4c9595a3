// Replacement for Aspose.Email's mbox storage (Aspose.Email is paid and not served): an mboxrd
// reader and writer. Each message starts with a "From " line; a body line ">*From " gets one
// more '>' when written and loses one when read. Messages are parsed by MimeKit.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using MimeKit;

namespace Aspose.Email.Storage.Mbox
{
	public class MboxLoadOptions
	{
	}

	public class MboxSaveOptions
	{
	}

	public class MboxrdStorageReader : IDisposable
	{
		static readonly Regex Quoted = new Regex("^>+From ");
		readonly Stream stream;
		bool started;

		public MboxrdStorageReader(Stream stream, MboxLoadOptions options) { this.stream = stream; }

		static bool IsSeparator(byte[] line) => line.Length >= 5 && Encoding.ASCII.GetString(line, 0, 5) == "From ";

		byte[] ReadLine()
		{
			var line = new List<byte>();
			int b;
			while ((b = stream.ReadByte()) != -1)
			{
				line.Add((byte)b);
				if (b == '\n')
					break;
			}
			return line.Count == 0 ? null : line.ToArray();
		}

		/// <summary>The next message, or null at the end of the mailbox.</summary>
		public MailMessage ReadNextMessage()
		{
			byte[] line;
			if (!started)
			{
				while ((line = ReadLine()) != null && !IsSeparator(line)) { }
				started = true;
				if (line == null)
					return null;
			}
			var lines = new List<byte[]>();
			while ((line = ReadLine()) != null)
			{
				if (IsSeparator(line))
					break;
				lines.Add(Quoted.IsMatch(Encoding.ASCII.GetString(line, 0, Math.Min(line.Length, 200))) ? line.Skip(1).ToArray() : line);
			}
			if (lines.Count > 0 && lines[^1].All(c => c == '\r' || c == '\n'))
				lines.RemoveAt(lines.Count - 1);
			if (lines.Count == 0 && line == null)
				return null;
			using var message = new MemoryStream(lines.SelectMany(l => l).ToArray());
			return new MailMessage(MimeMessage.Load(message));
		}

		/// <summary>Counts the messages from the start of the stream, then goes back to where it was.</summary>
		public int GetTotalItemsCount()
		{
			long position = stream.Position;
			stream.Position = 0;
			int count = 0;
			byte[] line;
			while ((line = ReadLine()) != null)
				if (IsSeparator(line))
					count++;
			stream.Position = position;
			return count;
		}

		public void Dispose()
		{
		}
	}

	public class MboxrdStorageWriter : IDisposable
	{
		static readonly Regex Quotable = new Regex("^>*From ", RegexOptions.Multiline);
		readonly StreamWriter writer;

		public MboxrdStorageWriter(Stream stream, MboxSaveOptions options)
		{
			writer = new StreamWriter(stream, Encoding.Latin1, 65536, leaveOpen: true) { NewLine = "\n" };
		}

		/// <summary>A "From sender date" line, the message with its "From " lines quoted, and an empty line.</summary>
		public void WriteMessage(MailMessage message)
		{
			string sender = message.From.Address.Length > 0 ? message.From.Address : "MAILER-DAEMON";
			DateTime date = message.Mime.Date == DateTimeOffset.MinValue ? DateTime.UtcNow : message.Mime.Date.UtcDateTime;
			writer.WriteLine("From " + sender + " " + date.ToString("ddd MMM dd HH:mm:ss yyyy", System.Globalization.CultureInfo.InvariantCulture));
			using var body = new MemoryStream();
			var format = FormatOptions.Default.Clone();
			format.NewLineFormat = NewLineFormat.Unix;
			message.Mime.WriteTo(format, body);
			writer.Flush();
			string text = Quotable.Replace(Encoding.Latin1.GetString(body.ToArray()), ">$0");
			writer.Write(text.EndsWith("\n") ? text : text + "\n");
			writer.WriteLine();
		}

		public void Dispose() => writer.Flush();
	}
}
