/*
 * Builds the tree of mailbox files shown in Tab2 and keeps the Tab2 and Tab4 status labels,
 * tables, progress bar and end-of-run dialogs of the view controller current. createTreeForSubDir
 * asks FindNode, which walks path components with searchFolder, for the deepest existing folder
 * node, then splits the relative path with getSubDirInfo, adds the missing folder nodes and a file
 * node, and records the file in inputMboxFilesList. On the export side, inputListFin,
 * TotMailCountList, TotExportedCountList and ExportedStatusList are read by file index.
 * ThreadInitialization clears the count and status lists, GetTotalMailsCount fills the entry at
 * iFileCount, and UpdateExportStatus turns them into rows. The bar shows FileProgress for finished
 * files plus IntermediateProgress for mails in the current file, and most methods catch and log
 * their own exceptions with a location tag.
 */
using System;
using Foundation;
using AppKit;
using System.IO;
using System.Diagnostics;

using System.Collections.Generic;
using Aspose.Email;
using Aspose.Email.Storage.Mbox;
using Aspose.Email.Mapi;



namespace MacMBoxExport
{
	public partial class ViewController : NSViewController
	{
        /// <summary>
        /// Adds mailbox file item, which lies under directory rootPath, to the tree below
        /// startNode, creating folder nodes for components not yet present. Returns 0 when the file
        /// node was added and item appended to inputMboxFilesList, 1 when nothing was added or an
        /// exception was caught, and 2 for the case below.
        /// </summary>
        public int createTreeForSubDir(string rootPath, string item, Node startNode, string leafName, string FName, string strRootG, int flag)
        {
            try
            {
                int foundLevel = 0;
                Node parent = startNode;
                // FindNode walks item's folder components down from startNode and leaves parent on
                // the deepest match, with foundLevel counting matched components; for rootPath
                // "/Users/x/Mail" and item "/Users/x/Mail/Work/Old/inbox.mbox", a tree holding
                // Work but not Old gives found 1, foundLevel 1 and parent on the Work node.
                int found = FindNode(ref parent, rootPath, item, ref foundLevel);

                // parent ends up null when FindNode's search for the first component finds
                // nothing, while a file lying directly under rootPath leaves parent at startNode
                // because FindNode then searches nothing; with flag 1 the null case returns 2
                // before anything is built.
                if (parent == null && flag == 1)
                    return 2;

                Node folderNode, parentNode;

                try
                {
                    // parentStr is item's last segment, the file name; when the node FindNode
                    // stopped on already carries that name, nothing is added and 1 is returned. A
                    // null parent makes the Name access throw inside the inner try, which is
                    // logged, and the method carries on.
                    int index = item.LastIndexOf("/");
                    if (index != -1)
                    {
                        string parentStr = item.Substring(index + 1);
                        try
                        {
                            if (parentStr == parent.Name)
                                return 1;
                        }
                        catch (Exception e1)
                        {
                            string errorString = string.Format("{0} exception caught", e1);
                            Log.WriteErrorLog(" " + errorString + " in VC.CTFSD.001");
                        }
                    }
                }
                catch (Exception e2)
                {
                    string errorString = string.Format("{0} exception caught", e2);
                    Log.WriteErrorLog(" " + errorString + " in VC.CTFSD.002");
                }

                folderNode = null;
                parentNode = null;

                // subDir holds item's components below rootPath with the file name last, e.g.
                // ["Work", "Old", "inbox.mbox"]; null means getSubDirInfo could not strip
                // rootPath, so nothing is added.
                string[] subDir = getSubDirInfo(rootPath, item);

                if (subDir == null)
                    return 1;

                int length = subDir.Length;

                // Starting at foundLevel skips components that already have nodes, and stopping
                // before the last element leaves the file name for the file node; in the Work/Old
                // example only an Old node is created, under the matched Work node.
                if (found == 1) /// Only folder in list
                {
                    parentNode = parent;
                    folderNode = parent;
                    for (int j = foundLevel; j < (subDir.Length - 1); j++)
                    {
                        int index = -1;
                        if (item != null)
                            index = item.IndexOf(subDir[j], (rootPath + "/" + string.Join("/", subDir, 0, j)).Length, StringComparison.Ordinal);
                        // The node path is item cut after this component, found past rootPath and
                        // the components before it, e.g. "/Users/x/Mail/Work/Old".
                        string pathStr = item.Substring(0, index + subDir[j].Length);
                        folderNode = new Node(subDir[j], rootPath, strRootG, (long)Node.Date.No, (long)Node.Date.No, 3, 0, pathStr, 1);
                        if (folderNode == null)
                        {
                            NSAlert alert = new NSAlert()
                            {
                                AlertStyle = NSAlertStyle.Critical,
                                Icon = NSImage.ImageNamed(NSImageName.Caution),
                                MessageText = "Memory allocation error during dir2 Tree creation."
                            };
                            alert.RunModal();
                            Log.WriteErrorLog("FileInfo1: " + rootPath + "FileInfo2: " + item + " Memory allocation error in VC.CTFSD.001");
                            return 1;
                        }
                        // Every node created in this method, folder or file, starts in the
                        // Node.Checked state.
                        folderNode.State = Node.Checked;
                        // Parent link and child list are set together, then parentNode advances so
                        // the next component nests under this one.
                        folderNode.Parent = parentNode;
                        parentNode.NodeList.Add(folderNode);
                        parentNode = folderNode;
                    }
                }
                else /// File with dir list
                {
                    // Nothing matched, so the chain is built under startNode from the first
                    // component on. Components are added until one equals leafName; if none does,
                    // the file name itself is also added as a folder node. If the first component
                    // equals leafName, folderNode stays parent.
                    folderNode = parent;
                    // parentNode starting at startNode also makes the first component's search
                    // begin at rootPath's length, as the conditional below selects.
                    parentNode = startNode;
                    // E.g. with subDir ["Work", "inbox.mbox"] and leafName "inbox.mbox", a Work
                    // node is created under startNode and the loop stops at the file name, so the
                    // file node lands under Work.
                    foreach (string name in subDir)
                    {
                        if (name == leafName)
                            break;
                        int index = -1;
                        // Searched past the previous node's path, so a later component that
                        // starts with this name is not taken for it.
                        if (item != null)
                            index = item.IndexOf(name, parentNode == startNode ? rootPath.Length : parentNode.strLabelPath.Length, StringComparison.Ordinal);
                        string pathStr = item.Substring(0, index + name.Length);
                        folderNode = new Node(name, rootPath, strRootG, (long)Node.Date.No, (long)Node.Date.No, 3, 0, pathStr, 1);
                        if (folderNode == null)
                        {
                            NSAlert alert = new NSAlert()
                            {
                                AlertStyle = NSAlertStyle.Critical,
                                Icon = NSImage.ImageNamed(NSImageName.Caution),
                                MessageText = "Memory allocation error during dir3 Tree creation."
                            };
                            alert.RunModal();
                            Log.WriteErrorLog("FileInfo1: " + rootPath + "FileInfo2: " + item + " Memory allocation error in VC.CTFSD.002");
                            return 1;
                        }
                        folderNode.State = Node.Checked;
                        folderNode.Parent = parentNode;
                        parentNode.NodeList.Add(folderNode);
                        parentNode = folderNode;
                    }
                }

                string strRootName = "";

                int lengthOfItem = item.Length;

                string tempDirStr = rootPath;

                int lastSlashIndex = rootPath.LastIndexOf("/", StringComparison.Ordinal);

                if (lastSlashIndex == (rootPath.Length - 1))
                {
                    tempDirStr = rootPath.Remove(rootPath.Length - 1);
                    lastSlashIndex = tempDirStr.LastIndexOf("/", StringComparison.Ordinal);
                }

                if (lastSlashIndex != -1)
                {
                    strRootName = tempDirStr;
                    lengthOfItem = tempDirStr.Length;
                    strRootName = strRootName.Substring(lastSlashIndex + 1);
                }

                int n = 0;

                lastSlashIndex = item.LastIndexOf("/", StringComparison.Ordinal);

                int lenOFStr = item.Length;
                string subPath;

                if (lastSlashIndex != -1)
                {
                    subPath = item.Substring(0, lastSlashIndex);
                    n = subPath.LastIndexOf(strRootName, StringComparison.Ordinal);
                    lenOFStr = subPath.Length;
                    subPath = subPath.Substring(n);

                }

                // The file node goes under folderNode, the last folder created or matched, and
                // item is recorded once the node is attached.
                FileInfo fi = new FileInfo(item);
                // fi.Name is item's last segment, so LastIndexOf finds it at the end and
                // pathStrFile runs to the end of item; for "/Users/x/Mail/Work/inbox.mbox" it is
                // the whole string. The file node takes the same constructor arguments as folder
                // nodes apart from name and path.
                int indexFile = item.LastIndexOf(fi.Name);
                string pathStrFile = item.Substring(0, indexFile + fi.Name.Length);
                Node fileNode = new Node(fi.Name, rootPath, strRootG, (long)Node.Date.No, (long)Node.Date.No, 3, 0, pathStrFile, 1);
                if (fileNode == null)
                {
                    NSAlert alert = new NSAlert()
                    {
                        AlertStyle = NSAlertStyle.Critical,
                        Icon = NSImage.ImageNamed(NSImageName.Caution),
                        MessageText = "Memory allocation error during dir4 Tree creation."
                    };
                    alert.RunModal();
                    Log.WriteErrorLog(" Memory allocation error in VC.CTFSD.003");
                    return 1;
                }
                fileNode.State = Node.Checked;
                fileNode.Parent = folderNode;
                folderNode.NodeList.Add(fileNode);
                // item is recorded only after its node is attached, so a failure at any earlier
                // step leaves inputMboxFilesList unchanged.
                inputMboxFilesList.Add(item);
                return 0;
            }
            catch (Exception ex)
            {
                // Any exception not handled by the inner catches ends here with 1; folder nodes
                // attached before the failure remain in the tree.
                string errorString = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + errorString + " in VC.CTFSD.003");
                return 1;
            }
        }

        /// <summary>
        /// Returns file's path components below root, e.g. root "/Users/x/Mail" and file
        /// "/Users/x/Mail/Work/inbox.mbox" give ["Work", "inbox.mbox"], or null after logging when
        /// the strip throws.
        /// </summary>
        public string[] getSubDirInfo(string root, string file)
        {
            try
            {
                int rootLength = root.Length;


                // Strips root's length plus one separator by position, without checking that file
                // really starts with root; a file shorter than root plus one character makes
                // Remove throw, which becomes the null return.
                string newString = file.Remove(0, rootLength + 1);
                return newString.Split(Path.AltDirectorySeparatorChar);
            }
            catch (Exception ex)
            {
                string errorString = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + errorString + " in VC.getSubDirInfo func");
                return null;
            }
        }

        /// <summary>
        /// Does the same walk as FindNode but puts FName in front of the relative path, so the
        /// first node looked up is named FName; e.g. root "/Users/x/Mail", folder
        /// "/Users/x/Mail/Work/inbox.mbox" and FName "Local" give Local, Work, inbox.mbox, of which
        /// Local and Work are searched. An FName containing "/" splits into several components.
        /// </summary>
        public int FindNodeForDefaultFolder(ref Node node, string root, string folder, ref int foundLevel, string FName)
        {
            try
            {
                /// Convert any folder path into nodeTree specific folder path
                int cmpLen = root.Length + 1;
                string newFolder = folder;

                newFolder = newFolder.Remove(0, cmpLen);
                newFolder = FName+"/"+newFolder;
                String[] path = newFolder.Split(Path.AltDirectorySeparatorChar);
                int numOfFolders = path.Length;
                int found = 0;

                int i = 0;
                foundLevel = 0;
                Node lastFound = null;
                // The last component, the file name, is never searched. Each search starts at the
                // previous match, so component i is looked for anywhere in the subtree of
                // component i-1's node, not only among its direct children, and the first miss
                // ends the walk.
                for (; i < (numOfFolders - 1); i++)
                {
                    found = 0;
                    node = searchFolder(node, path[i], ref found);
                    if (node == null)
                    {
                        found = 0;
                        break;
                    }
                    lastFound = node;
                    foundLevel = foundLevel + 1;
                }

                // A miss leaves node null, so on any match lastFound puts node back on the deepest
                // matched node and 1 is returned; when FName itself is not found, node stays null
                // and 0 is returned.
                if (foundLevel > 0)
                {
                    node = lastFound;
                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                string errorString = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + errorString + " in VC.FindNode func");
                return 0;
            }
        }

        /// <summary>
        /// Walks folder's components below root with searchFolder, moving node from the caller's
        /// start node to the deepest matched node; foundLevel counts the leading components matched
        /// and the return is 1 when that count is above 0, else 0. createTreeForSubDir uses both to
        /// decide which folders still need nodes.
        /// </summary>
        public int FindNode(ref Node node, string root, string folder, ref int foundLevel)
        {
            try
            {
                /// Convert any folder path into nodeTree specific folder path
                
                int cmpLen = root.Length + 1;
                string newFolder = folder;

                newFolder = newFolder.Remove(0, cmpLen);
                String[] path = newFolder.Split(Path.AltDirectorySeparatorChar);
                int numOfFolders = path.Length;
                int found = 0;

                int i = 0;
                foundLevel = 0;
                Node lastFound = null;
                for (; i < (numOfFolders - 1); i++)
                {
                    found = 0;
                    node = searchFolder(node, path[i], ref found);
                    if (node == null)
                    {
                        found = 0;
                        break;
                    }
                    lastFound = node;
                    foundLevel = foundLevel + 1;
                }

                // For a file directly under root the path has one element, the loop never runs,
                // and node comes back unchanged with 0; when the first component is missing, node
                // comes back null with 0.
                if (foundLevel > 0)
                {
                    node = lastFound;
                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                // An exception is logged and gives 0, with node left at wherever the walk had
                // reached.
                string errorString = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + errorString + " in VC.FindNode func");
                return 0;
            }
        }

        /// <summary>
        /// Depth-first, pre-order search of node and its subtree through leaf for the first node
        /// whose Name equals folder by ordinal string equality; node itself is tested before its
        /// children, so a start node with that name matches itself. found is set to 1 on a match
        /// and never reset here, so callers set it to 0 first.
        /// </summary>
        public Node searchFolder(Node node, string folder, ref int found)
        {
            try
            {
                if (node == null)
                    return null;
                if (node.Name == folder)
                {
                    found = 1;
                    return node;
                }
                if (node.HasChildren)
                {
                    foreach (Node n in node.leaf)
                    {
                        Node match = searchFolder(n, folder, ref found);
                        // found is shared through ref across the recursion, so it, rather than a
                        // non-null return, tells that a deeper call matched and stops the
                        // remaining siblings from being searched.
                        if (found == 1) return match;
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                string errorString = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + errorString + " in VC.searchFolder func");
                return null;
            }
        }

        /// <summary>
        /// Reloads Tab2Table and expands nodeTree plus its children and grandchildren; passing
        /// false expands only the given item, so levels deeper than that keep their previous state.
        /// </summary>
        public void RefreshTab2()
        {
            try
            {
                // Reloading comes first so the outline view expands items from the current tree.
                Tab2Table.ReloadData();

                Tab2Table.ExpandItem(nodeTree, false);

                if (nodeTree.HasChildren)
                {
                    foreach (Node child in nodeTree.leaf)
                    {
                        Tab2Table.ExpandItem(child, false);

                        if (child.HasChildren)
                        {
                            foreach (Node grandChild in child.leaf)
                            {
                                Tab2Table.ExpandItem(grandChild, false);
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                string errorString = string.Format("{0} exception caught", ex);
                // A message containing "Collection was modified" comes from a leaf list changing
                // while these loops enumerate it; such exceptions are dropped silently and any
                // other is logged.
                if(errorString.IndexOf("Collection was modified") == -1)
                    Log.WriteErrorLog(" " + errorString + " in VC.RT2.01");
            }
        }

        /// <summary>
        /// Sets the final Tab2 message from Tab2StopFlag, where 1 gives the aborted wording, and
        /// disables the stop button once scanning has ended.
        /// </summary>
        public void Tab2UIStatusUpdatePostScan()
        {

            try
            {
                if (Tab2StopFlag == 1)
                {
                    Tab2WaitMessage2.StringValue = "File(s) scanning is aborted";
                }
                else
                {
                    Tab2WaitMessage2.StringValue = "File(s) scanning is complete";
                }
                Tab2StopButton.Enabled = false;
            }
            catch (Exception ex)
            {
                string errorString = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + errorString + " in VC.Tab2UIStatusUpdatePostScan func");
            }

       }

        /// <summary>
        /// Copies the current Tab2StatusUpdateStr into the progress label, so each call shows
        /// whatever that string holds at the time.
        /// </summary>
        public void Tab2ScanInProgressStatusUpdate()
        {
            try
            {
                Tab2WaitMessage.StringValue = Tab2StatusUpdateStr;
            }
            catch (Exception ex)
            {
                string errorString = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + errorString + " in VC.Tab2ScanInProgressStatusUpdate func");
            }
        }

        /// <summary>
        /// Hides the window's close button, which ShowXButton restores and OnExportComplete calls;
        /// neither method catches exceptions, so View.Window must be set when they run.
        /// </summary>
        public void HideXButton() {
                View.Window.StandardWindowButton(NSWindowButton.CloseButton).Hidden = true;
        }

        public void ShowXButton() {
            View.Window.StandardWindowButton(NSWindowButton.CloseButton).Hidden = false;
        }

        /// <summary>
        /// Rebuilds a row for each of the first iFileCountForDisplay files from the parallel lists,
        /// which must each hold at least that many entries. The mail count column shows the total,
        /// or "0" when nothing was counted or exported, or a cycling "Fetching" text while the
        /// total is 0 but mails are already exported.
        /// </summary>
        public void UpdateExportStatus()
        {
            try
            {
                // The row list is cleared and rebuilt in full on each call, so rows reflect the
                // lists' current values rather than piling up.
                Tab4DataSourceObj.Tab4TableList.Clear();
                for (int j = 0; j < iFileCountForDisplay; j++)
                {
                    // The total column defaults to the count itself; only a zero total is replaced
                    // below.
                    string tempStr = TotMailCountList[j].ToString();
                    if (TotMailCountList[j] == 0)
                    {
                        
                        if (TotExportedCountList[j] == 0)
                        {
                            tempStr = "0";
                        }
                        else
                        {
                            // iProgressFlag is a field, so the cycle carries on across rows and
                            // calls: with it at 0, one such row shows "Fetching.", the next row in
                            // this call or a later one "Fetching..", then "Fetching...", then one
                            // dot again.
                            switch (iProgressFlag)
                            {
                                case 0:
                                    tempStr = "Fetching.";
                                    iProgressFlag = 1;
                                    break;
                                case 1:
                                    tempStr = "Fetching..";
                                    iProgressFlag = 2;
                                    break;
                                case 2:
                                    tempStr = "Fetching...";
                                    iProgressFlag = 0;
                                    break;
                            }
                        }
                    }

                    // Row j takes its file name from inputListFin and its exported count and
                    // status from the other lists at the same index.
                    Tab4DataSourceObj.Tab4TableList.Add(new Tab4Table(inputListFin[j], tempStr, TotExportedCountList[j].ToString(), ExportedStatusList[j]));


                }
                // DataSource and a new delegate over the same data source object are assigned
                // again before ReloadData on every call.
                Tab4Table.DataSource = Tab4DataSourceObj;

                Tab4Table.Delegate = new Tab4TableDelegate(Tab4DataSourceObj);

                Tab4Table.ReloadData();

                // Keeps the newest displayed row, index iFileCountForDisplay - 1, in view.
                Tab4Table.ScrollRowToVisible(iFileCountForDisplay - 1);

                // Shows iFileCount, not iFileCountForDisplay.
                Tab4FileCount.DoubleValue = iFileCount;

            }
            catch(Exception ex)
            {
                string errorString = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + errorString + " in UpdateExportStatus func");
            }

         }

        /// <summary>
        /// Final form of UpdateExportStatus: files with a zero total but some exported mails show
        /// "..." instead of the Fetching text, iProgressFlag is left alone, and the table is not
        /// scrolled.
        /// </summary>
        public void UpdateExportStatusOnComplete()
        {
            try
            {
                Tab4DataSourceObj.Tab4TableList.Clear();
                for (int j = 0; j < iFileCountForDisplay; j++)
                {
                    string tempStr = TotMailCountList[j].ToString();
                    if (TotMailCountList[j] == 0)
                    {
                        if (TotExportedCountList[j] != 0)
                        {
                            tempStr = "...";
                        }
                    }
                    Tab4DataSourceObj.Tab4TableList.Add(new Tab4Table(inputListFin[j], tempStr, TotExportedCountList[j].ToString(), ExportedStatusList[j]));
                }
                Tab4Table.DataSource = Tab4DataSourceObj;

                Tab4Table.Delegate = new Tab4TableDelegate(Tab4DataSourceObj);

                Tab4Table.ReloadData();

                Tab4FileCount.DoubleValue = iFileCount;
            }
            catch (Exception ex)
            {
                string errorString = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + errorString + " in UpdateExportStatusOnComplete func");
            }

        }

        /// <summary>
        /// FileProgress is the share of finished files, e.g. ProgressValue 25 with three files
        /// displayed gives 75; IntermediateProgress is not added here, so the bar shows only the
        /// file share until UpdateIntermediateProgressBar next runs.
        /// </summary>
        public void UpdateProgressBar()
        {
            try
            {
                FileProgress = ProgressValue * iFileCountForDisplay;
                Tab4ProgressBar.DoubleValue = FileProgress;
            }
            catch (Exception ex)
            {
                string errorString = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + errorString + " in UpdateProgressBar func");
            }
        }

        /// <summary>
        /// Adds one step per call, so with FileProgress 75 and a step of 5 the bar reads 80, then
        /// 85; the step and the starting IntermediateProgress come from GetTotalMailsCount.
        /// </summary>
        public void UpdateIntermediateProgressBar()
        {
            try
            {
                IntermediateProgress += IntermediateProgressValue;
                Tab4ProgressBar.DoubleValue = FileProgress + IntermediateProgress;
            }
            catch (Exception ex)
            {
                string errorString = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + errorString + " in UpdateIntermediateProgressBar func");
            }
        }

        /// <summary>
        /// Shows strExpString in a critical modal alert, blocking until it is dismissed; there is
        /// no exception handling here.
        /// </summary>
        public void OnExceptionRaisedInThread()
        {
            NSAlert alert = new NSAlert()
            {
                AlertStyle = NSAlertStyle.Critical,
                Icon = NSImage.ImageNamed(NSImageName.Caution),
                MessageText = strExpString
            };
            alert.RunModal();
        }

        /// <summary>
        /// Returns the window to its idle state after an export: the close and back buttons come
        /// back, the stop button becomes "Show Report", the bar is filled, then a result alert and,
        /// for strProductType "1", a trial notice are shown before the destination is opened.
        /// </summary>
        public void OnExportComplete()
        {
            try
            {
                ShowXButton();

                BackButton.Enabled = true;

                StopButton.Title = "Show Report";

                // Mode 2 colours the stop button by Constants.PRODUCTROOTDIR; a value matching
                // none of the three keeps its background but still gets the white title.
                if (iBKMode == 2)
                {
                    try
                    {
                        if (Constants.PRODUCTROOTDIR == "LanvoTro")
                        {
                            StopButton.Cell.BackgroundColor = NSColor.FromRgb(55, 79, 117);
                        }
                        if (Constants.PRODUCTROOTDIR == "SyriRa")
                        {
                            StopButton.Cell.BackgroundColor = NSColor.FromRgb(24, 91, 215);
                        }
                        if (Constants.PRODUCTROOTDIR == "TalsaTix")
                        {
                            StopButton.Cell.BackgroundColor = NSColor.FromRgb(88, 156, 241);
                        }
                        // The attributed title is built from the title just set to "Show Report",
                        // so that assignment has to come first; the range covers every character
                        // of it.
                        NSRange titleRange = new NSRange(0, StopButton.Cell.Title.Length);
                        NSMutableAttributedString coloredTitle = new NSMutableAttributedString(StopButton.Cell.Title);
                        coloredTitle.AddAttribute(NSStringAttributeKey.ForegroundColor, NSColor.White, titleRange);

                        StopButton.Cell.AttributedTitle = coloredTitle;
                    }
                    catch (Exception ex)
                    {
                        string errorString = string.Format("{0} exception caught", ex);
                        Log.WriteErrorLog(" " + errorString + " in VC.OEC.01010140");
                    }
                }

                Tab4ProgressBar.DoubleValue = 100;

                NSAlert alert;
                // StopFlag picks the aborted or the completed wording; both alerts name
                // strDestFilePath.
                if (StopFlag)
                {
                    alert = new NSAlert()
                    {
                        AlertStyle = NSAlertStyle.Informational,
                        InformativeText = "MBOX Duplicate Removal Process aborted. Please check destination folder " + strDestFilePath,
                        Icon = NSImage.ImageNamed(NSImageName.Caution),
                        MessageText = "Conversion Aborted"
                    };
                }
                else
                {
                    alert = new NSAlert()
                    {
                        AlertStyle = NSAlertStyle.Informational,
                        InformativeText = "MBOX Duplicate Removal Process completed successfully. Please check destination folder " + strDestFilePath,
                        Icon = NSImage.ImageNamed(NSImageName.StatusAvailable),
                        MessageText = "Conversion Complete"
                    };
                }
                alert.AddButton("Ok");
                alert.AddButton("Cancel");
                // RunModal returns 1000 for the first added button, "Ok", so only Ok opens the
                // saving log and Cancel skips it.
                nint retval = alert.RunModal();

                // The trial notice follows the result alert whichever button was pressed.
                if(strProductType == "1")
                {
                    NSAlert alert1 = new NSAlert()
                    {
                        AlertStyle = NSAlertStyle.Informational,
                        InformativeText = "This will check first 25 mails for duplication in trial edition. Purchase licensed edition for converting all data.",
                        Icon = NSImage.ImageNamed(NSImageName.StatusAvailable),
                        MessageText = "Trial version"
                        
                    };
                    alert1.RunModal();
                }


                if (retval == 1000) { ///// Show Saving Log.
                    // The log path is Desktop/PRODUCTROOTDIR/PRODUCTNAMEDIR/SavingLog.txt, built
                    // from the two constants.
                    string logFileLocation = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                    logFileLocation = logFileLocation + "/" + Constants.PRODUCTROOTDIR + "/" + Constants.PRODUCTNAMEDIR + "/SavingLog.txt";
                    Process.Start(logFileLocation);
                }
                // The destination is opened in every case, after the log when Ok was chosen.
                Process.Start(strDestFilePath);
            }
            catch(Exception ex)
            {
                string errorString = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + errorString + " in OnExportComplete func");
            }

        }

        
        /// <summary>
        /// Same clean-up as OnExportComplete for a failed run: the alert always uses the error
        /// wording, and after the log and strDestFilePath, strDestFilePathTab3 is also opened by
        /// running open with it as the only argument.
        /// </summary>
        public void OnExportCompleteInCaseOfError()
        {
            try
            {
                ShowXButton();
                BackButton.Enabled = true;

                StopButton.Title = "Show Report";

                if (iBKMode == 2)
                {
                    try
                    {
                        if (Constants.PRODUCTROOTDIR == "LanvoTro")
                        {
                            StopButton.Cell.BackgroundColor = NSColor.FromRgb(55, 79, 117);
                        }
                        if (Constants.PRODUCTROOTDIR == "SyriRa")
                        {
                            StopButton.Cell.BackgroundColor = NSColor.FromRgb(24, 91, 215);
                        }
                        if (Constants.PRODUCTROOTDIR == "TalsaTix")
                        {
                            StopButton.Cell.BackgroundColor = NSColor.FromRgb(88, 156, 241);
                        }
                        NSRange titleRange = new NSRange(0, StopButton.Cell.Title.Length);
                        NSMutableAttributedString coloredTitle = new NSMutableAttributedString(StopButton.Cell.Title);
                        coloredTitle.AddAttribute(NSStringAttributeKey.ForegroundColor, NSColor.White, titleRange);

                        StopButton.Cell.AttributedTitle = coloredTitle;
                    }
                    catch (Exception ex)
                    {
                        string errorString = string.Format("{0} exception caught", ex);
                        Log.WriteErrorLog(" " + errorString + " in VC.OEC.01010140");
                    }
                }

                Tab4ProgressBar.DoubleValue = 100;

                NSAlert alert = new NSAlert()
                {
                    AlertStyle = NSAlertStyle.Informational,
                    InformativeText = "MBOX Duplicate Removal Process is not complete due to some error. Please check destination folder " + strDestFilePath,
                    Icon = NSImage.ImageNamed(NSImageName.Caution),
                    MessageText = "Aborted"
                };

                alert.AddButton("Ok");
                alert.AddButton("Cancel");
                nint retval = alert.RunModal();

                if(strProductType == "1")
                {
                    NSAlert alert1 = new NSAlert()
                    {
                        AlertStyle = NSAlertStyle.Informational,
                        InformativeText = "This will check first 25 mails for duplication in trial edition. Purchase licensed edition for converting all data.",
                        Icon = NSImage.ImageNamed(NSImageName.StatusAvailable),
                        MessageText = "Trial version"
                        
                    };
                    alert1.RunModal();
                }

                if (retval == 1000) { ///// Show Saving Log.
                    string logFileLocation = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                    logFileLocation = logFileLocation + "/" + Constants.PRODUCTROOTDIR + "/" + Constants.PRODUCTNAMEDIR + "/SavingLog.txt";
                    Process.Start(logFileLocation);
                }
                Process.Start(strDestFilePath);
                Process.Start("open", new[] { strDestFilePathTab3 });
            }
            catch (Exception ex)
            {
                string errorString = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + errorString + " in OnExportCompleteInCaseOfError func");
            }

        }

        /// <summary>
        /// Maps an export code to its label, 0 "PST" through 16 "Hotmail"; any other code returns
        /// the initial single space.
        /// </summary>
        public string GetExportTypeString(int ExportType)
        {
            string tempStr = " ";
            try
            {
                switch (ExportType)
                {
                    case 0:
                        tempStr = "PST";
                        break;
                    case 1:
                        tempStr = "MSG";
                        break;
                    case 2:
                        tempStr = "EML";
                        break;
                    case 3:
                        tempStr = "EMLX";
                        break;
                    case 4:
                        tempStr = "HTML";
                        break;
                    case 5:
                        tempStr = "MHT";
                        break;
                    case 6:
                        tempStr = "CSV";
                        break;
                    case 7:
                        tempStr = "Gmail";
                        break;
                    case 8:
                        tempStr = "Outlook";
                        break;
                    case 9:
                        tempStr = "Yahoo";
                        break;
                    case 10:
                        tempStr = "PDF";
                        break;
                    case 11:
                        tempStr = "Thunderbird";
                        break;
                    case 12:
                        tempStr = "OFFICE365";
                        break;
                    case 13:
                        tempStr = "IMAP";
                        break;
                    case 14:
                        tempStr = "Doc";
                        break;
                    case 15:
                        tempStr = "TXT";
                        break;
                    case 16:
                        tempStr = "Hotmail";
                        break;
                }
            }
            catch(Exception ex)
            {
                string errorString = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + errorString + " in GetExportTypeString func");
            }
            
            return tempStr;
        }

        /// <summary>
        /// Sets iExportType from the popup's selected title by exact, case-sensitive match; a title
        /// not listed leaves iExportType as it was. There is no try block, so exceptions reach the
        /// caller.
        /// </summary>
        public void GetSelectedExportType()
        {
            switch (PopupExportType.SelectedItem.Title)
            {
                case "PST":
                    iExportType = 0;
                    break;
                case "MSG":
                    iExportType = 1;
                    break;
                case "EML":
                    iExportType = 2;
                    break;
                case "EMLX":
                    iExportType = 3;
                    break;
                case "HTML":
                    iExportType = 4;
                    break;
                case "MHT":
                    iExportType = 5;
                    break;
                case "CSV":
                    iExportType = 6;
                    break;
                case "Gmail":
                    iExportType = 7;
                    break;
                case "Outlook":
                    iExportType = 8;
                    break;
                case "Yahoo":
                    iExportType = 9;
                    break;
                case "PDF":
                    iExportType = 10;
                    break;
                case "Thunderbird":
                    iExportType = 11;
                    break;
                case "Office365":
                    iExportType = 12;
                    break;
                case "IMAP":
                    iExportType = 13;
                    break;
                case "DOC":
                    iExportType = 14;
                    break;
                case "TXT":
                    iExportType = 15;
                    break;
                case "Hotmail":
                    iExportType = 16;
                    break;
            }
        }

        /// <summary>
        /// Unhides Tab1BusyCursor, then starts it; Tab1HideBusyCursor does the reverse, stopping
        /// the animation before hiding.
        /// </summary>
        public void Tab1ShowBusyCursor()
        {
            try
            {
                Tab1BusyCursor.Hidden = false;
                Tab1BusyCursor.StartAnimation(this);
            }
            catch(Exception ex)
            {
                string errorString = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + errorString + " in Tab1ShowBusyCursor func");
            }

        }

        public void Tab1HideBusyCursor()
        {
            try
            {
                Tab1BusyCursor.StopAnimation(this);
                Tab1BusyCursor.Hidden = true;
            }
            catch(Exception ex)
            {
                string errorString = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + errorString + " in Tab1HideBusyCursor func");
            }
        }

        /// <summary>
        /// Same pattern for FirstProgressBar: unhide then animate here, stop then hide in
        /// HideFirstProgressBar.
        /// </summary>
        public void ShowFirstProgressBar()
        {
            try
            {
                FirstProgressBar.Hidden = false;
                FirstProgressBar.StartAnimation(this);
            }
            catch(Exception ex)
            {
                string errorString = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + errorString + " in VC.SPB01");
            }
        }

        public void HideFirstProgressBar()
        {
            try
            {
                FirstProgressBar.StopAnimation(this);
                FirstProgressBar.Hidden = true;
            }
            catch(Exception ex)
            {
                string errorString = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + errorString + " in VC.HPB01");
            }
        }

        /// <summary>
        /// Resets the per-run counters and the count and status lists before an export;
        /// inputListFin is not cleared here. With iFileCountForDisplay at 0, the Tab4 table shows
        /// no rows until it grows again.
        /// </summary>
        public void ThreadInitialization()
        {
            try
            {
                iFileCount = 0;
                iFileCountForDisplay = 0;
                TotMailCountList.Clear();
                TotExportedCountList.Clear();
                ExportedStatusList.Clear();
                iTotalMailCount = 0;
                iExportedMailCount = 0;
                IMAPAppendAlertReturnFlag = 0;
                SkipFile = false;
            }
            catch(Exception ex)
            {
                string errorString = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + errorString + " in VC.TI01");
            }
        }

        /// <summary>
        /// Counts the mails in the file at index iFileCount with the Aspose.Email
        /// MboxrdStorageReader, stores the count at that index of TotMailCountList and in
        /// iTotalMailCount, and derives the per-mail progress step. TotMailCountList must already
        /// have an entry at that index, since it is set by index rather than added.
        /// </summary>
        public void GetTotalMailsCount()
        {
            int j = iFileCount;
            MboxrdStorageReader storageReader = null;
            FileStream fileStream = null;

            try
            {
                // The file is opened read-only and the reader reads from this stream, so the
                // stream stays open until the reader is disposed below.
                fileStream = new FileStream(inputListFin[j], FileMode.Open, FileAccess.Read);
                MboxLoadOptions mboxLoadOptions = new MboxLoadOptions();
                storageReader = new MboxrdStorageReader(fileStream, mboxLoadOptions);
            }
            catch (Exception ex)
            {
                string errorString = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + errorString + " in VC.GTMC01");
                // If the file cannot be opened, the count is 0 and the method returns early,
                // leaving IntermediateProgressValue and IntermediateProgress as they were. A
                // stream opened before the reader failed is closed first.
                fileStream?.Close();
                iTotalMailCount = 0;
                return;
            }

            int tempTotMails = 0;
                // tempTotMails is set before the list store, so if only the store throws,
                // iTotalMailCount still gets the real count; if counting itself throws, it gets 0.
                try
                {
                    tempTotMails = storageReader.GetTotalItemsCount();
                    TotMailCountList[j] = tempTotMails;
                    iTotalMailCount = tempTotMails;
                }
                catch (Exception ex)
                {
                    string errorString = string.Format("{0} exception caught", ex);
                    Log.WriteErrorLog(" " + errorString + " in VC.GTMC02");
                    iTotalMailCount = tempTotMails;
                }
           
            // The reader is disposed before its underlying stream is closed.
            storageReader.Dispose();
            fileStream.Close();
            
            // A zero or negative count gives a step of 0, which also avoids dividing by zero.
            if (iTotalMailCount <= 0)
            {
                IntermediateProgressValue = 0;
            }
            else
            {
                // E.g. ProgressValue 20 over 4 mails gives a step of 5 per mail.
                IntermediateProgressValue = ProgressValue / iTotalMailCount;
            }
            // Mails already counted in iExportedMailCount are credited at once: with a step of 5
            // and 2 exported, IntermediateProgress grows by 10. It is added to here, not reset.
            IntermediateProgress += IntermediateProgressValue * iExportedMailCount;
        }
	}
}
