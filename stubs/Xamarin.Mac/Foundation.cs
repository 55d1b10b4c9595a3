// Stand-in for Xamarin.Mac's Foundation and CoreGraphics on macOS, which cannot run here: the
// members that src/ calls, as plain managed objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Foundation
{
	public class NSObject : IDisposable
	{
		public NSObject()
		{
		}

		/// <summary>
		/// The handle is ignored, so no native object stands behind any instance here, unlike
		/// Xamarin.Mac, where this constructor wraps an existing Objective-C object.
		/// </summary>
		protected NSObject(IntPtr handle)
		{
		}

		/// <summary>Queues the action for the main thread; it runs when the host loop reaches it.</summary>
		public void BeginInvokeOnMainThread(Action action)
		{
			AppKit.Host.Post(action);
		}

		/// <summary>
		/// Disposing does nothing in this stub, whereas Xamarin.Mac releases the native object it
		/// holds.
		/// </summary>
		public void Dispose()
		{
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class RegisterAttribute : Attribute
	{
		public string Name { get; }
		public RegisterAttribute(string name) { Name = name; }
	}

	[AttributeUsage(AttributeTargets.Property)]
	public class OutletAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class ActionAttribute : Attribute
	{
		public string Selector { get; }
		public ActionAttribute(string selector) { Selector = selector; }
	}

	public class NSString : NSObject
	{
		readonly string value;

		public NSString() : this("") { }
		public NSString(string value) { this.value = value ?? ""; }

		public static explicit operator NSString(string value) => new NSString(value);
		public override string ToString() => value;
	}

	public class NSUrl : NSObject
	{
		public string Path { get; }
		public NSUrl(string path) { Path = path; }
	}

	public struct NSRange
	{
		public nint Location;
		public nint Length;
		public NSRange(nint location, nint length) { Location = location; Length = length; }
	}

	public class NSIndexSet : NSObject, IEnumerable<nuint>
	{
		readonly SortedSet<nuint> indexes;

		public NSIndexSet(IEnumerable<nuint> indexes) { this.indexes = new SortedSet<nuint>(indexes); }

		public nuint Count => (nuint)indexes.Count;
		public IEnumerator<nuint> GetEnumerator() => indexes.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}

	public class NSAttributedString : NSObject
	{
		public string Value { get; protected set; }
		public NSAttributedString(string value) { Value = value ?? ""; }
		public override string ToString() => Value;
	}

	public class NSMutableAttributedString : NSAttributedString
	{
		readonly List<(NSString, NSObject, NSRange)> attributes = new List<(NSString, NSObject, NSRange)>();

		public NSMutableAttributedString(string value) : base(value) { }

		public void AddAttribute(NSString attributeName, NSObject value, NSRange range)
		{
			if (range.Location < 0 || range.Location + range.Length > Value.Length)
				throw new ArgumentOutOfRangeException(nameof(range));
			attributes.Add((attributeName, value, range));
		}
	}

	public static class NSStringAttributeKey
	{
		public static readonly NSString ForegroundColor = new NSString("NSColor");
	}
}

namespace CoreGraphics
{
	public struct CGRect
	{
		/// <summary>
		/// These are plain double fields, whereas Xamarin.Mac's CGRect uses nfloat values.
		/// </summary>
		public double X, Y, Width, Height;
		public CGRect(double x, double y, double width, double height) { X = x; Y = y; Width = width; Height = height; }
	}
}
