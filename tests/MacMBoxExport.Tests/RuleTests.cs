/*
 * Each test builds its own mbox inputs under app.Data with Mbox.Write, then drives the app through
 * app.Run with a text script of click, pick, toggle, wait and show steps. JobTests supplies the
 * shared mail text and the script steps for adding, scanning and exporting. The assertions read
 * the echoed controls through app.Shown and app.Output, and read the files written under
 * app.Exported. The App instance is disposed at the end of each test.
 */
using System.IO;
using System.Linq;

namespace MacMBoxExport.Tests
{
	/// <summary>The rules the jobs rest on: the tree, the check boxes, the criteria, the dates, the trial.</summary>
	public class RuleTests
	{
		/// <summary>
		/// The order matches the fields array in the criterion test, which looks up the header
		/// prefix for a criterion by its index here.
		/// </summary>
		static readonly string[] Criteria = { "FromCheck", "ToCheck", "CcCheck", "SubCheck", "BodyCheck", "AttCheck", "TimeCheck" };

		[Fact]
		public void Tree_HoldsFoldersMboxFilesAndDecodedGmailLabels()
		{
			using var app = new App();
			Mbox.Write(app.Data + "/Mail/Sent.mbox", JobTests.A);
			Mbox.Write(app.Data + "/Mail/Work/Work.mbox", JobTests.A);
			// Neither this empty file nor notes.txt appears in the expected tree, so both empty
			// files and files without the mbox extension are left out.
			File.WriteAllText(app.Data + "/Mail/empty.mbox", "");
			File.WriteAllText(app.Data + "/Mail/notes.txt", JobTests.A);
			// The labels come in plain, encoded-word B and Q, and IMAP modified UTF-7 forms; the
			// assertion expects each to show decoded.
			Mbox.Write(app.Data + "/gmail.mbox", Mbox.Mail(labels: "Important,Work/Projects,Unread"), Mbox.Mail(labels: "=?UTF-8?B?w4lxdWlwZQ==?="),
				Mbox.Mail(labels: "=?UTF-8?Q?Caf=C3=A9?="), Mbox.Mail(labels: "Re&AOc-u,Work/Projects"));
			app.Run(JobTests.AddFiles("{data}/gmail.mbox") + "click Tab1AddFolder\n{data}/Mail\nclick NextButton\nwait NextButton Enabled True\nshow Tab2Table\n");
			// The rows after the count are eleven items. Important and Unread never appear, and
			// the repeated Work/Projects label yields a single Projects node.
			Assert.Equal(new[] { "11 rows", "[x] All Items", "[x] " + app.Data + "/gmail.mbox", "[x] Work", "[x] Projects", "[x] Équipe", "[x] Café", "[x] Reçu",
				"[x] " + app.Data + "/Mail", "[x] Sent.mbox", "[x] Work", "[x] Work.mbox" }, app.Shown("Tab2Table"));
		}

		[Fact]
		public void NestedLabel_FolderNodeKeepsItsOwnPathWhenALaterLevelStartsWithItsName()
		{
			using var app = new App();
			Mbox.Write(app.Data + "/gmail.mbox", Mbox.Mail(subject: "m1", labels: "Work"), Mbox.Mail(subject: "m2", labels: "Work/Proj/Project1"),
				Mbox.Mail(subject: "m3", labels: "Work/Proj"));
			// row 3 is the "Proj" folder made for m2, row 4 the "Proj" node made for m3; only the folder stays picked
			app.Run(JobTests.Scan("{data}/gmail.mbox") + "toggle Tab2Table 4\nshow Tab2Table\n" + JobTests.Export("click Tab4DefaultFolder\npick PopupNameCon Subject_DD-MM-YYYY\n"));
			// Turning off row 4 leaves the parents mixed ([-]) while the folder row stays checked.
			Assert.Equal(new[] { "5 rows", "[-] All Items", "[-] " + app.Data + "/gmail.mbox", "[-] Work", "[x] Proj", "[ ] Proj" }, app.Shown("Tab2Table"));
			string root = Path.Combine(app.Exported, "data", "gmail.mbox");
			// m1 is not written, because it sits only under the partly picked Work. Names follow
			// the Subject_DD-MM-YYYY pattern with the day and month unpadded. The expected paths
			// use '/', and the ordinal sort keeps their order independent of culture.
			Assert.Equal(new[] { "Work/Proj/Project1/m2_1-1-2024.msg", "Work/Proj/m3_1-1-2024.msg" },
				Directory.GetFiles(root, "*.msg", SearchOption.AllDirectories).Select(f => Path.GetRelativePath(root, f)).OrderBy(f => f, System.StringComparer.Ordinal));
		}

		[Fact]
		public void Scan_OfOnlyEmptyMboxFilesWarnsAndKeepsNextOff()
		{
			using var app = new App();
			File.WriteAllText(app.Data + "/empty.mbox", "");
			// The scan has ended once the stop button turns disabled; Next is shown only after
			// that.
			app.Run(JobTests.AddFiles("{data}/empty.mbox") + "click NextButton\nwait Tab2StopButton Enabled False\n\nshow NextButton\n");
			Assert.Contains("alert Warning: No MBOX File Found | None of the selected files or folders could be read as an MBOX file.", app.Output);
			Assert.StartsWith("\"Next\" state=Off enabled=False", app.Shown("NextButton")[0]);
		}

		[Fact]
		public void Tab2Stop_AsksThenEndsTheScan()
		{
			using var app = new App();
			// Enough files that the scan is still running when Stop is clicked.
			for (int i = 0; i < 300; i++)
				Mbox.Write($"{app.Data}/Mail/f{i:000}.mbox", JobTests.A);
			app.Run("click Tab1AddFolder\n{data}/Mail\nclick NextButton\nclick Tab2StopButton\n1000\nwait Tab2StopButton Enabled False\n\nshow Tab2WaitMessage2\nshow Tab2Table\n");
			Assert.Contains("alert Informational: Aborted | Are you sure, you want to stop ?", app.Output);
			Assert.StartsWith("\"File(s) scanning is aborted\"", app.Shown("Tab2WaitMessage2")[0]);
			// A full scan would print 303 lines: the count, All Items, the folder and 300 files.
			// Fewer lines means the scan stopped early.
			Assert.True(app.Shown("Tab2Table").Length < 303);
		}

		[Theory]
		[InlineData("FromCheck")]
		[InlineData("ToCheck")]
		[InlineData("CcCheck")]
		[InlineData("SubCheck")]
		[InlineData("BodyCheck")]
		[InlineData("AttCheck")]
		[InlineData("TimeCheck")]
		public void Criterion_AloneMakesMailsThatShareItDuplicates(string criterion)
		{
			using var app = new App();
			string Mail(int n) => Mbox.Mail($"P{n} <p{n}@example.com>", $"q{n}@example.com", $"Subject {n}", $"Body {n}", $"Mon, {n} Jan 2024 10:00:00 +0000", $"c{n}@example.com", attachment: "data" + n);
			// The prefixes line up with Criteria. Each line is searched with a leading newline, so
			// "\nBody " matches a line that starts with "Body ".
			string[] fields = { "From: ", "To: ", "Cc: ", "Subject: ", "\nBody ", "data", "Date: " };
			string shared = Mail(1);
			string other = Mail(2);
			int field = System.Array.IndexOf(Criteria, criterion);
			// the second mail takes the first one's value of this criterion only
			string line1 = shared.Split('\n').First(l => ("\n" + l).Contains(fields[field]) && !l.StartsWith("Content"));
			string line2 = other.Split('\n').First(l => ("\n" + l).Contains(fields[field]) && !l.StartsWith("Content"));
			Mbox.Write(app.Data + "/Inbox.mbox", shared, other.Replace(line2, line1), Mail(3));
			// Clicking every other criterion leaves only the tested one in effect.
			string uncheck = string.Concat(Criteria.Where(c => c != criterion).Select(c => $"click {c}\n"));
			app.Run(JobTests.Scan("{data}/Inbox.mbox") + JobTests.Export("click MainDCheck\n" + uncheck) + "show Tab4Table\n");
			// The columns read 3 mails and 1 duplicate; 2 mails are written, mail 1 and mail 3.
			Assert.Equal(new[] { "1 rows", app.Data + "/Inbox.mbox | 3 | 1 | Complete" }, app.Shown("Tab4Table"));
			Assert.Equal(2, Mbox.Count(Path.Combine(app.Exported, "data", "Inbox", "Inbox.mbox")));
		}

		[Fact]
		public void AcrossFolders_FindsDuplicatesInLaterFiles()
		{
			using var app = new App();
			Mbox.Write(app.Data + "/a.mbox", JobTests.A);
			Mbox.Write(app.Data + "/b.mbox", JobTests.A, Mbox.Mail(subject: "Other"));
			app.Run(JobTests.Scan("{data}/a.mbox;{data}/b.mbox") + JobTests.Export("click Check2\nshow Check1\n") + "show Tab4Table\n");
			// Checking Check2 turns Check1 off.
			Assert.Contains("state=Off", app.Shown("Check1")[0]);
			// a.mbox has no duplicates of its own. The copy of A in b.mbox counts as a duplicate,
			// so only "Other" is written for b.
			Assert.Equal(new[] { "2 rows", app.Data + "/a.mbox | 1 | 0 | Complete", app.Data + "/b.mbox | 2 | 1 | Complete" }, app.Shown("Tab4Table"));
			Assert.Equal(1, Mbox.Count(Path.Combine(app.Exported, "data", "b", "b.mbox")));
		}

		[Fact]
		public void DayLists_FollowFebruaryAndLeapYears()
		{
			using var app = new App();
			// Day 31 (or 30) is clamped to 28 for February 2023. The selection stays at 28 while
			// the list grows to 29 for 2024 and to 31 for March or April.
			app.Run("click DateRange\npick SYear 2023\npick SDate 31\npick SMonth Feb\nshow SDate\npick SYear 2024\nshow SDate\npick SMonth Mar\nshow SDate\n" +
				"pick EYear 2023\npick EDate 30\npick EMonth Feb\nshow EDate\npick EYear 2024\nshow EDate\npick EMonth Apr\nshow EDate\n");
			string Days(int last) => string.Join(",", Enumerable.Range(1, last));
			string[] shown = app.Output.Split('\n').Where(l => l.StartsWith("SDate: ") || l.StartsWith("EDate: ")).ToArray();
			Assert.Equal(new[] {
				$"SDate: \"28\" items={Days(28)} enabled=True hidden=False", $"SDate: \"28\" items={Days(29)} enabled=True hidden=False", $"SDate: \"28\" items={Days(31)} enabled=True hidden=False",
				$"EDate: \"28\" items={Days(28)} enabled=True hidden=False", $"EDate: \"28\" items={Days(29)} enabled=True hidden=False", $"EDate: \"28\" items={Days(31)} enabled=True hidden=False" }, shown);
		}

		[Fact]
		public void Export_KeepsAnInlineImageWithItsHtmlBody()
		{
			using var app = new App();
			// A multipart/related mail whose HTML part refers to the image part by its Content-ID.
			string inline = "From: Ann <ann@example.com>\nTo: bob@example.com\nSubject: Inline\nDate: Thu, 4 Jan 2024 10:00:00 +0000\nMIME-Version: 1.0\n" +
				"Content-Type: multipart/related; boundary=\"rel\"\n\n--rel\nContent-Type: text/html; charset=utf-8\n\n<p>Picture <img src=\"cid:pic1@example.com\"></p>\n" +
				"--rel\nContent-Type: image/png; name=\"pic.png\"\nContent-ID: <pic1@example.com>\nContent-Disposition: inline; filename=\"pic.png\"\n" +
				"Content-Transfer-Encoding: base64\n\niVBORyBmYWtlIGltYWdlIGRhdGE=\n--rel--\n";
			Mbox.Write(app.Data + "/Inbox.mbox", inline, JobTests.A);
			app.Run(JobTests.Scan("{data}/Inbox.mbox") + JobTests.Export());
			string written = File.ReadAllText(Path.Combine(app.Exported, "data", "Inbox", "Inbox.mbox"));
			Assert.Equal(2, Mbox.Count(Path.Combine(app.Exported, "data", "Inbox", "Inbox.mbox")));
			Assert.Contains("Subject: Inline\n", written);
			Assert.Contains("<p>Picture <img src=\"cid:pic1@example.com\"></p>", written);
			// The input header is spelled "Content-ID", but the written header is expected as
			// "Content-Id".
			Assert.Contains("Content-Id: <pic1@example.com>\n", written);
			Assert.Contains("\niVBORyBmYWtlIGltYWdlIGRhdGE=\n", written);
		}

		[Fact]
		public void Trial_WritesTheFirst25MailsOfAFile()
		{
			using var app = new App();
			Mbox.Write(app.Data + "/Inbox.mbox", Enumerable.Range(0, 30).Select(i => Mbox.Mail(subject: "Mail " + i)).ToArray());
			app.Run(JobTests.Scan("{data}/Inbox.mbox") + JobTests.Export());
			string written = File.ReadAllText(Path.Combine(app.Exported, "data", "Inbox", "Inbox.mbox"));
			// Of the 30 mails only Mail 0 to Mail 24 are written, in their original order.
			Assert.Equal(Enumerable.Range(0, 25).Select(i => "Subject: Mail " + i), written.Split('\n').Where(l => l.StartsWith("Subject: ")));
		}
	}
}
