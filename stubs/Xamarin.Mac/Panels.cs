// Stand-in for Xamarin.Mac's AppKit modal panels on macOS, which cannot run here: they print what
// they show, and the user's answer is the next line of standard input (Host.ReadAnswer).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Foundation;

namespace AppKit
{
	public enum NSAlertStyle { Warning = 0, Informational = 1, Critical = 2 }

	public class NSAlert : NSObject
	{
		readonly List<string> buttons = new List<string>();

		public NSAlertStyle AlertStyle { get; set; }
		public NSImage Icon { get; set; }
		public string MessageText { get; set; } = "";
		public string InformativeText { get; set; } = "";

		public NSButton AddButton(string title)
		{
			buttons.Add(title);
			return new NSButton { Title = title };
		}

		/// <summary>Returns 1000 for the first button, 1001 for the second; an empty answer takes the first.</summary>
		public nint RunModal()
		{
			List<string> shown = buttons.Count > 0 ? buttons : new List<string> { "OK" };
			Console.WriteLine($"alert {AlertStyle}: {MessageText} | {InformativeText} | " + string.Join(" ", shown.Select((b, i) => $"[{1000 + i} {b}]")));
			string answer = Host.ReadAnswer();
			if (int.TryParse(answer, out int chosen) && chosen >= 1000 && chosen < 1000 + shown.Count)
				return chosen;
			return 1000;
		}
	}

	public class NSOpenPanel : NSObject
	{
		public static NSOpenPanel OpenPanel => new NSOpenPanel();

		public bool CanChooseFiles { get; set; } = true;
		public bool CanChooseDirectories { get; set; }
		public bool AllowsMultipleSelection { get; set; }
		public NSUrl[] Urls { get; private set; } = new NSUrl[0];
		public NSUrl Url => Urls.FirstOrDefault();

		/// <summary>Takes existing paths separated by ';'; returns 1 (OK) when one could be chosen, else 0 (Cancel).</summary>
		public nint RunModal()
		{
			string kinds = CanChooseFiles && CanChooseDirectories ? "files or folders" : CanChooseDirectories ? "folders" : "files";
			Console.WriteLine($"open panel: choose {kinds}" + (AllowsMultipleSelection ? " (several, separated by ;)" : ""));
			string answer = Host.ReadAnswer() ?? "";
			var paths = answer.Split(';').Select(p => p.Trim()).Where(p =>
				(CanChooseFiles && File.Exists(p)) || (CanChooseDirectories && Directory.Exists(p))).ToList();
			if (!AllowsMultipleSelection)
				paths = paths.Take(1).ToList();
			Urls = paths.Select(p => new NSUrl(p)).ToArray();
			return Urls.Length > 0 ? 1 : 0;
		}
	}
}
