/*
 * Feeds an AppKit outline view from a tree of Node objects. The outline asks, item by item, for
 * child counts, children, expandability and display values. Every non-null item is answered from
 * its NodeList, HasChildren and Name. Each callback logs any exception through Log.WriteErrorLog
 * and returns a fallback value instead of throwing.
 */
using System;
using AppKit;
using Foundation;

namespace MacMBoxExport
{
	/// <summary>
	/// Outline source built around one root node, rootNode. A null item stands for the outline's top
	/// level.
	/// </summary>
	public class Tab2TableDataSource : NSOutlineViewDataSource
	{
		protected Node rootNode;

		public Tab2TableDataSource()
		{
		}

		public Tab2TableDataSource(Node rootNode)
		{
			this.rootNode = rootNode;
		}

		public override nint GetChildrenCount(NSOutlineView outlineView, NSObject item)
		{
			try
			{
				// The top level always shows exactly one row, the root. An item that is not a Node
				// reports no children.
				if (item == null)
					return 1;
				else if (item is Node node)
					return (node.NodeList).Count;
				else
					return 0;
			}
			catch (Exception err)
			{
				string message = string.Format("{0} exception caught", err);
				Log.WriteErrorLog(" " + message + " in T2TDS.GetChildrenCount");
				return 0;
			}
		}

		public override bool ItemExpandable(NSOutlineView outlineView, NSObject item)
		{
			try
			{
				if (item != null)
				{
					if (item is Node node)
					{
						return node.HasChildren;
					}
					else
						return false;
				}
				else
					return rootNode.HasChildren;
			}
			catch (Exception err)
			{
				string message = string.Format("{0} exception caught", err);
				Log.WriteErrorLog(" " + message + " in T2TDS.ItemExpandable");
				return false;
			}
		}

		public override NSObject GetObjectValue(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
		{
			try
			{
				// Names are returned as NSString because the outline view takes NSObject values.
				if (item == null)
					return (NSString)rootNode.Name;
				else if (item is Node node)
					return (NSString)node.Name;
				else
					return (new NSString());
			}
			catch (Exception err)
			{
				string message = string.Format("{0} exception caught", err);
				Log.WriteErrorLog(" " + message + " in T2TDS.GetObjectValue");
				return (NSString)rootNode.Name;
			}
		}

		public override NSObject GetChild(NSOutlineView outlineView, nint childIndex, NSObject item)
		{
			try
			{
				// childIndex is used directly as a NodeList index. An out-of-range index ends in
				// the catch, which returns rootNode.
				if (item == null)
					return rootNode;
				else
					return ((Node)item).NodeList[(int)childIndex];
			}
			catch (Exception err)
			{
				string message = string.Format("{0} exception caught", err);
				Log.WriteErrorLog(" " + message + " in T2TDS.GetChild");
				return rootNode;
			}
		}
	}
}
