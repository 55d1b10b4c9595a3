/*
 * Draws each outline row as a tri-state checkbox, an icon and a name, and keeps checkbox states
 * consistent across the Node tree. A click in GetView flips the clicked node, and ShowAllNodes
 * copies its state to every descendant. ShowAllParent then walks up the Parent chain, using
 * CheckChildCheckBoxState to decide whether each ancestor takes the same state or becomes mixed.
 * The outline is then reloaded, and each rebuilt cell reads its node's State through
 * GetNodeObjState.
 */
using System;
using System.IO;
using AppKit;
using CoreGraphics;
using Foundation;

namespace MacMBoxExport
{
	public class Tab2TableDelegate : NSOutlineViewDelegate
	{
		/// <summary>
		/// Node.State values are 1 for unchecked, 2 for checked and 3 for mixed. GetNodeObjState
		/// and GetCheckboxState convert between these values and the button's cell state.
		/// </summary>
		private const int StateUnchecked = 1;
		private const int StateChecked = 2;
		private const int StateMixed = 3;

		public Tab2TableDelegate()
		{
		}

		public Tab2TableDelegate(Tab2TableDataSource datasource)
		{

		}

		public void ShowAllParent(Node node, int state)
		{
			try
			{
				if (node == null)
					return;
				if (node != null)
				{
					// An ancestor takes the new state only when all its leaf children already have
					// it. For example, checking child A while its sibling B stays unchecked makes
					// the parent 3 (mixed). The grandparent then finds that parent at 3, not 2,
					// and becomes mixed too, so a mixed state spreads up to the root.
					if (CheckChildCheckBoxState(node, state) == 0)
					{
						node.State = state;
					}
					else
						node.State = StateMixed;
					ShowAllParent(node.Parent, state);
				}
			}
			catch (Exception err)
			{
				string message = string.Format("{0} exception caught", err);
				Log.WriteErrorLog(" " + message + " in T2TD.ShowAllParent");
			}
		}

		public int CheckChildCheckBoxState(Node node, int state)
		{
			try
			{
				// Returns 1 at the first leaf child whose State differs from state, and 0
				// otherwise, including when the node has no children.
				int change = 0;
				if (node.HasChildren)
				{
					foreach (Node nodeObj in node.leaf)
					{
						if (state != nodeObj.State)
						{
							change = 1;
							break;
						}
					}
				}
				return change;
			}
			catch (Exception err)
			{
				string message = string.Format("{0} exception caught", err);
				Log.WriteErrorLog(" " + message + " in T2TD.CheckChildCheckBoxState");
				return 0;
			}
		}

		public void ShowAllNodes(Node node, int state)
		{
			try
			{
				if (node.HasChildren)
				{
					foreach (Node childNode in node.leaf)
					{
						// Each child is set before the recursion, so the whole subtree below the
						// clicked node ends up with the same state.
						childNode.State = state;
						ShowAllNodes(childNode, state);
					}
				}
			}
			catch (Exception err)
			{
				string message = string.Format("{0} exception caught", err);
				Log.WriteErrorLog(" " + message + " in T2TD.ShowAllNodes");
			}
		}

		//Adding column tooltip for folder and sub-folder names
		public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
		{
			Node NodeObj;
			try
			{
				NodeObj = (Node)item;
				NSTableCellView view = new NSTableCellView();

		        // A new cell view is built on every call rather than reused. The checkbox sits at
		        // x 5, the icon at x 22 and the name field from x 42, each 16 points high.
		        view.TextField = new NSTextField(new CGRect(42, 0, 800, 16));
				view.AddSubview(view.TextField);
				view.TextField.BackgroundColor = NSColor.Clear;
				view.TextField.Bordered = false;
				view.TextField.Editable = false;
				view.TextField.Selectable = false;
				view.TextField.StringValue = NodeObj.Name;
				view.TextField.ToolTip = NodeObj.Name;

		        NSButton checkbox = new NSButton(new CGRect(5, 0, 16, 16));
				view.AddSubview(checkbox);
				checkbox.SetButtonType(NSButtonType.Switch);
				checkbox.AllowsMixedState = true;
				checkbox.State = GetNodeObjState(NodeObj);
				try
				{
					checkbox.Activated += (sender, e) =>
					{
						// Unchecked becomes checked, while checked and mixed both become
						// unchecked. A click on a mixed box therefore clears it and its whole
						// subtree.
						if (NodeObj.State == StateUnchecked)
						{
							NodeObj.State = StateChecked;
						}
						else if (NodeObj.State == StateChecked)
						{
							NodeObj.State = StateUnchecked;
						}
						else
						{
							NodeObj.State = StateUnchecked;
						}
						// Pushes the new state down to every descendant and up through the parents,
						// then reloads so all cells are rebuilt from the node states.
						ShowAllNodes(NodeObj, NodeObj.State);
						ShowAllParent(NodeObj.Parent, NodeObj.State);
						outlineView.ReloadData();
					};
				}
				catch (Exception err)
				{
					string message = string.Format("{0} exception caught", err);
					Log.WriteErrorLog(" " + message + " in T2TD.GetView1");
				}
				view.ImageView = new NSImageView(new CGRect(22, 0, 16, 16));

				view.AddSubview(view.ImageView);
				string imageName = "Folder.png";

				// Only the MBOX Files column gets an icon: File.png when itemFlag is 2, and
				// Folder.png otherwise.
				if (tableColumn.Title == "MBOX Files")
				{
					if ((NodeObj.itemFlag) == 2)
					{
						imageName = "File.png";
					}
					view.ImageView.Image = NSImage.ImageNamed(imageName);
					view.TextField.StringValue = NodeObj.Name;
				}
				return view;
			}
			catch (Exception err)
			{
				string message = string.Format("{0} exception caught", err);
				Log.WriteErrorLog(" " + message + " in T2TD.GetView2");
				return new NSOutlineView();
			}
		}

		private int GetCheckboxState(NSButton checkbox)
		{
			try
			{
				switch (checkbox.State)
				{
					case NSCellStateValue.On:
						return StateChecked;
					case NSCellStateValue.Off:
						return StateUnchecked;
					case NSCellStateValue.Mixed:
						return StateMixed;
				}
				return StateUnchecked;
			}
			catch (Exception err)
			{
				string message = string.Format("{0} exception caught", err);
				Log.WriteErrorLog(" " + message + " in T2TD.GetCheckboxState");
				return StateUnchecked;
			}
		}

		private NSCellStateValue GetNodeObjState(Node NodeObj)
		{
			try
			{
				switch (NodeObj.State)
				{
					case StateChecked:
						return NSCellStateValue.On;
					case StateUnchecked:
						return NSCellStateValue.Off;
					case StateMixed:
						return NSCellStateValue.Mixed;
				}
				// Any State outside 1 to 3 is shown as off.
				return NSCellStateValue.Off;
			}
			catch (Exception err)
			{
				string message = string.Format("{0} exception caught", err);
				Log.WriteErrorLog(" " + message + " in T2TD.GetNodeObjState");
				return NSCellStateValue.Off;
			}
		}

		public bool WriteLog(string strMessage)
		{
			try
			{
				string strLogTextFilePath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + "/DirInfo.txt";
				FileStream objFilestream = new FileStream(strLogTextFilePath, FileMode.Append, FileAccess.Write);
				StreamWriter objStreamWriter = new StreamWriter(objFilestream);
				objStreamWriter.WriteLine(strMessage);
				objStreamWriter.Close();
				objFilestream.Close();
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

	}
}
