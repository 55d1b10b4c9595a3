// Stand-in for Xamarin.Mac's storyboard loading and controllers on macOS, which cannot run here.
// It reads the part of Interface Builder's storyboard XML that src/Main.storyboard uses: scenes,
// window and view controllers with their custom classes, views and controls, and outlet, action
// and segue connections.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Foundation;

namespace AppKit
{
	public class NSWindow : NSObject
	{
		readonly Dictionary<NSWindowButton, NSButton> buttons = new Dictionary<NSWindowButton, NSButton>();

		public string Title { get; set; } = "";
		internal NSAppearance Appearance { get; } = new NSAppearance("NSAppearanceNameAqua");

		/// <summary>
		/// AppKit gives null for a button kind the window's style lacks, while this stub makes and
		/// keeps a new button for any kind asked for.
		/// </summary>
		public NSButton StandardWindowButton(NSWindowButton kind)
		{
			if (!buttons.TryGetValue(kind, out NSButton button))
				buttons[kind] = button = new NSButton();
			return button;
		}

		/// <summary>
		/// The window's title is returned here, whereas Xamarin.Mac's NSObject.ToString returns the
		/// object's Description.
		/// </summary>
		public override string ToString() => Title;
	}

	public class NSWindowController : NSObject
	{
		public NSWindowController() { }
		protected NSWindowController(IntPtr handle) : base(handle) { }

		public NSWindow Window { get; internal set; }
		public NSViewController ContentViewController { get; internal set; }
	}

	public class NSViewController : NSObject
	{
		NSView view;
		internal Func<NSView> LoadView;

		public NSViewController() { }
		protected NSViewController(IntPtr handle) : base(handle) { }

		/// <summary>Loaded from the storyboard on first use, then ViewDidLoad runs.</summary>
		public NSView View
		{
			get
			{
				if (view == null && LoadView != null)
				{
					view = LoadView();
					ViewDidLoad();
				}
				return view;
			}
		}

		public NSStoryboard Storyboard { get; internal set; }
		public NSViewController PresentingViewController { get; internal set; }

		public virtual void ViewDidLoad() { }
		public virtual void ViewWillAppear() { }
		public virtual void ViewDidAppear() { }
		public virtual void PrepareForSegue(NSStoryboardSegue segue, NSObject sender) { }

		public void PresentViewControllerAsSheet(NSViewController controller) => Host.ShowSheet(this, controller);
		public void DismissViewController(NSViewController controller) => Host.CloseSheet(controller);

		[Action("dismissController:")]
		public void DismissController(NSObject sender) => DismissViewController(this);
	}

	public class NSStoryboardSegue : NSObject
	{
		public string Identifier { get; }
		public NSObject DestinationController { get; }

		public NSStoryboardSegue(string identifier, NSObject destination)
		{
			Identifier = identifier;
			DestinationController = destination;
		}
	}

	public class NSStoryboard : NSObject
	{
		readonly XDocument document;

		NSStoryboard(XDocument document) { this.document = document; }

		/// <summary>Reads NAME.storyboard beside the program.</summary>
		public static NSStoryboard FromName(string name) =>
			new NSStoryboard(XDocument.Load(Path.Combine(AppContext.BaseDirectory, name + ".storyboard")));

		public NSObject InstantiateInitialController() => Instantiate((string)document.Root.Attribute("initialViewController"));

		IEnumerable<XElement> Controllers() => document.Root.Descendants("scene").SelectMany(s => s.Element("objects").Elements());

		internal NSObject Instantiate(string id)
		{
			XElement element = Controllers().First(e => (string)e.Attribute("id") == id);
			if (element.Name.LocalName == "windowController")
			{
				var windowController = (NSWindowController)Create(element, typeof(NSWindowController));
				windowController.Window = new NSWindow { Title = (string)element.Element("window")?.Attribute("title") ?? "" };
				XElement content = element.Element("connections")?.Elements("segue").FirstOrDefault(s => (string)s.Attribute("kind") == "relationship");
				if (content != null)
					windowController.ContentViewController = (NSViewController)Instantiate((string)content.Attribute("destination"));
				return windowController;
			}
			var controller = (NSViewController)Create(element, typeof(NSViewController));
			controller.Storyboard = this;
			controller.LoadView = () => LoadView(element, controller);
			return controller;
		}

		/// <summary>The customClass is made through its [Register] name and IntPtr constructor.</summary>
		static NSObject Create(XElement element, Type fallback)
		{
			string customClass = (string)element.Attribute("customClass");
			Type type = fallback;
			if (customClass != null)
			{
				type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
					.FirstOrDefault(t => t.GetCustomAttribute<RegisterAttribute>()?.Name == customClass)
					?? throw new TypeLoadException($"no class registered as {customClass}");
			}
			// Every object made from the storyboard gets IntPtr.Zero as its handle, where
			// Xamarin.Mac passes the handle of the native object it wraps.
			return (NSObject)Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { IntPtr.Zero }, null);
		}

		NSView LoadView(XElement element, NSViewController controller)
		{
			var objects = new Dictionary<string, NSObject> { [(string)element.Attribute("id")] = controller };
			NSView view = Build(element.Elements("view").First(), objects, controller);
			foreach (XElement connections in element.DescendantsAndSelf().Elements("connections"))
			{
				if (!objects.TryGetValue((string)connections.Parent.Attribute("id") ?? "", out NSObject owner))
					continue;
				foreach (XElement connection in connections.Elements())
					Connect(owner, connection, objects);
			}
			return view;
		}

		static void Connect(NSObject owner, XElement connection, Dictionary<string, NSObject> objects)
		{
			string destination = (string)connection.Attribute("destination");
			switch (connection.Name.LocalName)
			{
				case "outlet":
					PropertyInfo property = owner.GetType().GetProperty((string)connection.Attribute("property"), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
						?? throw new MissingMemberException(owner.GetType().Name, (string)connection.Attribute("property"));
					property.SetValue(owner, objects[destination]);
					break;
				case "action":
					((NSControl)owner).AddAction(objects[(string)connection.Attribute("target")], (string)connection.Attribute("selector"));
					break;
				case "segue":
					if (owner is NSControl control)
					{
						control.SegueDestination = destination;
						control.SegueIdentifier = (string)connection.Attribute("identifier");
					}
					break;
			}
		}

		static NSView Build(XElement element, Dictionary<string, NSObject> objects, NSViewController owner)
		{
			XElement cell = element.Elements().FirstOrDefault(e => (string)e.Attribute("key") == "cell");
			string title = (string)cell?.Attribute("title") ?? (string)element.Attribute("title") ?? "";
			NSView view;
			switch (element.Name.LocalName)
			{
				case "button":
					var button = new NSButton { Title = title, State = StateOf((string)cell?.Attribute("state")) };
					string type = (string)cell?.Attribute("type");
					button.SetButtonType(type == "check" ? NSButtonType.Switch : type == "radio" ? NSButtonType.Radio : NSButtonType.MomentaryPushIn);
					view = button;
					break;
				case "popUpButton":
					var popup = new NSPopUpButton();
					foreach (XElement item in cell.Descendants("menuItem"))
					{
						popup.AddItem((string)item.Attribute("title"));
						if ((string)item.Attribute("state") == "on")
							popup.SelectItem(popup.Items.Count - 1);
					}
					view = popup;
					break;
				case "textField":
					view = new NSTextField { StringValue = title };
					break;
				case "secureTextField":
					view = new NSSecureTextField { StringValue = title };
					break;
				case "comboBox":
					view = new NSComboBox { StringValue = title };
					break;
				case "progressIndicator":
					view = new NSProgressIndicator { DoubleValue = (double?)element.Attribute("doubleValue") ?? 0 };
					break;
				case "box":
					view = new NSBox();
					break;
				case "tabView":
					var tabView = new NSTabView();
					foreach (XElement item in element.Element("tabViewItems").Elements("tabViewItem"))
					{
						var tab = new NSTabViewItem { Label = (string)item.Attribute("label"), View = Build(item.Element("view"), objects, owner) };
						objects[(string)item.Attribute("id")] = tab;
						tabView.Items.Add(tab);
					}
					tabView.Select(tabView.Items.FirstOrDefault());
					view = tabView;
					break;
				case "tableView":
				case "outlineView":
					var table = element.Name.LocalName == "tableView" ? new NSTableView() : new NSOutlineView();
					foreach (XElement column in element.Element("tableColumns").Elements("tableColumn"))
					{
						var tableColumn = new NSTableColumn { Identifier = (string)column.Attribute("identifier"), Title = (string)column.Element("tableHeaderCell")?.Attribute("title") ?? "" };
						objects[(string)column.Attribute("id")] = tableColumn;
						table.Columns.Add(tableColumn);
					}
					view = table;
					break;
				default:
					view = new NSView();
					break;
			}
			view.Owner = owner;
			view.Hidden = (string)element.Attribute("hidden") == "YES";
			if (view is NSControl control)
				control.Enabled = (string)(element.Attribute("enabled") ?? cell?.Attribute("enabled")) != "NO";
			objects[(string)element.Attribute("id") ?? Guid.NewGuid().ToString()] = view;
			foreach (XElement child in Children(element))
				view.AddSubview(Build(child, objects, owner));
			return view;
		}

		static readonly string[] ViewNames = { "view", "customView", "scrollView", "clipView", "button", "popUpButton", "textField",
			"secureTextField", "comboBox", "progressIndicator", "box", "tabView", "tableView", "outlineView" };

		/// <summary>The views nested in an element, through subviews, content views and the like; not a tab's own views.</summary>
		static IEnumerable<XElement> Children(XElement element)
		{
			foreach (XElement child in element.Elements())
			{
				if (child.Name.LocalName == "tabViewItems" || child.Name.LocalName == "connections")
					continue;
				if (ViewNames.Contains(child.Name.LocalName))
					yield return child;
				else
					foreach (XElement nested in Children(child))
						yield return nested;
			}
		}

		static NSCellStateValue StateOf(string state) =>
			state == "on" ? NSCellStateValue.On : state == "mixed" ? NSCellStateValue.Mixed : NSCellStateValue.Off;
	}
}
