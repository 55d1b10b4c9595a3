/*
 * Supplies a one-column AppKit table of file and folder names. Tab1TableDataSource holds the rows
 * in a public list, and the list order is the row order. Tab1TableDelegate reads the same list, so
 * it must be built with that data source, and it shows each row's Title in a reusable text cell.
 */
using System;
using System.Collections.Generic;
using AppKit;
using CoreGraphics;
using Foundation;

namespace MacMBoxExport
{
	public class Tab1Table
	{
		public string Title { get; set; } = "";

		public Tab1Table()
		{
		}
		public Tab1Table(string title)
		{
			this.Title = title;
		}
	}

	public class Tab1TableDataSource : NSTableViewDataSource
	{
		public List<Tab1Table> Tab1TableList = new List<Tab1Table>();

		public Tab1TableDataSource()
		{

		}

		public override nint GetRowCount(NSTableView tableView)
		{
			return (Tab1TableList.Count);
		}
	}

	public class Tab1TableDelegate : NSTableViewDelegate{

		private const string CellIdentifier = "ProdCell";
		private Tab1TableDataSource DataSource;

		public Tab1TableDelegate()
		{
		}

		public Tab1TableDelegate(Tab1TableDataSource datasource)
		{
			this.DataSource = datasource;
		}

		public override bool ShouldSelectRow(NSTableView tableView, nint row)
		{
			return true;
		}

		public override NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row)
		{
			// Cells are reused through the ProdCell identifier. A new read-only, borderless field
			// that truncates at the tail is made only when no cell can be reused.
			NSTextField view = (NSTextField)tableView.MakeView(CellIdentifier, this);
			if (view == null)
			{
				view = new NSTextField();
				view.Identifier = CellIdentifier;
				view.BackgroundColor = NSColor.Clear;
				view.Bordered = false;
				view.Selectable = false;
				view.Editable = false;
				view.Cell.LineBreakMode = NSLineBreakMode.TruncatingTail;
			}

			// Only the column titled "Files/ Folders" gets text and a tooltip. A column with any
			// other title gets the cell without new text.
			switch (tableColumn.Title)
			{
				case "Files/ Folders":
					view.StringValue = this.DataSource.Tab1TableList[(int)row].Title;
					view.ToolTip = this.DataSource.Tab1TableList[(int)row].Title;
					break;
			}
			return view;
		}
	}
}
