/*
 * Runs the built program as a child process in a throwaway home folder, feeds it a script of
 * console commands on standard input, and keeps what it printed so tests can read back shown
 * controls, log files and the export folder. Before sending the script, Run replaces {data} and
 * {dest} with the Data and Dest folders. Mbox writes the input mailboxes those scripts point at.
 * Dispose deletes the whole home folder, so each App starts empty.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

namespace MacMBoxExport.Tests
{
	/// <summary>
	/// Runs the program as a user does: its console commands on standard input, in a home folder of
	/// its own, and keeps what it printed.
	/// </summary>
	public sealed class App : IDisposable
	{
		public string Home { get; } = Directory.CreateTempSubdirectory("mboxdup-").FullName;
		/// <summary>
		/// CreateDirectory runs on every read, so the folder exists before a test writes into it,
		/// and it does nothing when the folder is already there.
		/// </summary>
		public string Data => Directory.CreateDirectory(Path.Combine(Home, "data")).FullName;
		public string Dest => Directory.CreateDirectory(Path.Combine(Home, "dest")).FullName;
		public string LogFolder => Path.Combine(Home, "Desktop", "TalsaTix", "MBOXDuplicateRemover");
		public string Output { get; private set; } = "";

		public string Run(string script, params (string, string)[] environment)
		{
			var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "MacMBoxExport.dll"))
			{
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
			};
			// HOME and TMPDIR both point into Home, so logs, settings and temporary files land
			// where Dispose removes them. Dropping XDG_CONFIG_HOME makes .NET's ApplicationData
			// fall back to HOME/.config.
			start.Environment["HOME"] = Home;
			start.Environment["TMPDIR"] = Home;
			start.Environment.Remove("XDG_CONFIG_HOME");
			foreach (var (name, value) in environment)
				start.Environment[name] = value;
			using Process process = Process.Start(start);
			// Both pipes start draining before the script is written, so the child cannot block on
			// a full output pipe while the test is still writing its input.
			var output = process.StandardOutput.ReadToEndAsync();
			var error = process.StandardError.ReadToEndAsync();
			process.StandardInput.Write(script.Replace("{data}", Data).Replace("{dest}", Dest));
			process.StandardInput.Close();
			if (!process.WaitForExit(TimeSpan.FromMinutes(3)))
				process.Kill(true);
			// Standard error is appended after standard output, not interleaved with it, so alerts
			// written to either stream are found by Contains but not in order.
			Output = output.Result + error.Result;
			return Output;
		}

		/// <summary>The lines that `show NAME` printed last, without the name.</summary>
		public string[] Shown(string name)
		{
			// An example: from "x\nTab1Table: 1 rows\n* /d/b.mbox\n" the result is ["1 rows",
			// "/d/b.mbox"]. Only the last "NAME: " block counts, and the two-character selection
			// or indent prefix is cut off from each following line.
			string[] lines = Output.Split('\n').Select(l => l.TrimEnd('\r')).ToArray();
			int at = Array.FindLastIndex(lines, l => l.StartsWith(name + ": "));
			Assert.True(at >= 0, $"{name} was not shown in:\n{Output}");
			var shown = new List<string> { lines[at].Substring(name.Length + 2) };
			shown.AddRange(lines.Skip(at + 1).TakeWhile(l => l.StartsWith("  ") || l.StartsWith("* ")).Select(l => l.Substring(2).Trim()));
			return shown.ToArray();
		}

		public string Log(string name) => File.Exists(Path.Combine(LogFolder, name)) ? File.ReadAllText(Path.Combine(LogFolder, name)) : "";

		/// <summary>The one export folder, dest/TalsaTix_time.</summary>
		public string Exported => Directory.GetDirectories(Dest, "TalsaTix_*").Single();

		public void Dispose() => Directory.Delete(Home, true);
	}

	/// <summary>Writes mbox files of plain messages.</summary>
	public static class Mbox
	{
		public static string Mail(string from = "Ann <ann@example.com>", string to = "bob@example.com", string subject = "Hello",
			string body = "Hi Bob", string date = "Mon, 1 Jan 2024 10:00:00 +0000", string cc = null, string labels = null, string attachment = null)
		{
			var mail = new StringBuilder($"From: {from}\nTo: {to}\n");
			if (cc != null)
				mail.Append($"Cc: {cc}\n");
			mail.Append($"Subject: {subject}\nDate: {date}\n");
			if (labels != null)
				mail.Append($"X-Gmail-Labels: {labels}\n");
			if (attachment == null)
				return mail.Append($"\n{body}\n").ToString();
			return mail.Append("MIME-Version: 1.0\nContent-Type: multipart/mixed; boundary=\"b\"\n\n--b\nContent-Type: text/plain\n\n" + body +
				"\n--b\nContent-Type: application/octet-stream; name=\"a.bin\"\nContent-Disposition: attachment; filename=\"a.bin\"\n\n" + attachment + "\n--b--\n").ToString();
		}

		public static string Write(string path, params string[] mails)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			// Each message gets the same "From " separator line and a trailing blank line. Body
			// lines that begin "From " are quoted as ">From ", so Count sees one separator per
			// message.
			File.WriteAllText(path, string.Concat(mails.Select(m => "From sender@example.com Mon Jan  1 00:00:00 2024\n" + m.Replace("\nFrom ", "\n>From ") + "\n")));
			return path;
		}

		/// <summary>The messages of an mbox as the separator lines count them.</summary>
		public static int Count(string path) => File.ReadAllLines(path).Count(l => l.StartsWith("From "));
	}
}
