/*
 * Drives the program end to end, one test for each job, through App: a test writes mbox files,
 * runs a script of console commands, then checks the alerts, the shown controls, the exported
 * files and the logs. AddFiles, Scan and Export build the script steps most tests share, and each
 * test's script runs from program start. Results depend on Mbox.Write's separator and ">From "
 * quoting, and on App.Shown reading only the last block printed for a name.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace MacMBoxExport.Tests
{
	/// <summary>One test a job, each run from the start as a user does.</summary>
	public class JobTests
	{
		/// <summary>
		/// The body line "From the team" is quoted by Mbox.Write as "&gt;From the team", and the
		/// export test checks that the quote survives.
		/// </summary>
		internal const string A = "From: Ann <ann@example.com>\nTo: bob@example.com\nSubject: Hello\nDate: Mon, 1 Jan 2024 10:00:00 +0000\n\nHi Bob\nFrom the team\n";

		/// <summary>
		/// The panel's answer is the line after the click; several paths go on that one line,
		/// separated by semicolons.
		/// </summary>
		internal static string AddFiles(string paths) => $"click Tab1AddFiles\n{paths}\n";
		/// <summary>
		/// Later steps wait until NextButton is enabled again, which happens once scanning is done.
		/// </summary>
		internal static string Scan(string paths) => AddFiles(paths) + "click NextButton\nwait NextButton Enabled True\n";
		/// <summary>
		/// The options go between the Browse answer and the second NextButton click, so they are
		/// set on the Options tab before the export starts. The wait holds the script until
		/// StopButton reads Show Report.
		/// </summary>
		internal static string Export(string options = "") => "click NextButton\nclick Browse\n{dest}\n" + options + "click NextButton\nwait StopButton Title Show Report\n1001\n\n";

		[Fact]
		public void Start_OpensTab1WithTheDemoTitleAndMakesTheLogFolder()
		{
			using var app = new App();
			app.Run("show window\nshow TabView\nshow ActLic\n");
			Assert.Equal("\"MBOX Duplicate Remover (Demo Version)\" close-hidden=False", app.Shown("window")[0]);
			Assert.Equal("\"Add Files\"", app.Shown("TabView")[0]);
			Assert.Contains("enabled=True hidden=False", app.Shown("ActLic")[0]);
			Assert.True(Directory.Exists(app.LogFolder));
		}

		[Fact]
		public void AddFiles_ListsMboxNamesOnceAndRefusesOthers()
		{
			using var app = new App();
			Mbox.Write(app.Data + "/Inbox.mbox", A);
			File.WriteAllText(app.Data + "/notes.txt", "x");
			// Inbox.mbox is added twice and notes.txt once, so the table must keep a single Inbox
			// row while notes.txt raises only the invalid-file alert.
			app.Run(AddFiles("{data}/Inbox.mbox;{data}/notes.txt") + "\n" + AddFiles("{data}/Inbox.mbox") + "show Tab1Table\n");
			Assert.Contains("alert Warning: Invalid File | notes.txt is not a valid mbox file.", app.Output);
			Assert.Equal(new[] { "1 rows", app.Data + "/Inbox.mbox" }, app.Shown("Tab1Table"));
		}

		[Fact]
		public void AddFolder_ListsThePlainPathOnceAndScansItAsAFolder()
		{
			using var app = new App();
			Mbox.Write(app.Data + "/Mail/Sent.mbox", A);
			string folder = "click Tab1AddFolder\n{data}/Mail\n";
			app.Run(folder + folder + "show Tab1Table\nclick NextButton\nwait NextButton Enabled True\nshow Tab2Table\n");
			Assert.Equal(new[] { "1 rows", app.Data + "/Mail" }, app.Shown("Tab1Table"));
			// The outline lists All Items, the added folder and its mbox by file name: three rows,
			// because DrawRows descends only into expanded items.
			Assert.Equal(new[] { "3 rows", "[x] All Items", "[x] " + app.Data + "/Mail", "[x] Sent.mbox" }, app.Shown("Tab2Table"));
		}

		[Fact]
		public void Remove_TakesTheSelectedRowsAndRemoveAllTheRest()
		{
			using var app = new App();
			Mbox.Write(app.Data + "/a.mbox", A);
			Mbox.Write(app.Data + "/b.mbox", A);
			Mbox.Write(app.Data + "/c.mbox", A);
			// A worked trace: Remove with an empty list alerts. After a and b are added, row 0 is
			// selected and removed, leaving b. RemoveAll then empties the list, and scanning c
			// alone gives two rows.
			app.Run("click Tab1Remove\n\n" + AddFiles("{data}/a.mbox;{data}/b.mbox") + "rows Tab1Table 0\nclick Tab1Remove\nshow Tab1Table\n" +
				"click Tab1RemoveAll\nshow Tab1Table\n" + Scan("{data}/c.mbox") + "show Tab2Table\n");
			Assert.Contains("alert Warning: You have not selected any files or folders.", app.Output);
			// The "* " comes from NSTableView.Describe. ReloadData keeps selected index 0 because
			// the one remaining row is index 0, so b now shows as selected.
			Assert.Contains("Tab1Table: 1 rows\n* " + app.Data + "/b.mbox\n", app.Output);
			Assert.Contains("Tab1Table: 0 rows\n", app.Output);
			Assert.Equal(new[] { "2 rows", "[x] All Items", "[x] " + app.Data + "/c.mbox" }, app.Shown("Tab2Table"));
		}

		[Fact]
		public void Scan_WarnsOnAnEmptyListThenShowsTheTree()
		{
			using var app = new App();
			Mbox.Write(app.Data + "/Inbox.mbox", A);
			app.Run("click NextButton\n\n" + Scan("{data}/Inbox.mbox") + "show TabView\nshow Tab2WaitMessage2\nshow Tab2StopButton\nshow Tab2Table\n");
			Assert.Contains("alert Warning: No Data Found | You have not selected any files or folders.", app.Output);
			Assert.Equal("\"Select Items\"", app.Shown("TabView")[0]);
			Assert.StartsWith("\"File(s) scanning is complete\"", app.Shown("Tab2WaitMessage2")[0]);
			Assert.Contains("enabled=False", app.Shown("Tab2StopButton")[0]);
			Assert.Equal(new[] { "2 rows", "[x] All Items", "[x] " + app.Data + "/Inbox.mbox" }, app.Shown("Tab2Table"));
		}

		[Fact]
		public void PickItems_ChecksDownTheTreeAndMixesUpIt()
		{
			using var app = new App();
			Mbox.Write(app.Data + "/Mail/Work/Work.mbox", A);
			Mbox.Write(app.Data + "/Mail/Sent.mbox", A);
			// The rows are 0 All Items, 1 Mail, 2 Sent.mbox, 3 Work and 4 Work.mbox. The first
			// toggle of row 3 unchecks Work and its child, and the second checks them again.
			app.Run("click Tab1AddFolder\n{data}/Mail\nclick NextButton\nwait NextButton Enabled True\ntoggle Tab2Table 3\nshow Tab2Table\ntoggle Tab2Table 3\nshow Tab2Table\n");
			Assert.Equal(new[] { "5 rows", "[-] All Items", "[-] " + app.Data + "/Mail", "[x] Sent.mbox", "[ ] Work", "[ ] Work.mbox" },
				app.Output.Split("Tab2Table: ")[1].Split('\n').TakeWhile(l => !l.StartsWith(">")).Select(l => l.Trim()));
			// After the second toggle every row is checked again, and the mixed marks on the
			// parents turn back to checks.
			Assert.Equal(new[] { "5 rows", "[x] All Items", "[x] " + app.Data + "/Mail", "[x] Sent.mbox", "[x] Work", "[x] Work.mbox" }, app.Shown("Tab2Table"));
		}

		[Fact]
		public void Options_NeedAPickedItemThenOfferExport()
		{
			using var app = new App();
			Mbox.Write(app.Data + "/Inbox.mbox", A);
			// Unchecking row 0, All Items, leaves nothing picked, so Next alerts. Checking it
			// again lets Next reach Options, where NextButton reads Export.
			app.Run(Scan("{data}/Inbox.mbox") + "toggle Tab2Table 0\nclick NextButton\n\ntoggle Tab2Table 0\nclick NextButton\nshow TabView\nshow NextButton\n");
			Assert.Contains("alert Warning: Data not found | You have not selected any files or folders", app.Output);
			Assert.Equal("\"Options\"", app.Shown("TabView")[0]);
			Assert.StartsWith("\"Export\" state=Off enabled=True", app.Shown("NextButton")[0]);
		}

		[Fact]
		public void Destination_IsAskedForThenTakenFromThePanel()
		{
			using var app = new App();
			Mbox.Write(app.Data + "/Inbox.mbox", A);
			// The second NextButton click comes before any destination is set, so it alerts and
			// the tab stays on Options. Browse then takes {dest} from the panel.
			app.Run(Scan("{data}/Inbox.mbox") + "click NextButton\nclick NextButton\n\nclick Browse\n{dest}\nshow DestPathField\nshow TabView\n");
			Assert.Contains("alert Warning: Details Missing | You have not selected destination path.", app.Output);
			Assert.StartsWith($"\"{app.Dest}\"", app.Shown("DestPathField")[0]);
			Assert.Equal("\"Options\"", app.Shown("TabView")[0]);
		}

		[Fact]
		public void DateRange_WritesOnlyTheMailsInsideIt()
		{
			using var app = new App();
			Mbox.Write(app.Data + "/Inbox.mbox", Mbox.Mail(subject: "old", date: "Sat, 1 Jan 2022 10:00:00 +0000"),
				Mbox.Mail(subject: "first", date: "Mon, 1 Jan 2024 10:00:00 +0000"), Mbox.Mail(subject: "last", date: "Thu, 29 Feb 2024 20:00:00 +0000"),
				Mbox.Mail(subject: "late", date: "Fri, 1 Mar 2024 10:00:00 +0000"));
			// The range runs from 1 January to 29 February 2024. "old" (2022) and "late" (1 March)
			// drop out, and "last" at 20:00 on 29 February stays, so the end day counts as a whole
			// day.
			app.Run(Scan("{data}/Inbox.mbox") + Export("click DateRange\npick SYear 2024\npick SMonth Jan\npick SDate 1\npick EYear 2024\npick EMonth Feb\npick EDate 29\n"));
			string written = File.ReadAllText(Path.Combine(app.Exported, "data", "Inbox", "Inbox.mbox"));
			Assert.Equal(new[] { "Subject: first", "Subject: last" }, written.Split('\n').Where(l => l.StartsWith("Subject:")));
		}

		[Fact]
		public void Criteria_DecideWhatCountsAsADuplicate()
		{
			using var app = new App();
			Mbox.Write(app.Data + "/Inbox.mbox", Mbox.Mail(body: "one"), Mbox.Mail(body: "two"));
			// The two mails differ only in their body, so once BodyCheck is clicked they count as
			// duplicates: 2 in total, 1 duplicate, and 1 message written.
			app.Run(Scan("{data}/Inbox.mbox") + Export("click DupHelp\n\nclick MainDCheck\nclick BodyCheck\nshow FromCheck\n") + "show Tab4Table\n");
			Assert.Contains("alert Informational: Help | Search Duplicates within the folder(s)", app.Output);
			Assert.Contains("state=On enabled=True", app.Shown("FromCheck")[0]);
			// The Tab4Table columns read as path, messages, duplicates and status.
			Assert.Equal(new[] { "1 rows", app.Data + "/Inbox.mbox | 2 | 1 | Complete" }, app.Shown("Tab4Table"));
			Assert.Equal(1, Mbox.Count(Path.Combine(app.Exported, "data", "Inbox", "Inbox.mbox")));
		}

		[Fact]
		public void Export_WritesEachMboxWithoutItsDuplicatesAndLogsIt()
		{
			using var app = new App();
			string other = Mbox.Mail(from: "Carl <carl@example.com>", subject: "Other");
			// Inbox holds A twice plus another mail, which gives 3 messages with 1 duplicate.
			// Work.mbox holds A and that other mail again but shows 0 duplicates, so duplicates
			// are counted within each mbox and not across files.
			Mbox.Write(app.Data + "/Inbox.mbox", A, A, other);
			Mbox.Write(app.Data + "/Mail/Work/Work.mbox", A, other);
			app.Run(AddFiles("{data}/Inbox.mbox") + "click Tab1AddFolder\n{data}/Mail\nclick NextButton\nwait NextButton Enabled True\n" + Export() +
				"show Tab4Table\nshow Tab4FileCount\nshow Tab4ProgressBar\nshow window\n");
			string inbox = File.ReadAllText(Path.Combine(app.Exported, "data", "Inbox", "Inbox.mbox"));
			Assert.Equal(2, Mbox.Count(Path.Combine(app.Exported, "data", "Inbox", "Inbox.mbox")));
			Assert.Contains("\n>From the team\n", inbox);
			// A file under an added folder is written under the folder's name, its subfolders, and
			// then a folder named after the mbox without its extension.
			Assert.Equal(2, Mbox.Count(Path.Combine(app.Exported, "Mail", "Work", "Work", "Work.mbox")));
			Assert.Equal(new[] { "2 rows", app.Data + "/Inbox.mbox | 3 | 1 | Complete", app.Data + "/Mail/Work/Work.mbox | 2 | 0 | Complete" }, app.Shown("Tab4Table"));
			Assert.StartsWith("\"2\"", app.Shown("Tab4FileCount")[0]);
			Assert.StartsWith("100 ", app.Shown("Tab4ProgressBar")[0]);
			Assert.Contains("close-hidden=False", app.Shown("window")[0]);
			Assert.Contains($"alert Informational: Conversion Complete | MBOX Duplicate Removal Process completed successfully. Please check destination folder {app.Exported} |", app.Output);
			Assert.Contains("alert Informational: Trial version | This will check first 25 mails for duplication in trial edition.", app.Output);
			string log = app.Log("SavingLog.txt");
			Assert.Contains("Path : " + app.Data + "/Inbox.mbox\nTotal Duplicate Messages Found : 1/3\n", log);
			Assert.Contains("Destination Path : " + app.Exported, log);
			Assert.Contains("Duplicate Removal Process completed successfully", log);
		}

		[Fact]
		public void LabelFolders_SaveEachGmailMailAsMsgIntoItsPickedLabels()
		{
			using var app = new App();
			Mbox.Write(app.Data + "/gmail.mbox", Mbox.Mail(labels: "Important,Work/Projects,Home,Unread"),
				Mbox.Mail(labels: "Home"), Mbox.Mail(subject: "Skip", labels: "Spam"));
			// Row 5 is the Spam label. The rows are All Items, gmail.mbox, Work, Projects, Home
			// and Spam; Important and Unread get no rows.
			app.Run(Scan("{data}/gmail.mbox") + "toggle Tab2Table 5\nshow Tab2Table\n" + Export("click Tab4DefaultFolder\npick PopupNameCon Subject_DD-MM-YYYY\n") + "show Tab4Table\n");
			Assert.Equal(new[] { "6 rows", "[-] All Items", "[-] " + app.Data + "/gmail.mbox", "[x] Work", "[x] Projects", "[x] Home", "[ ] Spam" }, app.Shown("Tab2Table"));
			string root = Path.Combine(app.Exported, "data", "gmail.mbox");
			// The first mail is saved into both Home and Work/Projects, and the second into Home
			// as well, so its name gains "_1". The Spam mail is not written.
			Assert.Equal(new[] { "Home/Hello_1-1-2024.msg", "Home/Hello_1-1-2024_1.msg", "Work/Projects/Hello_1-1-2024.msg" },
				Directory.GetFiles(root, "*.msg", SearchOption.AllDirectories).Select(f => Path.GetRelativePath(root, f)).OrderBy(f => f, StringComparer.Ordinal));
			Assert.Equal(new[] { "1 rows", app.Data + "/gmail.mbox | 3 | 3 | Complete" }, app.Shown("Tab4Table"));
		}

		[Fact]
		public void StopExport_AsksThenAbortsTheRun()
		{
			using var app = new App();
			// There are 300 files of 25 mails each. Mbox.Write returns each path, so the paths
			// join straight into one semicolon-separated AddFiles answer.
			string many = string.Join(";", Enumerable.Range(0, 300).Select(i => Mbox.Write($"{app.Data}/f{i:000}.mbox", Enumerable.Range(0, 25).Select(m => Mbox.Mail(subject: "s" + m)).ToArray())));
			// StopButton is clicked right after the export starts, so the run must end with fewer
			// than 300 rows, and any last row is marked Aborted.
			app.Run(Scan(many) + "click NextButton\nclick Browse\n{dest}\nclick NextButton\nclick StopButton\n1000\nwait StopButton Title Show Report\n1001\n\nshow Tab4Table\n");
			Assert.Contains("alert Informational: Aborted | Are you sure, you want to stop ?", app.Output);
			Assert.Contains($"alert Informational: Conversion Aborted | MBOX Duplicate Removal Process aborted. Please check destination folder {app.Exported}", app.Output);
			string[] rows = app.Shown("Tab4Table").Skip(1).ToArray();
			Assert.True(rows.Length < 300, $"{rows.Length} files were exported");
			Assert.True(rows.Length == 0 || rows.Last().EndsWith("| Aborted"), rows.LastOrDefault());
			Assert.Contains("Duplicate Removal Process aborted.", app.Log("SavingLog.txt"));
		}

		[Fact]
		public void ShowReportHelpBuyAndSupport_HandTheirPathOrUrlToTheOs()
		{
			using var app = new App();
			Mbox.Write(app.Data + "/Inbox.mbox", A);
			// After the export StopButton reads Show Report. Clicking it, then Help, Buy and
			// Support, each hands a path or URL to the OS, and the test expects every one of those
			// process starts to fail and be recorded in the error log.
			app.Run(Scan("{data}/Inbox.mbox") + Export() + "show StopButton\nclick StopButton\nclick Help\nclick Buy\nclick Support\n");
			Assert.StartsWith("\"Show Report\"", app.Shown("StopButton")[0]);
			string errors = app.Log("MBOXDuplicateRemoverErrorLog.txt");
			foreach (string handed in new[] { app.LogFolder + "/SavingLog.txt", "https://example.com/help", "https://example.com/buy", "https://example.com/support" })
				Assert.Contains($"An error occurred trying to start process '{handed}'", errors);
		}

		[Fact]
		public void Back_StepsOneTabBackFromEachTab()
		{
			using var app = new App();
			Mbox.Write(app.Data + "/Inbox.mbox", A);
			Mbox.Write(app.Data + "/Mail/Sent.mbox", A);
			string scan = AddFiles("{data}/Inbox.mbox") + "click Tab1AddFolder\n{data}/Mail\nclick NextButton\nwait NextButton Enabled True\n";
			// A worked trace: Back from Select Items returns to Add Files with BackButton hidden,
			// then two Next clicks rescan and reach Options, and Back returns to Select Items.
			// Toggling row 1 unchecks Inbox.mbox, so only Mail/Sent is exported and no data folder
			// appears.
			app.Run(scan + "click BackButton\nshow TabView\nshow BackButton\nclick NextButton\nwait NextButton Enabled True\nclick NextButton\nclick BackButton\nshow TabView\n" +
				"toggle Tab2Table 1\n" + Export() + "click BackButton\nshow TabView\nshow NextButton\nshow StopButton\n");
			string[] tabs = app.Output.Split('\n').Where(l => l.StartsWith("TabView: ")).ToArray();
			Assert.Equal(new[] { "TabView: \"Add Files\"", "TabView: \"Select Items\"", "TabView: \"Options\"" }, tabs);
			Assert.Contains("BackButton: \"Back\" state=Off enabled=False hidden=True", app.Output);
			Assert.StartsWith("\"Export\" state=Off enabled=True hidden=False", app.Shown("NextButton")[0]);
			// After the export, Back lands on Options with StopButton hidden and NextButton
			// offering Export again.
			Assert.StartsWith("\"Stop\" state=Off enabled=True hidden=True", app.Shown("StopButton")[0]);
			Assert.Equal(1, Mbox.Count(Path.Combine(app.Exported, "Mail", "Sent", "Sent.mbox")));
			Assert.False(Directory.Exists(Path.Combine(app.Exported, "data")));
		}

		[Fact]
		public void About_OpensAndClosesItsSheet()
		{
			using var app = new App();
			app.Run("click About\nshow AboutName\nclick Close\n");
			Assert.Contains("sheet opened: AboutUsDlg\n", app.Output);
			Assert.Contains("sheet closed: AboutUsDlg\n", app.Output);
		}

		[Fact]
		public void ActivateLicence_IsRefusedByTheServerSoTheTrialStays()
		{
			using var app = new App();
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			using Process server = Process.Start(new ProcessStartInfo("dotnet", $"{AppContext.BaseDirectory}licence-server.dll {port}") { RedirectStandardOutput = true });
			// Reading its first output line waits until the server has printed its start message.
			server.StandardOutput.ReadLine();
			try
			{
				app.Run("click ActLic\nclick Activate\n\ntype LicKeyField ABCD-1234\nclick Activate\n\nclick Cancel\nshow ActLic\nshow window\n",
					("LICENCE_SERVER_URL", $"http://127.0.0.1:{port}/activate"));
			}
			finally
			{
				// The server is killed in finally, so it does not outlive the test even when Run
				// throws.
				server.Kill();
			}
			Assert.Contains("alert Warning: Details Missing | Please enter your licence key.", app.Output);
			Assert.Contains("alert Warning: Activation Failed | The licence key could not be activated. The product stays in trial mode.", app.Output);
			Assert.Contains("sheet closed: ActivateLicDlg", app.Output);
			Assert.Contains("enabled=True hidden=False", app.Shown("ActLic")[0]);
			Assert.StartsWith("\"MBOX Duplicate Remover (Demo Version)\"", app.Shown("window")[0]);
			// No TalsaTix folder under Home/.config means the refused activation saved nothing.
			Assert.False(Directory.Exists(Path.Combine(app.Home, ".config", "TalsaTix")));
		}
	}
}
