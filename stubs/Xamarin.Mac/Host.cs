// Stand-in for Xamarin.Mac's NSApplication and the macOS host, which cannot run here. The host's
// part is played by a text console: NSApplication.Main loads the main storyboard named in
// Info.plist, shows its window, then runs the loop. Each line of standard input is a command (the
// mouse and keyboard), and modal panels take their answer from the next line:
//   click NAME | type NAME TEXT | pick NAME TITLE | rows NAME 0 2 | toggle NAME ROW | show NAME |
//   wait NAME PROPERTY VALUE | quit
// NAME is an outlet of the frontmost controller, else of the main one, else a control with that
// title; "window" is the main window. Actions posted with BeginInvokeOnMainThread run in order:
// with input from a terminal whenever no line is waiting, with input from a file or pipe inside
// `wait` and at the end of input, so that a script reads the same way every time.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Foundation;

namespace AppKit
{
	public class NSApplication : NSObject
	{
		/// <summary>Makes sure the user's Desktop folder exists, as it always does on macOS.</summary>
		public static void Init()
		{
			Environment.GetFolderPath(Environment.SpecialFolder.Desktop, Environment.SpecialFolderOption.Create);
		}

		/// <summary>Shows the initial window of the storyboard that Info.plist names, then runs the loop.</summary>
		public static void Main(string[] args)
		{
			XElement dict = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Info.plist")).Root.Element("dict");
			XElement key = dict.Elements("key").First(k => k.Value == "NSMainStoryboardFile");
			var storyboard = NSStoryboard.FromName(((XElement)key.NextNode).Value);
			var windowController = (NSWindowController)storyboard.InstantiateInitialController();
			Host.Window = windowController.Window;
			Host.Main = windowController.ContentViewController;
			Host.Present(Host.Main, Host.Window);
			Host.Run();
		}
	}

	static class Host
	{
		static readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();
		static readonly List<NSViewController> sheets = new List<NSViewController>();
		static BlockingCollection<string> typed;

		internal static NSWindow Window;
		internal static NSViewController Main;

		internal static void Post(Action action) => queue.Enqueue(action);

		static void RunQueued()
		{
			while (queue.TryDequeue(out Action action))
			{
				try
				{
					action();
				}
				catch (Exception ex)
				{
					Console.Error.WriteLine("main thread: " + ex);
				}
			}
		}

		/// <summary>The next input line for a modal panel; null at the end of input.</summary>
		internal static string ReadAnswer()
		{
			string line = typed != null ? Take(typed.Take()) : Console.In.ReadLine();
			if (line != null && Console.IsInputRedirected)
				Console.WriteLine("> " + line);
			return line;
		}

		static string NextCommand()
		{
			if (typed == null)
				return Console.In.ReadLine();
			string line;
			while (!typed.TryTake(out line, 50))
				RunQueued();
			return Take(line);
		}

		/// <summary>The end of input stays there for whoever reads next.</summary>
		static string Take(string line)
		{
			if (line == null)
				typed.Add(null);
			return line;
		}

		internal static void Run()
		{
			if (!Console.IsInputRedirected)
			{
				typed = new BlockingCollection<string>();
				new Thread(() =>
				{
					string line;
					while ((line = Console.In.ReadLine()) != null)
						typed.Add(line);
					typed.Add(null);
				}) { IsBackground = true }.Start();
			}
			string command;
			while ((command = NextCommand()) != null && command.Trim() != "quit")
			{
				if (command.Trim().Length == 0)
					continue;
				try
				{
					Execute(command.Trim());
				}
				catch (Exception ex)
				{
					Console.WriteLine("error: " + (ex is TargetInvocationException ? ex.InnerException : ex));
				}
			}
			RunQueued();
			Console.Out.Flush();
			Environment.Exit(0);
		}

		static void Execute(string command)
		{
			string[] words = command.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
			string verb = words[0];
			string name = words.Length > 1 ? words[1] : "";
			string rest = words.Length > 2 ? words[2] : "";
			if (Console.IsInputRedirected)
				Console.WriteLine("> " + command);
			if (verb == "wait")
			{
				Wait(name, rest);
				return;
			}
			object target = Find(name) ?? throw new ArgumentException($"nothing named {name}");
			switch (verb)
			{
				case "click":
					var button = (NSButton)target;
					if (button.Hidden || !button.Enabled)
						Console.WriteLine($"{name} is {(button.Hidden ? "hidden" : "disabled")}");
					else
						button.PerformClick(null);
					break;
				case "type":
					((NSControl)target).StringValue = rest;
					break;
				case "pick":
					var popup = (NSPopUpButton)target;
					int index = popup.Items.ToList().FindIndex(i => i.Title == rest);
					if (index == -1)
						throw new ArgumentException($"{name} has no item {rest}");
					popup.SelectItem(index);
					popup.SendAction();
					break;
				case "rows":
					((NSTableView)target).SelectRows(rest.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse));
					break;
				case "toggle":
					var rows = ((NSTableView)target).DrawRows();
					int row = int.Parse(rest);
					NSButton check = rows[row].views.Where(v => v != null).SelectMany(v => v.AllViews()).OfType<NSButton>().FirstOrDefault()
						?? throw new ArgumentException($"row {row} of {name} has no check box");
					check.PerformClick(null);
					break;
				case "show":
					Console.WriteLine($"{name}: " + (target is NSView view ? view.Describe() : $"\"{target}\" close-hidden={Window.StandardWindowButton(NSWindowButton.CloseButton).Hidden}"));
					break;
				default:
					Console.WriteLine($"unknown command {verb}");
					break;
			}
		}

		/// <summary>Runs the main queue until the property of NAME reads VALUE, for two minutes at most.</summary>
		static void Wait(string name, string rest)
		{
			string[] words = rest.Split(' ', 2);
			string expected = words.Length > 1 ? words[1] : "";
			var clock = Stopwatch.StartNew();
			while (clock.Elapsed < TimeSpan.FromMinutes(2))
			{
				RunQueued();
				object target = Find(name);
				object value = target?.GetType().GetProperty(words[0])?.GetValue(target);
				if ((value?.ToString() ?? "") == expected)
					return;
				Thread.Sleep(20);
			}
			Console.WriteLine($"wait timed out: {name} {rest}");
		}

		static object Find(string name)
		{
			if (name == "window")
				return Window;
			NSViewController front = sheets.LastOrDefault() ?? Main;
			foreach (NSViewController controller in new[] { front, Main }.Distinct())
			{
				PropertyInfo outlet = controller.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (outlet?.GetCustomAttribute<OutletAttribute>() != null && outlet.GetValue(controller) != null)
					return outlet.GetValue(controller);
			}
			foreach (NSViewController controller in new[] { front, Main }.Distinct())
			{
				NSButton button = controller.View.AllViews().Concat(TabViews(controller.View)).OfType<NSButton>().FirstOrDefault(b => b.Title == name);
				if (button != null)
					return button;
			}
			return null;
		}

		static IEnumerable<NSView> TabViews(NSView root) =>
			root.AllViews().OfType<NSTabView>().SelectMany(t => t.Items).SelectMany(i => i.View.AllViews().Concat(TabViews(i.View)));

		internal static MethodInfo FindAction(Type type, string selector)
		{
			for (; type != null; type = type.BaseType)
			{
				MethodInfo method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.GetCustomAttribute<ActionAttribute>()?.Selector == selector);
				if (method != null)
					return method;
			}
			return null;
		}

		/// <summary>Loads the view (ViewDidLoad, with no window yet), puts it in its window, then the appear calls.</summary>
		internal static void Present(NSViewController controller, NSWindow window)
		{
			controller.View.Window = window;
			controller.ViewWillAppear();
			controller.ViewDidAppear();
		}

		internal static void PerformSegue(NSControl sender)
		{
			NSViewController source = sender.Owner;
			var destination = (NSViewController)source.Storyboard.Instantiate(sender.SegueDestination);
			source.PrepareForSegue(new NSStoryboardSegue(sender.SegueIdentifier, destination), sender);
			source.PresentViewControllerAsSheet(destination);
		}

		internal static void ShowSheet(NSViewController presenter, NSViewController sheet)
		{
			sheet.PresentingViewController = presenter;
			sheets.Add(sheet);
			Console.WriteLine($"sheet opened: {sheet.GetType().Name}");
			Present(sheet, new NSWindow());
		}

		internal static void CloseSheet(NSViewController sheet)
		{
			if (sheets.Remove(sheet))
				Console.WriteLine($"sheet closed: {sheet.GetType().Name}");
		}
	}
}
