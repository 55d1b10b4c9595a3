// Stand-in for Xamarin.Mac's AppKit controls on macOS, which cannot run here: the members that
// src/ calls, behaving as AppKit's do for what src/ uses. Host.cs draws and drives them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using CoreGraphics;
using Foundation;

namespace AppKit
{
	public enum NSCellStateValue { Mixed = -1, Off = 0, On = 1 }
	public enum NSButtonType { MomentaryLight, PushOnPushOff, Toggle, Switch, Radio, MomentaryChange, OnOff, MomentaryPushIn }
	public enum NSLineBreakMode { ByWordWrapping, CharWrapping, Clipping, TruncatingHead, TruncatingTail, TruncatingMiddle }
	public enum NSWindowButton { CloseButton, MiniaturizeButton, ZoomButton }

	public class NSAppearance : NSObject
	{
		public string Name { get; }
		public NSAppearance(string name) { Name = name; }
	}

	public class NSColor : NSObject
	{
		readonly string name;
		NSColor(string name) { this.name = name; }

		public static NSColor Clear { get; } = new NSColor("clear");
		public static NSColor Black { get; } = new NSColor("black");
		public static NSColor White { get; } = new NSColor("white");
		public static NSColor LightGray { get; } = new NSColor("lightGray");
		public static NSColor FromRgb(int red, int green, int blue) => new NSColor($"rgb({red},{green},{blue})");
		public override string ToString() => name;
	}

	public static class NSImageName
	{
		public const string Caution = "NSCaution";
		public const string Info = "NSInfo";
		public const string StatusAvailable = "NSStatusAvailable";
	}

	public class NSImage : NSObject
	{
		static readonly string[] SystemNames = { NSImageName.Caution, NSImageName.Info, NSImageName.StatusAvailable };


		/// <summary>System names always give an image; other names come from the program's Resources folder.</summary>
		public static NSImage ImageNamed(string name)
		{
			// An image found this way has no pixel data, and a Resources file must match the name
			// exactly, extension included, unlike AppKit's imageNamed:, which also finds a bundle
			// resource by its name without the extension.
			if (SystemNames.Contains(name) || File.Exists(Path.Combine(AppContext.BaseDirectory, "Resources", name)))
				return new NSImage();
			return null;
		}
	}

	public class NSView : NSObject
	{
		NSWindow window;

		public NSView() { }
		public NSView(CGRect frame) { Frame = frame; }

		public CGRect Frame { get; set; }
		public bool Hidden { get; set; }
		public string Identifier { get; set; }
		public string ToolTip { get; set; }
		public NSView Superview { get; private set; }
		public List<NSView> Subviews { get; } = new List<NSView>();
		public NSWindow Window { get => window ?? Superview?.Window; internal set => window = value; }
		/// <summary>
		/// Without a window this falls back to Aqua, whereas AppKit falls back to the application's
		/// appearance, which can be a dark one.
		/// </summary>
		public NSAppearance EffectiveAppearance => Window?.Appearance ?? new NSAppearance("NSAppearanceNameAqua");
		internal NSViewController Owner { get; set; }

		public void AddSubview(NSView view)
		{
			view.Superview?.Subviews.Remove(view);
			view.Superview = this;
			Subviews.Add(view);
		}

		internal IEnumerable<NSView> AllViews() => new[] { this }.Concat(Subviews.SelectMany(v => v.AllViews()));

		internal virtual string Describe() => $"hidden={Hidden}";
	}

	public class NSControl : NSView
	{
		readonly List<(NSObject target, string selector)> actions = new List<(NSObject, string)>();

		public NSControl() { }
		public NSControl(CGRect frame) : base(frame) { }

		public event EventHandler Activated;
		public bool Enabled { get; set; } = true;
		public virtual string StringValue { get; set; } = "";

		public double DoubleValue
		{
			get => double.TryParse(StringValue, NumberStyles.Float, CultureInfo.InvariantCulture, out double value) ? value : 0;
			set => StringValue = value.ToString(CultureInfo.InvariantCulture);
		}

		internal string SegueDestination { get; set; }
		internal string SegueIdentifier { get; set; }

		internal void AddAction(NSObject target, string selector) => actions.Add((target, selector));
		internal string ActionSelector => actions.Select(a => a.selector).FirstOrDefault();

		/// <summary>Raises Activated, sends the storyboard action to its target, then performs a segue.</summary>
		internal void SendAction()
		{
			Activated?.Invoke(this, EventArgs.Empty);
			foreach (var (target, selector) in actions)
			{
				MethodInfo method = Host.FindAction(target.GetType(), selector);
				if (method == null)
					throw new MissingMethodException(target.GetType().Name, selector);
				method.Invoke(target, new object[] { this });
			}
			if (SegueDestination != null)
				Host.PerformSegue(this);
		}

		internal override string Describe() => $"\"{StringValue}\" enabled={Enabled} hidden={Hidden}";
	}

	public class NSButtonCell : NSObject
	{
		readonly NSButton button;
		internal NSButtonCell(NSButton button) { this.button = button; }

		public string Title { get => button.Title; set => button.Title = value; }
		public NSColor BackgroundColor { get; set; }
		/// <summary>
		/// Setting this keeps only the plain text, so colours and other attributes are dropped and
		/// the getter always returns an unstyled copy of Title, unlike AppKit, which draws the
		/// attributed title as given.
		/// </summary>
		public NSAttributedString AttributedTitle { get => new NSAttributedString(button.Title); set => button.Title = value.ToString(); }
	}

	public class NSButton : NSControl
	{
		public NSButton() { Cell = new NSButtonCell(this); }
		public NSButton(CGRect frame) : base(frame) { Cell = new NSButtonCell(this); }

		public string Title { get; set; } = "";
		public NSCellStateValue State { get; set; }
		public bool AllowsMixedState { get; set; }
		public NSButtonCell Cell { get; }
		internal NSButtonType ButtonType { get; private set; } = NSButtonType.MomentaryPushIn;

		public void SetButtonType(NSButtonType type) => ButtonType = type;

		/// <summary>A check box goes On, Off, then Mixed where allowed; a radio button turns on and turns
		/// off the radio buttons beside it that send the same action.</summary>
		public void PerformClick(NSObject sender)
		{
			if (!Enabled)
				return;
			if (ButtonType == NSButtonType.Switch)
			{
				if (State == NSCellStateValue.On)
					State = NSCellStateValue.Off;
				else if (State == NSCellStateValue.Off && AllowsMixedState)
					State = NSCellStateValue.Mixed;
				else
					State = NSCellStateValue.On;
			}
			else if (ButtonType == NSButtonType.Radio)
			{
				State = NSCellStateValue.On;
				foreach (NSButton other in Superview?.Subviews.OfType<NSButton>() ?? Enumerable.Empty<NSButton>())
					if (other != this && other.ButtonType == NSButtonType.Radio && other.ActionSelector == ActionSelector)
						other.State = NSCellStateValue.Off;
			}
			SendAction();
		}

		internal override string Describe() => $"\"{Title}\" state={State} enabled={Enabled} hidden={Hidden}";
	}

	public class NSTextFieldCell : NSObject
	{
		public NSLineBreakMode LineBreakMode { get; set; }
	}

	public class NSTextField : NSControl
	{
		public NSTextField() { }
		public NSTextField(CGRect frame) : base(frame) { }

		public NSColor TextColor { get; set; }
		public NSColor BackgroundColor { get; set; }
		public bool Bordered { get; set; }
		public bool Selectable { get; set; }
		public bool Editable { get; set; }
		public NSTextFieldCell Cell { get; } = new NSTextFieldCell();
	}

	public class NSSecureTextField : NSTextField
	{
	}

	public class NSComboBox : NSTextField
	{
	}

	public class NSBox : NSView
	{
	}

	public class NSMenuItem : NSObject
	{
		public string Title { get; }
		public NSMenuItem(string title) { Title = title; }
		public override string ToString() => Title;
	}

	public class NSPopUpButtonCell : NSObject
	{
	}

	public class NSPopUpButton : NSButton
	{
		readonly List<NSMenuItem> items = new List<NSMenuItem>();
		int selected = -1;

		public NSMenuItem SelectedItem => selected >= 0 ? items[selected] : null;
		public nint IndexOfSelectedItem => selected;
		internal IReadOnlyList<NSMenuItem> Items => items;

		public void SelectItem(nint index)
		{
			if (index < -1 || index >= items.Count)
				throw new IndexOutOfRangeException($"item {index} of {items.Count}");
			selected = (int)index;
		}

		/// <summary>As addItemWithTitle: an item with the same title is removed first, then the new one is appended.</summary>
		public void AddItem(string title)
		{
			int index = items.FindIndex(i => i.Title == title);
			if (index != -1)
				RemoveAt(index);
			items.Add(new NSMenuItem(title));
			if (selected == -1)
				selected = 0;
		}

		/// <summary>As removeItemWithTitle: a title that is not there raises.</summary>
		public void RemoveItem(string title)
		{
			int index = items.FindIndex(i => i.Title == title);
			if (index == -1)
				throw new ArgumentException($"no item titled {title}");
			RemoveAt(index);
		}

		void RemoveAt(int index)
		{
			items.RemoveAt(index);
			if (index < selected || selected >= items.Count)
				selected--;
			if (selected == -1 && items.Count > 0)
				selected = 0;
		}

		internal override string Describe() => $"\"{SelectedItem}\" items={string.Join(",", items)} enabled={Enabled} hidden={Hidden}";
	}

	public class NSProgressIndicator : NSView
	{
		public double DoubleValue { get; set; }
		public bool Animating { get; private set; }
		public void StartAnimation(NSObject sender) => Animating = true;
		public void StopAnimation(NSObject sender) => Animating = false;
		internal override string Describe() => $"{DoubleValue.ToString(CultureInfo.InvariantCulture)} animating={Animating} hidden={Hidden}";
	}

	public class NSTabViewItem : NSObject
	{
		public string Label { get; set; }
		public NSView View { get; set; }
		public override string ToString() => Label;
	}

	public class NSTabView : NSView
	{
		internal List<NSTabViewItem> Items { get; } = new List<NSTabViewItem>();

		public NSTabViewItem Selected { get; private set; }
		public NSTabViewItem Item(nint index) => Items[(int)index];
		public void Select(NSTabViewItem item) => Selected = item;
		internal override string Describe() => $"\"{Selected}\"";
	}

	public class NSImageView : NSView
	{
		public NSImageView(CGRect frame) : base(frame) { }
		public NSImage Image { get; set; }
	}
}
