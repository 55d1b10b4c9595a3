/*
 * Supplies a four-column AppKit table that lists files with their total count, duplicate count and
 * status. Tab4TableDataSource keeps the rows in a public list, and the list order is the row
 * order. Tab4TableDelegate, built with that data source, reads the row at the requested index. It
 * puts one of the row's four strings into a reusable text cell, chosen by the column's title.
 */
using System;
using System.Collections.Generic;
using AppKit;
using CoreGraphics;
using Foundation;

namespace MacMBoxExport
{
	public class Tab4Table
	{
		public string FirstColumn { get; set; } = "";
		public string SecondColumn { get; set; } = "";
		public string ThirdColumn { get; set; } = "";
		public string FourthColumn { get; set; } = "";

		public Tab4Table()
		{
		}

		public Tab4Table(string FirstColumn, string SecondColumn, string ThirdColumn, string FourthColumn)
		{
			this.FirstColumn = FirstColumn;
			this.SecondColumn = SecondColumn;
			this.ThirdColumn = ThirdColumn;
			this.FourthColumn = FourthColumn;
		}
	}

	public class Tab4TableDataSource : NSTableViewDataSource
	{
		public List<Tab4Table> Tab4TableList = new List<Tab4Table>();

		public Tab4TableDataSource()
		{

		}

        public override nint GetRowCount(NSTableView tableView)
		{
			return (Tab4TableList.Count);
		}
	}
	
	public class Tab4TableDelegate : NSTableViewDelegate{
		private const string CellIdentifier = "ProdCell";
		private Tab4TableDataSource DataSource;

		public Tab4TableDelegate()
		{
		}
		

		public Tab4TableDelegate(Tab4TableDataSource datasource)
		{
			this.DataSource = datasource;
		}

		public override bool ShouldSelectRow(NSTableView tableView, nint row)
		{
			return true;
		}

		public override NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row)
		{
			// Reuses a cell tagged ProdCell when the table has one. Otherwise it creates a
			// borderless, read-only field that truncates long text at the tail.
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

			// Only the Files column also sets a tooltip, so text cut off by truncation can still
			// be read in full. A column with any other title gets the cell without new text.
			switch (tableColumn.Title)
			{
				case "Files":
					view.StringValue = this.DataSource.Tab4TableList[(int)row].FirstColumn;
					view.ToolTip=this.DataSource.Tab4TableList[(int)row].FirstColumn;
					break;
				case "Total Count":
					view.StringValue = this.DataSource.Tab4TableList[(int)row].SecondColumn;
					break;
				case "Duplicate Count":
					view.StringValue = this.DataSource.Tab4TableList[(int)row].ThirdColumn;
					break;
				case "Status":
					view.StringValue = this.DataSource.Tab4TableList[(int)row].FourthColumn;
					break;
			}
			return view;
		}
	}
}
