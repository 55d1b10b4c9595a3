// Stand-in for Xamarin.Mac's AppKit tables and outlines on macOS, which cannot run here. As in
// AppKit, a table holds no rows of its own: it draws them by asking its data source and delegate.
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;

namespace AppKit
{
	public class NSTableColumn : NSObject
	{
		public string Identifier { get; set; }
		public string Title { get; set; }
	}

	public class NSTableViewDataSource : NSObject
	{
		public virtual nint GetRowCount(NSTableView tableView) => 0;
	}

	public class NSTableViewDelegate : NSObject
	{
		public virtual bool ShouldSelectRow(NSTableView tableView, nint row) => true;
		public virtual NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row) => null;
	}

	public class NSOutlineViewDataSource : NSObject
	{
		public virtual nint GetChildrenCount(NSOutlineView outlineView, NSObject item) => 0;
		public virtual NSObject GetChild(NSOutlineView outlineView, nint childIndex, NSObject item) => null;
		public virtual bool ItemExpandable(NSOutlineView outlineView, NSObject item) => false;
		public virtual NSObject GetObjectValue(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item) => null;
	}

	public class NSOutlineViewDelegate : NSObject
	{
		public virtual NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item) => null;
	}

	public class NSTableCellView : NSView
	{
		public NSTextField TextField { get; set; }
		public NSImageView ImageView { get; set; }
	}

	public class NSTableView : NSControl
	{
		internal List<NSTableColumn> Columns { get; } = new List<NSTableColumn>();

		public NSTableViewDataSource DataSource { get; set; }
		public NSTableViewDelegate Delegate { get; set; }
		public NSIndexSet SelectedRows { get; private set; } = new NSIndexSet(new nuint[0]);

		/// <summary>Rows are drawn when shown, so reloading only drops a selection past the last row.</summary>
		public virtual void ReloadData()
		{
			int count = DrawRows().Count;
			SelectedRows = new NSIndexSet(SelectedRows.Where(r => r < (nuint)count));
		}

		/// <summary>
		/// The body is empty: nothing scrolls, unlike AppKit, which scrolls the table until the row
		/// is visible.
		/// </summary>
		public void ScrollRowToVisible(nint row)
		{
		}

		/// <summary>No cell is kept for reuse, so the delegate always builds a new one.</summary>
		public NSView MakeView(string identifier, NSObject owner) => null;

		internal void SelectRows(IEnumerable<int> rows)
		{
			int count = DrawRows().Count;
			SelectedRows = new NSIndexSet(rows.Where(r => r >= 0 && r < count && (Delegate?.ShouldSelectRow(this, r) ?? true)).Select(r => (nuint)r));
		}

		/// <summary>One view a column for each row, as the delegate makes them.</summary>
		internal virtual List<(int depth, List<NSView> views)> DrawRows()
		{
			var rows = new List<(int, List<NSView>)>();
			int count = (int)(DataSource?.GetRowCount(this) ?? 0);
			for (int row = 0; row < count; row++)
				rows.Add((0, Columns.Select(c => Delegate?.GetViewForItem(this, c, row)).ToList()));
			return rows;
		}

		internal override string Describe()
		{
			var lines = DrawRows().Select((row, index) =>
				(SelectedRows.Contains((nuint)index) ? "* " : "  ") + new string(' ', 2 * row.depth) + string.Join(" | ", row.views.Select(CellText)));
			return $"{DrawRows().Count} rows" + string.Concat(lines.Select(l => "\n" + l));
		}

		static string CellText(NSView view)
		{
			if (view is NSTextField field)
				return field.StringValue;
			string mark = "";
			NSButton check = view?.Subviews.OfType<NSButton>().FirstOrDefault();
			if (check != null)
				mark = check.State == NSCellStateValue.On ? "[x] " : check.State == NSCellStateValue.Mixed ? "[-] " : "[ ] ";
			return mark + ((view as NSTableCellView)?.TextField?.StringValue ?? "");
		}
	}

	public class NSOutlineView : NSTableView
	{
		readonly HashSet<NSObject> expanded = new HashSet<NSObject>();

		public new NSOutlineViewDataSource DataSource { get; set; }
		public new NSOutlineViewDelegate Delegate { get; set; }

		public void ExpandItem(NSObject item, bool expandChildren)
		{
			// A null item expands nothing in this stub, whereas AppKit treats null as the root and
			// expands the top-level items.
			if (item == null)
				return;
			expanded.Add(item);
			if (expandChildren)
			{
				int count = (int)DataSource.GetChildrenCount(this, item);
				for (int i = 0; i < count; i++)
					ExpandItem(DataSource.GetChild(this, i, item), true);
			}
		}

		/// <summary>The top level, then the children of each expanded item that can expand.</summary>
		internal override List<(int depth, List<NSView> views)> DrawRows()
		{
			var rows = new List<(int, List<NSView>)>();
			if (DataSource != null)
				AddRows(rows, null, 0);
			return rows;
		}

		void AddRows(List<(int, List<NSView>)> rows, NSObject parent, int depth)
		{
			int count = (int)DataSource.GetChildrenCount(this, parent);
			for (int i = 0; i < count; i++)
			{
				NSObject item = DataSource.GetChild(this, i, parent);
				rows.Add((depth, Columns.Select(c => Delegate?.GetView(this, c, item)).ToList()));
				if (expanded.Contains(item) && DataSource.ItemExpandable(this, item))
					AddRows(rows, item, depth + 1);
			}
		}
	}
}
