using System;
using System.Collections.Generic;
using Foundation;

namespace MacMBoxExport
{
	/// <summary>
	/// One item of the Tab2 tree: a folder (itemFlag 1), an MBOX file (2) or a Gmail label (3).
	/// State holds 1 unchecked, 2 checked or 3 mixed, as Tab2TableDelegate reads it.
	/// </summary>
	public class Node : NSObject
	{
		public enum Date { No }

		public const int Checked = 2;

		public string Name;
		public string strPath;
		public string strRootLabelPath;
		public long ID;
		public long ParentID;
		public int itemFlag;
		public int iReserved;
		public string strLabelPath;
		public int GFlag;
		public int State;
		public Node Parent;
		public List<Node> NodeList = new List<Node>();

		public Node(string name, string path, string rootLabelPath, long id, long parentId, int itemFlag, int reserved, string labelPath, int gFlag)
		{
			this.Name = name;
			this.strPath = path;
			this.strRootLabelPath = rootLabelPath;
			this.ID = id;
			this.ParentID = parentId;
			this.itemFlag = itemFlag;
			this.iReserved = reserved;
			this.strLabelPath = labelPath;
			this.GFlag = gFlag;
		}

		public List<Node> leaf
		{
			get { return NodeList; }
		}

		public bool HasChildren
		{
			get { return NodeList.Count > 0; }
		}
	}
}
