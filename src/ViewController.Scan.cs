/*
 * Scans the chosen inputs for MBOX files and builds the tree for Tab2, along with the flat
 * inputMboxFilesList of files to process. Inputs ending in "_D" are folders walked recursively,
 * giving a folder node per directory level and a file node per qualifying file. Other inputs
 * become file nodes directly under nodeTree. Each accepted file is then read message by message
 * with the Aspose.Email MBOX reader, and its X-Gmail-Labels headers become label entries under the
 * file's node. Tab2StopFlag can halt the work between inputs, files and messages. Tree and status
 * refreshes are queued to the main thread as the tree grows.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using Encoding = System.Text.Encoding;
using AppKit;
using Foundation;
using Aspose.Email;
using Aspose.Email.Storage.Mbox;
using Aspose.Email.Mime;

namespace MacMBoxExport
{
    public partial class ViewController : NSViewController
    {
        /// <summary>
        /// Runs one full scan over inputList and rebuilds the shared fields nodeTree,
        /// inputMboxFilesList and defaultFolderDuplicateCheck from scratch. The return value is 0
        /// when at least one file was accepted, 2 when none was, and 1 when an error ends the scan.
        /// Partial tree contents remain in nodeTree when it returns early.
        /// </summary>
        public int FillDataforTab2()
        {
            // parentID is the ID the next node receives; it moves up by one after each folder and
            // file node, so the first node gets 102. parentID2, 101, is the ParentID recorded by
            // every node placed directly under nodeTree.
            long parentID = 102; long parentID2 = 101;
            // fileInfoParentID holds the ID that the next created folder or file node records as
            // its ParentID, and it follows each folder level as it is added.
            long fileInfoParentID = 0;
            try
            {
                // Tree and lists are reset so each scan starts empty. The count of
                // inputMboxFilesList at the end decides between 0 and 2.
                nodeTree.NodeList.Clear();
                // The root starts checked, matching every node added below, which are all set to
                // Node.Checked as they are created.
                nodeTree.State = Node.Checked;
                inputMboxFilesList.Clear();
                inputListFullDirPath.Clear();
                inputListFinRoot.Clear();

                // Inputs are handled in list order. A stop request is checked again here, so a
                // stop raised during one input ends the scan before the next input begins.
                foreach (string path in inputList)
                {
                    if (Tab2StopFlag == 1)
                        break;
                    // A trailing "_D" marks a folder input: "/data/Mail_D" is scanned as
                    // "/data/Mail", including every file in all of its subfolders.
                    if (path.EndsWith("_D", StringComparison.Ordinal))
                    {
                        string newpath = path.Remove(path.Length - 2);
                        // Any exception from listing this folder falls outside the per-file
                        // handler below, so it reaches the outer handler and ends the whole scan
                        // with result 1.
                        var files = Directory.EnumerateFiles(newpath, "*.*", System.IO.SearchOption.AllDirectories);
                        // The folder node is named by the full folder path, sits directly under
                        // nodeTree and takes the next ID, as itemFlag 1.
                        Node newParentNode = new Node(newpath, newpath, " ", parentID, parentID2, 1, 0, "", 1);
                        if (newParentNode == null)
                        {
                            var alert = new NSAlert()
                            {
                                AlertStyle = NSAlertStyle.Critical,
                                Icon = NSImage.ImageNamed(NSImageName.Caution),
                                MessageText = "Error",
                                InformativeText = "Memory allocation error during dir1 Tree creation."
                            };
                            alert.RunModal();
                            Log.WriteErrorLog("FileInfo: " + newpath + " Memory allocation error in VC.FDFT2.001");
                           return 1;
                        }
                        newParentNode.Parent = nodeTree;
                        newParentNode.State = Node.Checked;
                        nodeTree.NodeList.Add(newParentNode);
                        // The folder node's ID becomes the starting ParentID for the folder and
                        // file nodes built beneath it.
                        fileInfoParentID = parentID;
                        parentID++;
                        // dirNodeID and dirNode keep the directory node and its ID, because
                        // newParentNode is moved down to a deeper folder for each file.
                        long dirNodeID = fileInfoParentID; Node dirNode = newParentNode;
                        // Each file has its own try, so an unreadable file is logged and skipped
                        // while the rest of the folder is still scanned.
                        foreach (string subPath in files)
                        {
                            try
                            {
                                Tab2StatusUpdateStr = subPath;
                                // The status update is queued rather than awaited, so scanning
                                // goes on while the main thread redraws.
                                this.BeginInvokeOnMainThread(() =>
                                {
                                    Tab2ScanInProgressStatusUpdate();
                                });
                                // A stop request ends this folder's file loop. The continue after
                                // the loop then returns to the input loop, whose own check ends
                                // the scan.
                                if (Tab2StopFlag == 1)
                                    break;
                                FileInfo fi = new FileInfo(subPath);
                                // A file qualifies when "mbox" appears anywhere in its name, in
                                // any case, e.g. "Inbox.MBOX" or "mbox_old.txt".
                                int lastIndex = fi.Name.LastIndexOf("mbox", StringComparison.CurrentCultureIgnoreCase);
                                if (lastIndex == -1)
                                    continue;
                                // Empty files are neither added to the tree nor counted in
                                // inputMboxFilesList.
                                if (fi.Length <= 0)
                                    continue;
                                Node foundNode = dirNode;
                                int index = 0;
                                // The search starts at this input's directory node. When FindNode
                                // returns 1, building resumes from the node it handed back and
                                // from split index `index`, so only the missing folder levels are
                                // added. Any other result rebuilds the chain from the directory
                                // node.
                                int retVal = FindNode(ref foundNode, newpath, subPath, ref index);
                                // tempParentNode2 ends up as the node the file is hung under. That
                                // is the last folder node created below, or, when no folder is
                                // created for this file, the node newParentNode held before this
                                // file.
                                Node tempParentNode2 = newParentNode;
                                // getSubDirInfo splits subPath relative to the scanned folder.
                                // Below, all elements but the last are treated as folder names,
                                // and the else loop stops at the element equal to the file name. A
                                // null split ends the whole scan with 1, not just this file.
                                string[] split = getSubDirInfo(newpath, subPath);
                                if (split == null)
                                {
                                    Log.WriteErrorLog("VC.FDFT2.002");
                                    return 1;
                                }

                                // Create Tree with the directory label 
                                if (retVal == 1)
                                {
                                    // The first new level records the directory node's ID as its
                                    // ParentID; each later level records the ID of the level
                                    // created just above it.
                                    fileInfoParentID = dirNodeID;
                                    newParentNode = foundNode;
                                    // Only split positions from index up to the one before the
                                    // last are created. For split ["Old","2020","x.mbox"] and
                                    // index 1, a single node "2020" is added under foundNode.
                                    for (int k1 = index; k1 < (split.Length - 1); k1++)
                                    {
                                        tempParentNode2 = new Node(split[k1], split[k1], " ", parentID, fileInfoParentID, 1, 0, "", 1);
                                        if (tempParentNode2 == null)
                                        {
                                            var alert = new NSAlert()
                                            {
                                                AlertStyle = NSAlertStyle.Critical,
                                                Icon = NSImage.ImageNamed(NSImageName.Caution),
                                                MessageText = "Memory allocation error during dir2 Tree creation."
                                            };
                                            alert.RunModal();
                                            Log.WriteErrorLog("FileInfo1: " + newpath + "FileInfo2: " + subPath +" Memory allocation error in VC.FDFT2.003");
                                            return 1;
                                        }
                                        tempParentNode2.State = Node.Checked;
                                        tempParentNode2.Parent = newParentNode;
                                        newParentNode.NodeList.Add(tempParentNode2);
                                        fileInfoParentID = parentID;
                                        parentID++;
                                        newParentNode = tempParentNode2;
                                    }
                                }
                                else
                                {
                                    // Without a match, the chain is built again from the directory
                                    // node for every part before the file name. For split
                                    // ["Old","x.mbox"], one folder node "Old" is added.
                                    fileInfoParentID = dirNodeID;
                                    newParentNode = dirNode;
                                    foreach (string part in split)
                                    {
                                        // Stopping at the file name keeps the file itself from
                                        // becoming a folder node.
                                        if (part == fi.Name)
                                            break;

                                        tempParentNode2 = new Node(part, part, " ", parentID, fileInfoParentID, 1, 0, "", 1);
                                        if (tempParentNode2 == null)
                                        {
                                            var alert = new NSAlert()
                                            {
                                                AlertStyle = NSAlertStyle.Critical,
                                                Icon = NSImage.ImageNamed(NSImageName.Caution),
                                                MessageText = "Memory allocation error during dir3 Tree creation."
                                            };
                                            alert.RunModal();
                                            Log.WriteErrorLog("FileInfo1: " + newpath + "FileInfo2: " + subPath + " Memory allocation error in VC.FDFT2.004");
                                            return 1;
                                        }
                                        tempParentNode2.State = Node.Checked;
                                        tempParentNode2.Parent = newParentNode;
                                        newParentNode.NodeList.Add(tempParentNode2);
                                        fileInfoParentID = parentID;
                                        parentID++;
                                        newParentNode = tempParentNode2;
                                    }
                                }

                                // Create Tree with the Root label
                                string truncatedPath = "", dirLable = "";
                                int secondLastIndex;
                                string dir = newpath;
                                // lastIndex2 locates the start of the scanned folder's own name. A
                                // trailing slash is dropped first, so "/data/Mail/" and
                                // "/data/Mail" both give index 5 and the label "Mail".
                                int lastIndex2 = newpath.LastIndexOf("/", StringComparison.CurrentCulture);
                                if (lastIndex2 == newpath.Length - 1)
                                {
                                    dir = newpath.Remove(newpath.Length - 1);
                                    lastIndex2 = dir.LastIndexOf("/", StringComparison.CurrentCulture);
                                }
                                if (lastIndex2 != -1)
                                {
                                    dirLable = dir.Substring(lastIndex2 + 1);    // Root label
                                }

                                // When subPath has no slash at all, truncatedPath stays empty.
                                int lastIndex3 = subPath.LastIndexOf("/", StringComparison.CurrentCulture);

                                if (lastIndex3 != -1)
                                {
                                    truncatedPath = subPath.Substring(0, lastIndex3);        //Trim the actual file name
                                    // The root label starts just past the last slash of the
                                    // scanned folder. For example, root "/data/Mail" and subPath
                                    // "/data/Mail/Old/Mail/x.mbox" give "Mail/Old/Mail".
                                    secondLastIndex = lastIndex2 + 1;
                                    truncatedPath = truncatedPath.Substring(secondLastIndex);   // TrimMed file path to Root label
                                }

                                // The file node is named by the file name alone, stores the full
                                // path, and carries the root-relative folder as its root label,
                                // with itemFlag 2.
                                Node fileNode = new Node(new FileInfo(subPath).Name, subPath, truncatedPath, parentID, fileInfoParentID, 2, 0, "", 1);
                                if (fileNode == null)
                                {
                                    var alert = new NSAlert()
                                    {
                                        AlertStyle = NSAlertStyle.Critical,
                                        Icon = NSImage.ImageNamed(NSImageName.Caution),
                                        MessageText = "Memory allocation error during dir4 Tree creation."
                                    };
                                    alert.RunModal();
                                    Log.WriteErrorLog(" Memory allocation error in VC.FDFT2.005");
                                    return 1;
                                }

                                // The file is counted here, before any message is read, so a file
                                // whose messages can't be read still counts toward a result of 0.
                                inputMboxFilesList.Add(subPath);
                                fileNode.State = Node.Checked;
                                fileNode.Parent = tempParentNode2;
                                // The parent link and the child-list entry are both set, so the
                                // tree can be walked up as well as down.
                                tempParentNode2.NodeList.Add(fileNode);
                                parentID++;

                                this.BeginInvokeOnMainThread(() =>
                                {
                                    RefreshTab2();
                                });

                                // The duplicate set is cleared for each file. A label seen in an
                                // earlier file still gets entries in this one, while repeats
                                // within this file are skipped.
                                defaultFolderDuplicateCheck.Clear();
                                // The stream and reader are released when the per-file try ends,
                                // however it ends.
                                using FileStream fs = new FileStream(subPath, FileMode.Open, FileAccess.Read);
                                MboxLoadOptions options = new MboxLoadOptions();
                                using MboxrdStorageReader reader = new MboxrdStorageReader(fs, options);
                                // The loop runs while ReadNextMessage hands back a message; a null
                                // ends it, so a file with no messages adds no label entries.
                                MailMessage message = reader.ReadNextMessage();
                                int iMessageCount = 0;
                                while (message != null)
                                {
                                    // A stop request ends reading this file. The check at the top
                                    // of the file loop then ends the folder.
                                    if (Tab2StopFlag == 1)
                                        break;
                                    try
                                    {
                                        bool GFlag = false;
                                        HeaderCollection Headers = message.Headers;
                                        // Header names are compared exactly and case-sensitively,
                                        // so a header spelled "x-gmail-labels" is not found. A
                                        // header that throws is logged and skipped.
                                        for (int i1 = 0; i1 < Headers.Count; i1++)
                                        {
                                            try
                                            {
                                                if (Headers.GetKey(i1) == "X-Gmail-Labels")
                                                {
                                                    GFlag = true;
                                                    break;
                                                }
                                            }
                                            catch (Exception ex) { string exMessage = string.Format("{0} exception caught", ex); Log.WriteErrorLog(" " + exMessage + " in VC.FDFT2.006"); continue; }
                                        }
                                        if (GFlag == true)
                                        {
                                            // Each value returned for the header is stripped and
                                            // split on its own, so a message carrying the header
                                            // twice is handled twice.
                                            string[] values = Headers.GetValues("X-Gmail-Labels");
                                            for (int i2 = 0; i2 < values.Length; i2++)
                                            {
                                                try
                                                {
                                                    string defaultFolderList = values[i2];
                                                    // Gmail system labels are stripped only in these
                                                    // comma positions. For example,
                                                    // "Archived,Important,Work/Projects,Unread" becomes
                                                    // "Work/Projects", while a trailing "Important" or a
                                                    // leading "Unread" stays as a label. Only whole labels
                                                    // match, so "NotImportant,Home" stays as it is.
                                                    defaultFolderList = defaultFolderList.Replace("X-Gmail-Labels:", "");
                                                    defaultFolderList = Regex.Replace(defaultFolderList, "(?<![^,])Important,", "");
                                                    defaultFolderList = Regex.Replace(defaultFolderList, ",Unread(?![^,])", "");
                                                    defaultFolderList = Regex.Replace(defaultFolderList, "(?<![^,])Archived,", "");
                                                    defaultFolderList = defaultFolderList.Trim();
                                                    // CheckEncodedFolder takes the list by ref, so the
                                                    // comma split below works on whatever text it leaves
                                                    // behind.
                                                    CheckEncodedFolder(ref defaultFolderList);

                                                    // This loop splits off one label per comma, removing
                                                    // the label and its comma each time. For
                                                    // "Inbox,Work/Projects,Family", "Inbox" and
                                                    // "Work/Projects" are taken here, and "Family" is
                                                    // left for the step after the loop.
                                                    while (true)
                                                    {
                                                        int firstIndex = defaultFolderList.IndexOf(',', 0);
                                                        if (firstIndex == -1)
                                                            break;
                                                        string folderName = defaultFolderList.Substring(0, firstIndex);
                                                        // Only the folder pass runs the label through
                                                        // Encoding.Default bytes read back as UTF-8; the
                                                        // single-file pass uses the label text as it is.
                                                        byte[] utf8Bytes = Encoding.Default.GetBytes(folderName);
                                                        folderName = Encoding.UTF8.GetString(utf8Bytes);
                                                        defaultFolderList = defaultFolderList.Remove(0, firstIndex + 1);
                                                        // A label already seen in this file is skipped, so
                                                        // "Work" on many messages yields one entry.
                                                        if (!defaultFolderDuplicateCheck.Contains(folderName))
                                                        {
                                                            defaultFolderDuplicateCheck.Add(folderName);
                                                            string fileName2 = "";
                                                            // A label with a slash is nested: for
                                                            // "Work/Projects", the last segment "Projects" goes
                                                            // to createTreeForSubDir in mode 2, and no label
                                                            // node is added here.
                                                            int index2 = folderName.LastIndexOf("/");
                                                            if (index2 != -1)
                                                            {
                                                                fileName2 = folderName.Substring(index2 + 1);
                                                                string subDirTempPath2 = subPath + "/" + folderName;
                                                                createTreeForSubDir(subPath, subDirTempPath2, fileNode, fileName2, new FileInfo(subPath).Name, truncatedPath, 2);
                                                            }
                                                            else
                                                            {
                                                                string subDirTempPath2 = subPath + "/" + folderName;
                                                                // A plain label goes in mode 1. Only a return of 2
                                                                // leads to a label node under the file node, with
                                                                // itemFlag 3 and a label path such as subPath +
                                                                // "/Inbox".
                                                                int retVal1 = createTreeForSubDir(subPath, subDirTempPath2, fileNode, folderName, new FileInfo(subPath).Name, truncatedPath, 1);
                                                                if (retVal1 == 2)
                                                                {
                                                                    string GPath = subPath + "/" + folderName;
                                                                    // The label node takes the current parentID without
                                                                    // advancing it, and records fileInfoParentID as its
                                                                    // ParentID.
                                                                    Node labelNode = new Node(folderName, subPath, truncatedPath, parentID, fileInfoParentID, 3, 0, GPath, 1);
                                                                    if (fileNode == null)
                                                                    {
                                                                        var alert = new NSAlert()
                                                                        {
                                                                            AlertStyle = NSAlertStyle.Critical,
                                                                            Icon = NSImage.ImageNamed(NSImageName.Caution),
                                                                            MessageText = "Memory allocation error during dir4 Tree creation."
                                                                        };
                                                                        alert.RunModal();
                                                                        Log.WriteErrorLog(" Memory allocation error in VC.FDFT2.007");
                                                                        return 1;
                                                                    }

                                                                    // The same path is added once more for each label
                                                                    // node, so inputMboxFilesList can hold one file many
                                                                    // times.
                                                                    inputMboxFilesList.Add(subPath);
                                                                    labelNode.State = Node.Checked;
                                                                    labelNode.Parent = fileNode;
                                                                    fileNode.NodeList.Add(labelNode);
                                                                }
                                                            }
                                                        }

                                                    }
                                                    // The text after the last comma, or the whole list
                                                    // when it had no comma, is the final label and goes
                                                    // through the same two branches. An empty remainder,
                                                    // as left by a trailing comma, is handled like any
                                                    // other label.
                                                    if (!defaultFolderDuplicateCheck.Contains(defaultFolderList))
                                                    {
                                                        defaultFolderDuplicateCheck.Add(defaultFolderList);
                                                        string fileName3 = "";
                                                        int index3 = defaultFolderList.LastIndexOf("/");
                                                        if (index3 != -1)
                                                        {
                                                            fileName3 = defaultFolderList.Substring(index3 + 1);
                                                            string subDirTempPath3 = subPath + "/" + defaultFolderList;
                                                            createTreeForSubDir(subPath, subDirTempPath3, fileNode, fileName3, new FileInfo(subPath).Name, truncatedPath, 2);
                                                        }
                                                        else
                                                        {
                                                            string subDirTempPath3 = subPath + "/" + defaultFolderList;
                                                            int retVal2 = createTreeForSubDir(subPath, subDirTempPath3, fileNode, defaultFolderList, new FileInfo(subPath).Name, truncatedPath, 1);
                                                            if (retVal2 == 2)
                                                            {
                                                                string GPath = subPath + "/" + defaultFolderList;
                                                                Node labelNode = new Node(defaultFolderList, subPath, truncatedPath, parentID, fileInfoParentID, 3, 0, GPath, 1);
                                                                if (fileNode == null)
                                                                {
                                                                    var alert = new NSAlert()
                                                                    {
                                                                        AlertStyle = NSAlertStyle.Critical,
                                                                        Icon = NSImage.ImageNamed(NSImageName.Caution),
                                                                        MessageText = "Memory allocation error during dir4 Tree creation."
                                                                    };
                                                                    alert.RunModal();
                                                                    Log.WriteErrorLog(" Memory allocation error in VC.FDFT2.008");
                                                                    return 1;
                                                                }
                                                                inputMboxFilesList.Add(subPath);
                                                                labelNode.State = Node.Checked;
                                                                labelNode.Parent = fileNode;
                                                                fileNode.NodeList.Add(labelNode);
                                                            }
                                                        }
                                                    }
                                                }
                                                catch (Exception ex) { string exMessage = string.Format("{0} exception caught", ex); Log.WriteErrorLog(" " + exMessage + " in VC.FDFT2.009"); continue; }
                                            }
                                        }
                                        else
                                        {
                                            // Only the first message decides whether the file is
                                            // read further and whether its node keeps GFlag. A
                                            // later message without labels is passed over and
                                            // reading goes on.
                                            if (iMessageCount == 0) // If file doesn't have gmail labels then break. (In some cases files have gmail labels in second message)
                                            {
                                                // GFlag is cleared only here. A file whose first
                                                // message had labels keeps GFlag 1 even if later
                                                // messages lack them.
                                                fileNode.GFlag = 0;
                                                break;
                                            }
                                        }
                                        // The tree is redrawn after each message, so label entries
                                        // appear while the file is still being read.
                                        this.BeginInvokeOnMainThread(() =>
                                        {
                                            RefreshTab2();
                                        });
                                        // iMessageCount counts the messages already examined; the
                                        // first-message test above depends on it being 0 only for
                                        // the first.
                                        iMessageCount++;
                                        try
                                        {
                                            // If the next read throws, the handler logs it and
                                            // reads once more. A second throw reaches the
                                            // message-level handler, which stops reading this
                                            // file.
                                            message = reader.ReadNextMessage();
                                        }
                                        catch (Exception ex) { string exMessage = string.Format("{0} exception caught", ex); Log.WriteErrorLog(" " + exMessage + " in VC.FDFT2.010"); message = reader.ReadNextMessage(); continue; }
                                    }
                                    catch (Exception ex) { string exMessage = string.Format("{0} exception caught", ex); Log.WriteErrorLog(" " + exMessage + " in VC.FDFT2.011"); break; }
                                }
                            }
                            catch (Exception ex) { string exMessage = string.Format("{0} exception caught", ex); Log.WriteErrorLog(" " + exMessage + " in VC.FDFT2.012"); continue; }
                        }

                        // Folder inputs end here and skip the single-file handling below.
                        continue; 
                    }

                    // From here on the input is a single file. Unlike files found in a folder, it
                    // has no try of its own: a failure opening or first reading it, outside the
                    // message handlers, ends the whole scan with 1.
                    Tab2StatusUpdateStr = path;
                    this.BeginInvokeOnMainThread(() =>
                    {
                        Tab2ScanInProgressStatusUpdate();
                    });
                    FileInfo fi2 = new FileInfo(path);
                    // This is the same filter used for folder files: the name must contain "mbox"
                    // in any case, and the file must not be empty.
                    if (fi2.Name.LastIndexOf("mbox", StringComparison.CurrentCultureIgnoreCase) == -1)
                        continue;
                    if (fi2.Length <= 0)
                        continue;
                    
                    // truncatedPath2 is just the name of the file's own folder:
                    // "/data/Mail/Inbox.mbox" gives "Mail". A path with a single leading slash,
                    // such as "/Inbox.mbox", or with no slash gives an empty string.
                    int truncatedPathIndex = path.LastIndexOf("/", StringComparison.CurrentCulture);
                    string truncatedPath2 = "";
                    if (truncatedPathIndex != -1)
                    {
                        truncatedPath2 = path.Substring(0, truncatedPathIndex);        //Trim the actual file name
                        truncatedPathIndex = truncatedPath2.LastIndexOf("/", StringComparison.CurrentCulture);
                        if (truncatedPathIndex != -1)
                        {
                            truncatedPath2 = truncatedPath2.Substring(truncatedPathIndex+1);   // TrimMed file path to Root label
                        }
                    }

                    // Unlike folder files, this node is named by the full path and sits directly
                    // under nodeTree with ParentID 101.
                    Node selectedFileNode = new Node(path, path, truncatedPath2, parentID, parentID2, 2, 0, "", 1);
                    if (selectedFileNode == null)
                    {
                        var alert = new NSAlert()
                        {
                            AlertStyle = NSAlertStyle.Critical,
                            Icon = NSImage.ImageNamed(NSImageName.Caution),
                            MessageText = "Memory allocation error during files Tree creation."
                        };
                        alert.RunModal();
                        Log.WriteErrorLog(" Memory allocation error in VC.FDFT2.013");
                        return 1;
                    }
                    selectedFileNode.State = Node.Checked;
                    selectedFileNode.Parent = nodeTree;
                    nodeTree.NodeList.Add(selectedFileNode);
                    parentID++;
                    // As in the folder pass, the file is counted before its messages are read.
                    inputMboxFilesList.Add(path);
                    this.BeginInvokeOnMainThread(() =>
                    {
                        RefreshTab2();
                    });

                    // The duplicate set is reset per file here too, so labels repeat across files
                    // but not within one.
                    defaultFolderDuplicateCheck.Clear();
                    // Released when this input's pass ends, by finish, stop or exception.
                    using FileStream fs2 = new FileStream(path, FileMode.Open, FileAccess.Read);
                    MboxLoadOptions options2 = new MboxLoadOptions();
                    using MboxrdStorageReader reader2 = new MboxrdStorageReader(fs2, options2);
                    MailMessage message2 = reader2.ReadNextMessage();
                    int iMessageCount2 = 0;
                    // GCount becomes 1 once any message carries labels, and after reading it
                    // decides whether GFlag is cleared.
                    int GCount = 0;
                    while (message2 != null)
                    {
                        if (Tab2StopFlag == 1)
                            break;
                        try
                        {
                            bool GFlag = false;
                            HeaderCollection Headers = message2.Headers;
                            for (int i1 = 0; i1 < Headers.Count; i1++)
                            {
                                try
                                {
                                    if (Headers.GetKey(i1) == "X-Gmail-Labels")
                                    {
                                        GFlag = true;
                                        break;
                                    }
                                }
                                catch (Exception ex) { string exMessage = string.Format("{0} exception caught", ex); Log.WriteErrorLog(" " + exMessage + " in VC.FDFT2.006"); continue; }
                            }
                            if (GFlag == true)
                            {
                                GCount = 1;
                                string[] values = Headers.GetValues("X-Gmail-Labels");
                                for (int i2 = 0; i2 < values.Length; i2++)
                                {
                                    try
                                    {
                                        // The same header stripping, CheckEncodedFolder step and
                                        // comma split as in the folder pass follow.
                                        string defaultFolderList = values[i2];
                                        defaultFolderList = defaultFolderList.Replace("X-Gmail-Labels:", "");
                                        defaultFolderList = Regex.Replace(defaultFolderList, "(?<![^,])Important,", "");
                                        defaultFolderList = Regex.Replace(defaultFolderList, ",Unread(?![^,])", "");
                                        defaultFolderList = Regex.Replace(defaultFolderList, "(?<![^,])Archived,", "");
                                        defaultFolderList = defaultFolderList.Trim();
                                        CheckEncodedFolder(ref defaultFolderList);

                                        while (true)
                                        {                                             
                                            int firstIndex = defaultFolderList.IndexOf(',', 0);
                                            if (firstIndex == -1)
                                                break;
                                            string folderName = defaultFolderList.Substring(0, firstIndex);
                                            defaultFolderList = defaultFolderList.Remove(0, firstIndex + 1);
                                            if (!defaultFolderDuplicateCheck.Contains(folderName))
                                            {
                                                defaultFolderDuplicateCheck.Add(folderName);
                                                string fileName2 = "";

                                                int index2 = folderName.LastIndexOf("/");
                                                if (index2 != -1)
                                                {
                                                    fileName2 = folderName.Substring(index2 + 1);
                                                    string subDirTempPath2 = path + "/" + folderName;
                                                    createTreeForSubDir(path, subDirTempPath2, selectedFileNode, fileName2, new FileInfo(path).Name, truncatedPath2, 2);
                                                }
                                                else
                                                {
                                                    string subDirTempPath2 = path + "/" + folderName;
                                                    int retVal = createTreeForSubDir(path, subDirTempPath2, selectedFileNode, folderName, new FileInfo(path).Name, truncatedPath2, 1);
                                                    if (retVal == 2)
                                                    {
                                                        string GPath = path + "/" + folderName;
                                                        // Label nodes here record the file node's own ID as
                                                        // their ParentID, where the folder pass uses
                                                        // fileInfoParentID.
                                                        Node labelNode = new Node(folderName, path, truncatedPath2, parentID, selectedFileNode.ID, 3, 0, GPath, 1);
                                                        if (labelNode == null)
                                                        {
                                                            var alert = new NSAlert()
                                                            {
                                                                AlertStyle = NSAlertStyle.Critical,
                                                                Icon = NSImage.ImageNamed(NSImageName.Caution),
                                                                MessageText = "Memory allocation error during dir4 Tree creation."
                                                            };
                                                            alert.RunModal();
                                                            Log.WriteErrorLog(" Memory allocation error in VC.FDFT2.007");
                                                            return 1;
                                                        }

                                                        inputMboxFilesList.Add(path);
                                                        labelNode.State = Node.Checked;
                                                        labelNode.Parent = selectedFileNode;
                                                        selectedFileNode.NodeList.Add(labelNode);
                                                    }
                                                }
                                            }
                                        }
                                        // The final label after the last comma is handled as in
                                        // the folder pass, with the file node as its parent.
                                        if (!defaultFolderDuplicateCheck.Contains(defaultFolderList))
                                        {
                                            defaultFolderDuplicateCheck.Add(defaultFolderList);
                                            string fileName3 = "";

                                            int index3 = defaultFolderList.LastIndexOf("/");
                                            if (index3 != -1)
                                            {
                                                fileName3 = defaultFolderList.Substring(index3 + 1);
                                                string subDirTempPath3 = path + "/" + defaultFolderList;
                                                createTreeForSubDir(path, subDirTempPath3, selectedFileNode, fileName3, new FileInfo(path).Name, truncatedPath2, 2);
                                            }
                                            else
                                            {
                                                string subDirTempPath3 = path + "/" + defaultFolderList;
                                                int retVal = createTreeForSubDir(path, subDirTempPath3, selectedFileNode, defaultFolderList, new FileInfo(path).Name, truncatedPath2, 1);
                                                if (retVal == 2)
                                                {
                                                    string GPath = path + "/" + defaultFolderList;
                                                    Node labelNode = new Node(defaultFolderList, path, truncatedPath2, parentID, selectedFileNode.ID, 3, 0, GPath, 1);
                                                    if (selectedFileNode == null)
                                                    {
                                                        var alert = new NSAlert()
                                                        {
                                                            AlertStyle = NSAlertStyle.Critical,
                                                            Icon = NSImage.ImageNamed(NSImageName.Caution),
                                                            MessageText = "Memory allocation error during dir4 Tree creation."
                                                        };
                                                        alert.RunModal();
                                                        Log.WriteErrorLog(" Memory allocation error in VC.FDFT2.008");
                                                        return 1;
                                                    }

                                                    inputMboxFilesList.Add(path);
                                                    labelNode.State = Node.Checked;
                                                    labelNode.Parent = selectedFileNode;
                                                    selectedFileNode.NodeList.Add(labelNode);
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ex) { string exMessage = string.Format("{0} exception caught", ex); Log.WriteErrorLog(" " + exMessage + " in VC.FDFT2.009"); continue; }
                                }
                            }
                            else
                            {
                                // When the first message has no labels, reading stops and GCount
                                // stays 0, so GFlag is cleared below. Unlabelled messages after a
                                // labelled one are passed over.
                                if (iMessageCount2 == 0) // If file doesn't have gmail labels then break. (In some cases files have gmail labels in second message)
                                    break;
                            }
                            this.BeginInvokeOnMainThread(() =>
                            {
                                RefreshTab2();
                            });
                            iMessageCount2++;
                            try
                            {
                                message2 = reader2.ReadNextMessage();
                            }
                            catch (Exception ex) { string exMessage = string.Format("{0} exception caught", ex); Log.WriteErrorLog(" " + exMessage + " in VC.FDFT2.010"); message2 = reader2.ReadNextMessage(); continue; }
                        }
                        catch (Exception ex) { string exMessage = string.Format("{0} exception caught", ex); Log.WriteErrorLog(" " + exMessage + " in VC.FDFT2.011"); break; }
                    }

                    // GFlag is cleared only when no message carried labels.
                    if (GCount == 0)
                    {
                        // A file whose messages carried no labels, or that had no messages at all,
                        // ends with GFlag 0.
                        selectedFileNode.GFlag = 0;
                    }
                   
                    continue;
                }

                // Result 2 means no file was accepted: every input was filtered out, or a stop
                // came before any file was added. A stopped scan that did add files still returns
                // 0.
                if (inputMboxFilesList.Count == 0)
                    return 2;
                return 0;
            }
            catch (Exception ex) { string exMessage = string.Format("{0} exception caught", ex); Log.WriteErrorLog(" " + exMessage + " in VC.FDFT2.020"); return 1; }
        }
    }
}
