/*
 * Runs a duplicate-removal export meant to run off the main thread, since every UI update it makes
 * is posted with BeginInvokeOnMainThread. Each input mbox is either copied to a new mbox with the
 * messages CheckDuplication flags left out, or, for label files when bDefaultFolder is set, split
 * into one folder per Gmail label holding a .msg file per message. Per-file results go into three
 * parallel lists (total, handled count, status) indexed by iFileCount, which also indexes the
 * input root and label-flag lists. StopFlag is polled between files and between messages so a run
 * can end early. A helper rebuilds the IMAP client from credentials, and another shows a modal
 * alert for a failed folder creation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Text.RegularExpressions;

using Aspose.Email.Storage.Mbox;
using Aspose.Email;
using Aspose.Email.Mapi;

using Foundation;
using AppKit;

using Aspose.Email.Clients.Imap;
using Aspose.Email.Clients;

namespace MacMBoxExport
{
    public partial class ViewController : NSViewController
    {
        /// <summary>
        /// Runs the whole duplicate-removal pass over inputListFin and then queues the completion
        /// UI. Errors are caught at many levels and logged with a distinct tag, so one bad file or
        /// message is logged and passed over rather than ending the run; only an exception that
        /// escapes the per-file loop ends it early. The method reads shared fields set elsewhere
        /// (input lists, flags, destination path) and writes counters and status lists while UI
        /// refreshes are queued to the main thread.
        /// </summary>
        public void ThreadRunFunc()
        {
            #region MAC
            // The start banner is logged in its own try, so a logging failure is recorded but does
            // not stop the run.
            try
            {
                Log.WriteLog("\n\n");
                Log.WriteLog("----------------------------------------------");
                Log.WriteLog("Start Date & Time : " + System.DateTime.Now.ToString());
                Log.WriteLog("----------------------------------------------");
                Log.WriteLog("\n");
            }
            catch (Exception ex)
            {
                string exStr = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + exStr + " in VC.Thread01");
            }
            #endregion MAC

            try 
            {
                Log.WriteLog("Saving Type : MBOX Duplicate Remover");
                Log.WriteLog("\n");

                // ThreadInitialization runs before any per-file state is touched; if it throws,
                // control goes straight to the outermost catch, which still queues the completion
                // UI.
                ThreadInitialization();

                // The writer, its stream and the label destination path are declared outside the
                // file loop, so they keep their last values from one file to the next; each file
                // that reaches the output step assigns them afresh.
                MboxrdStorageWriter finalMboxWriter = null;
                FileStream finalMailStream = null;
                string strDestFilePathFinal = "";

                try
                {
                    DateTime dtNow = DateTime.Now;
                    // GetDateTimeFormats returns the current culture's list of formatted forms of
                    // the time, so the entry taken at this index depends on that culture.
                    string strDate = dtNow.GetDateTimeFormats()[15];
                    strDate = Constants.PRODUCTROOTDIR + "_" + strDate;

                    // IMAPDestPath gets the product root name joined to that stamp; nothing else
                    // in this method reads it.
                    IMAPDestPath = strDate;

                    // Each input path is handled in order. iFileCount is the index shared by
                    // inputListFinRoot, inputListFinGFlag and the three result lists, and the skip
                    // paths below add one entry to each result list and advance iFileCount so the
                    // lists stay aligned.
                    foreach (string strInput in inputListFin)
                    {
                        // With bFolder false, hashList starts empty for each input file; with
                        // bFolder true its contents carry over from one file to the next.
                        if (!bFolder)
                        {
                            hashList.Clear();
                        }

                        // StopFlag is checked before each file; breaking here still runs the
                        // destination log line and the completion UI queued after the loop.
                        if (StopFlag)
                        {
                            break;
                        }

                        #region MAC
                        string strParentFolder = "";

                        FileInfo fileInfo;

                        string folderName = "";

                        // IntermediateProgress is zeroed so the per-file progress restarts for
                        // each input.
                        IntermediateProgress = 0;

                        string mboxFolderName = string.Empty;

                        // Reading Length throws for a path that does not exist; that case is
                        // logged and recorded as Skipped the same way as an empty file.
                        try
                        {
                            fileInfo = new FileInfo(strInput);
                            // Strips the extension from the file name: for Inbox.mbox, Name is 10
                            // characters and Extension is 5, so Remove(5, 5) leaves Inbox. A name
                            // with no extension has an empty Extension and comes back whole.
                            mboxFolderName = fileInfo.Name.Remove(fileInfo.Name.Length - fileInfo.Extension.Length, fileInfo.Extension.Length);
                            // A zero-length input gets placeholder entries (0 mails, 0 handled,
                            // Skipped) inserted at iFileCount in each result list, then both
                            // counters advance and the file is passed over without creating any
                            // output.
                            if (fileInfo.Length <= 0)
                            {
                                TotMailCountList.Insert(iFileCount, 0);
                                TotExportedCountList.Insert(iFileCount, 0);
                                ExportedStatusList.Insert(iFileCount, "Skipped");
                                iFileCount++;
                                iFileCountForDisplay++;
                                continue;
                            }
                        }
                        catch (Exception ex)
                        {
                            string exStr = string.Format("{0} exception caught", ex);
                            Log.WriteErrorLog(" " + exStr + " in VC.Th042");
                            // Like an empty file, so the lists stay in step with iFileCount.
                            TotMailCountList.Insert(iFileCount, 0);
                            TotExportedCountList.Insert(iFileCount, 0);
                            ExportedStatusList.Insert(iFileCount, "Skipped");
                            iFileCount++;
                            iFileCountForDisplay++;
                            continue;
                        }

                        folderName = "";
                        try
                        {
                            // inputListFinRoot supplies, at the same index, a folder name that is
                            // placed between strDestFilePath and the output; an empty name puts
                            // the output directly under strDestFilePath.
                            folderName = inputListFinRoot[iFileCount];
                        }
                        catch (Exception ex)
                        {
                            string exStr = string.Format("{0} exception caught", ex);
                            Log.WriteErrorLog(" " + exStr + " in VC.Th043");
                            continue;
                        }

                        strParentFolder = strDestFilePath;
                        // A file that takes the Gmail label branch below writes only .msg files.
                        bool bLabelFile = inputListFinGFlag[iFileCount] == 1 && bDefaultFolder;

                        try
                        {
                            // Worked example: strDestFilePath /out, folderName Mail and Inbox.mbox
                            // give /out/Mail/Inbox. An empty folderName leaves strParentFolder as
                            // /out, so the stem subfolder is not added in that case either.
                            if (folderName.Length > 0)
                            {
                                strParentFolder = strParentFolder + "/" + folderName + "/" + mboxFolderName;
                            }

                            // strIMAPCurPath is set to this folder for every file, including label
                            // files that do not create it here.
                            strIMAPCurPath = strParentFolder;

                            // Label files skip this directory because their branch creates its own
                            // folder named after the full input file name.
                            if (!bLabelFile)
                                Directory.CreateDirectory(strParentFolder);
                        }
                        catch (System.Exception ex)
                        {
                            string exStr = string.Format("{0} exception caught", ex);
                            Log.WriteErrorLog(" " + exStr + " in VC.Th044");
                            continue;
                        }

                        string strOutPutPath = string.Empty;
                        
                        try
                        {
                            int pos = -1;
                            
                            pos = strInput.LastIndexOf("/");
                            if (pos != -1)
                            {
                                // Both outcomes build the same path, parent folder plus the stem
                                // plus .mbox, e.g. /out/Mail/Inbox/Inbox.mbox, so the slash
                                // position does not change the result.
                                strOutPutPath = strParentFolder + "/" + mboxFolderName + ".mbox";
                            }
                            else
                            {
                                strOutPutPath = strParentFolder + "/" + mboxFolderName + ".mbox";
                            }
                            
                            try
                            {
                                // FileMode.Create overwrites an existing output file. The writer
                                // and stream are created for every file that does not take the
                                // label branch, and are disposed after each file.
                                finalMailStream = bLabelFile ? null : new FileStream(strOutPutPath, FileMode.Create, FileAccess.Write);
                                // MboxSaveOptions is created with its defaults for every file,
                                // even when a label file gets no writer.
                                MboxSaveOptions saveOptions = new MboxSaveOptions();
                                
                                finalMboxWriter = bLabelFile ? null : new MboxrdStorageWriter(finalMailStream, saveOptions);
                            }
                            catch (Exception ex)
                            {
                                string exStr = string.Format("{0} exception caught", ex);
                                Log.WriteErrorLog(" " + exStr + " in VC.Thread11");
                                if (finalMboxWriter != null)
                                {
                                    finalMboxWriter.Dispose();
                                }

                                continue;
                            }
                        }
                        catch (Exception ex)
                        {
                            string exStrParent = string.Format("{0} exception caught", ex);
                            Log.WriteErrorLog(" " + exStrParent + " in VC.Thread09");
                            strOutPutPath = strDestFilePath + "/TalsaTix.mbox";
                        }
                        
                        bool bCheckFolder = false;
                        // A label-flagged file normally takes the Gmail label branch below. When
                        // bDefaultFolder is false, the flag is dropped to 0 here so the file takes
                        // the plain duplicate-removal branch. The flag is then set back to 1
                        // inside that branch, so inputListFinGFlag keeps its value.
                        if (inputListFinGFlag[iFileCount] == 1 && !bDefaultFolder)
                        {
                            inputListFinGFlag[iFileCount] = 0;
                            bCheckFolder = true;
                        }

                        // Flag 0 here covers plain files and label files when bDefaultFolder is
                        // false; these are copied into the new mbox minus duplicates. The else
                        // branch handles label files with bDefaultFolder set and writes one .msg
                        // per matching label.
                        if (inputListFinGFlag[iFileCount] == 0)
                        {
                            if (bCheckFolder)
                            {
                                inputListFinGFlag[iFileCount] = 1;
                            }

                            IntermediateProgress = 0;

                            try
                            {
                                // The input length is read again from a fresh FileInfo; a zero
                                // length records the same Skipped placeholders as the earlier
                                // check.
                                FileInfo inputFileInfo = new FileInfo(strInput);
                                if (inputFileInfo.Length <= 0)
                                {
                                    TotMailCountList.Insert(iFileCount, 0);
                                    TotExportedCountList.Insert(iFileCount, 0);
                                    ExportedStatusList.Insert(iFileCount, "Skipped");
                                    iFileCount++;
                                    iFileCountForDisplay++;
                                    continue;
                                }
                            }
                            catch (System.Exception ex)
                            {
                                string exStr = string.Format("{0} exception caught", ex);
                                Log.WriteErrorLog(" " + exStr + " in VC.Th042");
                                continue;
                            }

                            MboxrdStorageReader mboxReader = null;
                            FileStream mailStream = null;
                            MailMessage nextMessage = null;

                            try
                            {
                                // The input is opened read-only and wrapped in an mboxrd reader;
                                // both per-file counters are zeroed only after the open succeeds,
                                // so the log for this file reflects only its own messages.
                                mailStream = new FileStream(strInput, FileMode.Open, FileAccess.Read);
                                MboxLoadOptions loadOptions = new MboxLoadOptions();
                                mboxReader = new MboxrdStorageReader(mailStream, loadOptions);

                                iExportedMailCount = 0;
                                iTotalMailCount = 0;
                            }
                            catch (Exception ex)
                            {
                                string exStr = string.Format("{0} exception caught", ex);
                                Log.WriteErrorLog(" " + exStr + " in VC.Th046");
                                // The continue below bypasses the end-of-file disposal, so the
                                // output writer and stream opened for this file are disposed here
                                // before the Skipped entries are added.
                                finalMboxWriter.Dispose();
                                finalMailStream.Dispose();
                                TotMailCountList.Insert(iFileCount, 0);
                                TotExportedCountList.Insert(iFileCount, 0);
                                ExportedStatusList.Insert(iFileCount, "Skipped");
                                iFileCount++;
                                iFileCountForDisplay++;
                                continue;
                            }

                            try
                            {
                                // The entry is inserted with iTotalMailCount, which is 0 at this
                                // point since it was just reset, and the status starts as
                                // InProgress until the end of the file sets Complete or Aborted.
                                TotMailCountList.Insert(iFileCount, iTotalMailCount);
                                ExportedStatusList.Insert(iFileCount, "InProgress");
                                TotExportedCountList.Insert(iFileCount, 0);
                                // The count goes into this file's entry, so it runs once the entry exists.
                                GetTotalMailsCount();
                                // iFileCountForDisplay advances as soon as the file starts,
                                // whereas iFileCount only advances after the file is done.
                                iFileCountForDisplay++;

                                // The per-message progress step is ProgressValue split over the
                                // message count: with ProgressValue 100 and 40 messages the step
                                // is 100/40, which is 2 if both are integers and 2.5 if not. A
                                // count of 0 or less sets the step to 0 instead of dividing.
                                if (iTotalMailCount <= 0)
                                {
                                    IntermediateProgressValue = 0;
                                }
                                else
                                {
                                    IntermediateProgressValue = ProgressValue / iTotalMailCount;
                                }
                            }
                            catch (Exception ex)
                            {
                                string exStr = string.Format("{0} exception caught", ex);
                                Log.WriteErrorLog(" " + exStr + " in VC.Th047");
                                continue;
                            }
                            
                            // Reads the first message with retries. On a read error, if a non-zero
                            // total is known and iExportedMailCount has already reached it, the
                            // file is treated as finished; otherwise the read is retried while m
                            // is at most 10. Since m is checked before it is incremented, up to 12
                            // reads are tried, and if all fail nextMessage stays null so the
                            // message loop below does not run.
                            bool bHasNext = true;
                            int m = 0;
                            while (bHasNext)
                            {
                                try
                                {
                                    nextMessage = mboxReader.ReadNextMessage();
                                    bHasNext = false;
                                }
                                catch (Exception ex)
                                {
                                    string exStr = string.Format("{0} exception caught", ex);
                                    Log.WriteErrorLog(" " + exStr + " in VC.Th048");
                                    if (iTotalMailCount != 0 && iTotalMailCount - iExportedMailCount <= 0)
                                    {
                                        nextMessage = null;

                                        bHasNext = false;
                                        break;
                                    }
                                    else if (m <= 10)
                                    {
                                        bHasNext = true;
                                    }
                                    else
                                    {
                                        bHasNext = false;
                                        break;
                                    }
                                }
                                m++;
                            }

                            // k counts the messages that reach the limit check in this file,
                            // duplicates included; it drives the 25-message cap.
                            int k = 0;

                            // A single temp file is reused for every message, which is why each
                            // save below deletes any existing copy first.
                            string strTempMsgPath = Path.GetTempPath() + "/mac.msg";

                            bool bMsgLinkedAlternateView = false;
                            // Each pass handles one message and reads the next one at its end; the
                            // loop ends when nextMessage is null, whether from the reader or from
                            // the retry rule below.
                            while (nextMessage != null)
                            {
                                // The flag is cleared per message so that a temp copy made for an
                                // earlier message is not picked up for this one.
                                bMsgLinkedAlternateView = false;
                                #region LinkedAlternateView
                                // Any failure in this check is swallowed; the flag is set only
                                // after a save succeeds, so a failed save leaves the message to be
                                // written as it was read.
                                try
                                {
                                    // A message with linked resources, either on itself or on any
                                    // of its alternate views, is saved to the temp file in MSG
                                    // format; the write step below then loads that file and writes
                                    // the reloaded message instead of the one read from the mbox.
                                    if (nextMessage.LinkedResources != null && nextMessage.LinkedResources.Count > 0)
                                    {
                                        if (File.Exists(strTempMsgPath))
                                        {
                                            File.Delete(strTempMsgPath);
                                        }
                                        nextMessage.Save(strTempMsgPath, SaveOptions.DefaultMsg);
                                        bMsgLinkedAlternateView = true;
                                    }

                                    if (!bMsgLinkedAlternateView)
                                    {
                                        // The alternate views are checked only when the message
                                        // itself has no linked resources; the first view that has
                                        // any stops the search, since one saved copy covers the
                                        // whole message.
                                        if (nextMessage.AlternateViews.Count > 0)
                                        {
                                            foreach(AlternateView alternateView in nextMessage.AlternateViews)
                                            {
                                                if(alternateView.LinkedResources.Count > 0)
                                                {
                                                    if (File.Exists(strTempMsgPath))
                                                    {
                                                        File.Delete(strTempMsgPath);
                                                    }
                                                    nextMessage.Save(strTempMsgPath, SaveOptions.DefaultMsg);
                                                    bMsgLinkedAlternateView = true;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                                catch 
                                {

                                }
                                #endregion LinkedAlternateView

                                #region BYDATE
                                // When bDateFlag is set, CheckMessageSave decides from the message
                                // date whether it is kept; messages it rejects are passed over by
                                // reading on until one is accepted. Without the flag every message
                                // passes. An error here is logged and the pass goes on with
                                // whatever nextMessage then holds.
                                try
                                {
                                    bool bDateCheck = true;
                                    if (bDateFlag)
                                    {
                                        bDateCheck = CheckMessageSave(nextMessage.Date);
                                    }
                                    while (!bDateCheck)
                                    {
                                        nextMessage = mboxReader.ReadNextMessage();
                                        bDateCheck = true;
                                        if (bDateFlag)
                                        {
                                            bDateCheck = CheckMessageSave(nextMessage.Date);
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    string exStr = string.Format("{0} exception caught", ex);
                                    Log.WriteErrorLog(" " + exStr + " in VC.Th048001");
                                }
                                #endregion
                                
                                try
                                {
                                    // With strProductType "1" at most 25 messages per file are
                                    // handled: k runs 0 to 24 for the first 25, and the 26th sees
                                    // k equal to 25 and ends the file's loop.
                                    if (strProductType == "1" && k >= 25)
                                    {
                                        break;
                                    }

                                    // StopFlag is checked before any work on the message, after a
                                    // duplicate is counted and after a write, so a stop takes
                                    // effect at the next of these points.
                                    if (StopFlag)
                                    {
                                        break;
                                    }

                                    k++;

                                    // The message is converted to its MAPI form in Unicode format,
                                    // and CheckDuplication gets both forms; a true result means
                                    // the message is not written to the output.
                                    MapiMessage msg = MapiMessage.FromMailMessage(nextMessage, MapiConversionOptions.UnicodeFormat);

                                    if (CheckDuplication(msg, nextMessage))
                                    {
                                        // In this branch iExportedMailCount counts duplicates
                                        // found, and its current value is stored in this file's
                                        // entry of TotExportedCountList. The next message is read
                                        // right here and the rest of the pass, including the retry
                                        // loop and progress updates, is bypassed; a read failure
                                        // here falls to the outer catch, after which the retry
                                        // loop reads on.
                                        iExportedMailCount++;
                                        TotExportedCountList[iFileCount] = iExportedMailCount;

                                        if (StopFlag)
                                        {
                                            break;
                                        }
                                        nextMessage = mboxReader.ReadNextMessage();
                                        continue;
                                    }

                                    #region WriteMessage
                                    try
                                    {
                                        // If reloading the temp copy fails, the error is logged and
                                        // the message is written as it was read. bMsgLinkedAlternateView
                                        // is reset only on success, but it is cleared again at the
                                        // top of the next pass.
                                        if (bMsgLinkedAlternateView)
                                        {
                                            #region LinkResourceFailCatch
                                            try
                                            {
                                                // Loads the temp MSG copy back as a MailMessage,
                                                // writes it to the output mbox and then removes the
                                                // temp file.
                                                MailMessage message = MailMessage.Load(strTempMsgPath);

                                                finalMboxWriter.WriteMessage(message);

                                                File.Delete(strTempMsgPath);
                                                bMsgLinkedAlternateView = false;
                                            }
                                            catch (Exception ex)
                                            {
                                                string exStr = string.Format("{0} exception caught", ex);
                                                Log.WriteErrorLog(" " + exStr + " in VC.Th050");
                                                finalMboxWriter.WriteMessage(nextMessage);
                                            }
                                            #endregion LinkResourceFailCatch
                                        }
                                        else
                                        {
                                            finalMboxWriter.WriteMessage(nextMessage);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // If even the plain write fails, the message is left out
                                        // of the output, the next one is read and the rest of the
                                        // pass is bypassed.
                                        string exStr = string.Format("{0} exception caught", ex);
                                        Log.WriteErrorLog(" " + exStr + " in VC.Th051");
                                        nextMessage = mboxReader.ReadNextMessage();
                                        continue;
                                    }
                                    #endregion WriteMessage

                                    if (StopFlag)
                                    {
                                        break;
                                    }

                                }
                                catch (Exception ex)
                                {
                                    string exStr = string.Format("{0} exception caught", ex);
                                    Log.WriteErrorLog(" " + exStr + " in VC.Th052");
                                }

                                // Reads the next message with the same retry rule as the first
                                // read. Here iExportedMailCount holds the number of duplicates, so
                                // a read error ends the file early only once that number has
                                // reached a non-zero total; otherwise up to 11 further attempts
                                // follow the first failed one.
                                bool bErrorHasNext = true;
                                int n = 0;
                                while (bErrorHasNext)
                                {
                                    try
                                    {
                                        nextMessage = mboxReader.ReadNextMessage();
                                        bErrorHasNext = false;
                                    }
                                    catch (Exception ex)
                                    {
                                        string exStr = string.Format("{0} exception caught", ex);
                                        Log.WriteErrorLog(" " + exStr + " in VC.Th053");
                                        if (iTotalMailCount != 0 && iTotalMailCount - iExportedMailCount <= 0)
                                        {
                                            nextMessage = null;

                                            bErrorHasNext = false;
                                            break;
                                        }
                                        else if (n <= 10)
                                        {
                                            bErrorHasNext = true;
                                        }
                                        else
                                        {
                                            bErrorHasNext = false;
                                            break;
                                        }
                                    }
                                    n++;
                                }

                                // The progress step per message is only recomputed when the
                                // count has found a non-zero total.
                                if (iTotalMailCount != 0)
                                {
                                    IntermediateProgressValue = ProgressValue / iTotalMailCount;
                                }

                                // UI work is queued on the main thread, as AppKit requires; the
                                // three calls are posted separately and this thread does not wait
                                // for them, so more messages may be handled before they run.
                                BeginInvokeOnMainThread(() =>
                                {
                                    HideFirstProgressBar();
                                });
                                
                                BeginInvokeOnMainThread(() =>
                                {
                                    UpdateIntermediateProgressBar();
                                });
                                
                                BeginInvokeOnMainThread(() =>
                                {
                                    UpdateExportStatus();
                                });

                            }

                            // The reader is disposed and the input stream closed before the output
                            // writer is released at the end of the file.
                            mboxReader.Dispose();
                            mailStream.Close();
                        }
                        else
                        {
                            // Label branch: each message is saved as a .msg file into one folder
                            // per Gmail label that inputListFullDirPath also contains; no mbox is
                            // written for these files.
                            IntermediateProgress = 0;

                            FileInfo inputFileInfo;
                            string inputFileName = "";
                            // fileFullPath starts as a single space and is replaced by the input
                            // file name once the size check passes; it names the folder used by
                            // the fallback .msg paths below.
                            string fileFullPath = " ";

                            // Same size check as in the other branch; a zero length records
                            // Skipped placeholders and moves on.
                            try
                            {
                                inputFileInfo = new FileInfo(strInput);
                                inputFileName = inputFileInfo.Name;
                                if (inputFileInfo.Length <= 0)
                                {
                                    TotMailCountList.Insert(iFileCount, 0);
                                    TotExportedCountList.Insert(iFileCount, 0);
                                    ExportedStatusList.Insert(iFileCount, "Skipped");
                                    iFileCount++;
                                    iFileCountForDisplay++;
                                    continue;
                                }
                                fileFullPath = inputFileName;
                            }
                            catch (System.Exception ex)
                            {
                                string exStr = string.Format("{0} exception caught", ex);
                                Log.WriteErrorLog(" " + exStr + " in VC.Th054");
                                continue;
                            }

                            folderName = "";
                            try
                            {
                                // The folder name is read again from inputListFinRoot at the same
                                // index as before.
                                folderName = inputListFinRoot[iFileCount];
                            }
                            catch (Exception ex)
                            {
                                string exStr = string.Format("{0} exception caught", ex);
                                Log.WriteErrorLog(" " + exStr + " in VC.Th055");
                                continue;
                            }

                            strDestFilePathFinal = strDestFilePath;

                            try
                            {
                                if (folderName.Length > 0)
                                {
                                    // Unlike the mbox branch, the folder here takes the full file
                                    // name with its extension and no second level: strDestFilePath
                                    // /out, folderName Mail and All.mbox give /out/Mail/All.mbox
                                    // as a directory. With an empty folderName the label folders
                                    // go straight under strDestFilePath.
                                    strDestFilePathFinal = strDestFilePathFinal + "/" + folderName + "/" + inputFileInfo.Name;
                                }

                                strIMAPCurPath = strDestFilePathFinal;

                                // CreateDirectory also creates missing parents and does nothing if
                                // the folder exists; a failure is logged and the loop moves to the
                                // next input.
                                Directory.CreateDirectory(strDestFilePathFinal);
                            }
                            catch (System.Exception ex)
                            {
                                string exStr = string.Format("{0} exception caught", ex);
                                Log.WriteErrorLog(" " + exStr + " in VC.Th056");
                                continue;
                            }

                            MboxrdStorageReader mboxReader = null;
                            FileStream mailStream = null;
                            MailMessage nextMessage = null;

                            try
                            {
                                mailStream = new FileStream(strInput, FileMode.Open, FileAccess.Read);
                                MboxLoadOptions loadOptions = new MboxLoadOptions();
                                mboxReader = new MboxrdStorageReader(mailStream, loadOptions);

                                // Both counters are reset per file, as in the other branch.
                                iExportedMailCount = 0;
                                iTotalMailCount = 0;

                            }
                            catch (Exception ex)
                            {
                                string exStr = string.Format("{0} exception caught", ex);
                                Log.WriteErrorLog(" " + exStr + " in VC.Th058");
                                // No output writer exists in this branch, so a failed open only
                                // records Skipped placeholders and advances the counters.
                                TotMailCountList.Insert(iFileCount, 0);
                                TotExportedCountList.Insert(iFileCount, 0);
                                ExportedStatusList.Insert(iFileCount, "Skipped");
                                iFileCount++;
                                iFileCountForDisplay++;
                                continue;
                            }

                            try
                            {
                                // Same entry setup and progress step as in the other branch.
                                TotMailCountList.Insert(iFileCount, iTotalMailCount);
                                ExportedStatusList.Insert(iFileCount, "InProgress");
                                TotExportedCountList.Insert(iFileCount, 0);
                                // The count goes into this file's entry, so it runs once the entry exists.
                                GetTotalMailsCount();
                                iFileCountForDisplay++;

                                if (iTotalMailCount <= 0)
                                {
                                    IntermediateProgressValue = 0;
                                }
                                else
                                {
                                    IntermediateProgressValue = ProgressValue / iTotalMailCount;
                                }
                            }
                            catch (Exception ex)
                            {
                                string exStr = string.Format("{0} exception caught", ex);
                                Log.WriteErrorLog(" " + exStr + " in VC.Th059");
                                continue;
                            }

                            // First read with retries, using the same rule and limits as in the
                            // other branch.
                            bool bHasNext = true;
                            int m = 0;
                            while (bHasNext)
                            {
                                try
                                {
                                    nextMessage = mboxReader.ReadNextMessage();
                                    bHasNext = false;
                                }
                                catch (Exception ex)
                                {
                                    string exStr = string.Format("{0} exception caught", ex);
                                    Log.WriteErrorLog(" " + exStr + " in VC.Th060");
                                    if (iTotalMailCount != 0 && iTotalMailCount - iExportedMailCount <= 0)
                                    {
                                        nextMessage = null;

                                        bHasNext = false;
                                        break;
                                    }
                                    else if (m <= 10)
                                    {
                                        bHasNext = true;
                                    }
                                    else
                                    {
                                        bHasNext = false;
                                        break;
                                    }
                                }
                                m++;
                            }

                            #region XGmailIndex
                            // vGmailCount numbers the messages handled in this file, starting at 1
                            // after its increment; it drives the 25-message cap and is passed to
                            // GetSavingName. iCountForFileName is the numeric suffix used when a
                            // .msg name is already taken.
                            int vGmailCount = 0;
                            int iCountForFileName = 1;

                            List<string> gmailList = new List<string>();
                            string strGmailPath1 = System.Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                            strGmailPath1 = strGmailPath1 + "/" + Constants.PRODUCTROOTDIR + "/" + Constants.PRODUCTNAMEDIR;

                            // Each pass handles one message: date filter, cap and stop checks,
                            // label parsing, one .msg per matching label, then the next read and
                            // progress updates.
                            while (nextMessage != null)
                            {
                                #region BYDATE
                                try
                                {
                                    bool bDateCheck = true;
                                    if (bDateFlag)
                                    {
                                        bDateCheck = CheckMessageSave(nextMessage.Date);
                                    }
                                    while (!bDateCheck)
                                    {
                                        nextMessage = mboxReader.ReadNextMessage();
                                        bDateCheck = true;
                                        if (bDateFlag)
                                        {
                                            bDateCheck = CheckMessageSave(nextMessage.Date);
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    string exStr = string.Format("{0} exception caught", ex);
                                    Log.WriteErrorLog(" " + exStr + " in VC.Th060001");
                                }
                                #endregion
                                try
                                {
                                    // With strProductType "1" the file stops after 25 messages,
                                    // counted by vGmailCount before it is incremented.
                                    if (strProductType == "1" && vGmailCount >= 25)
                                    {
                                        break;
                                    }

                                    if (StopFlag)
                                    {
                                        break;
                                    }

                                    // gmailList is rebuilt for each message, so labels from an
                                    // earlier message never reach this one.
                                    gmailList.Clear();
                                    vGmailCount++;
                                    MapiMessage msg = null;

                                    string filePath;
                                    string fileNameCheck = "";
                                    #region Label
                                    bool bXGmailIndex = false;
                                    // _header is the message's header collection, read both for
                                    // the key lookup and for the label values.
                                    Aspose.Email.Mime.HeaderCollection _header = nextMessage.Headers;

                                    // Looks for a header key equal to X-Gmail-Labels with an
                                    // exact, case-sensitive comparison; a key that cannot be read
                                    // is passed over.
                                    for (int xCount = 0; xCount < _header.Count; xCount++)
                                    {
                                        try
                                        {
                                            string hKey = _header.GetKey(xCount);
                                            if (hKey == "X-Gmail-Labels")
                                            {
                                                bXGmailIndex = true;
                                                break;
                                            }
                                        }
                                        catch
                                        {

                                        }
                                    }

                                    try
                                    {
                                        if (bXGmailIndex)
                                        {
                                            // Every value of the header is parsed; a message can
                                            // carry several, and each adds its labels to
                                            // gmailList.
                                            string[] labelGroup = _header.GetValues("X-Gmail-Labels");
                                            for (int i = 0; i < labelGroup.Length; i++)
                                            {
                                                try
                                                {
                                                    string labelStr = labelGroup[i];

                                                    // Drops the system labels that the code names before
                                                    // the labels are split. The literal "Important," is
                                                    // removed, both ",Unread" and "Unread," forms are
                                                    // removed, and "Archived," is removed. A label such
                                                    // as "Important" with no trailing comma stays, and so
                                                    // does one that only ends in these words.
                                                    labelStr = labelStr.Replace("X-Gmail-Labels:", "");
                                                    labelStr = Regex.Replace(labelStr, "(?<![^,])Important,", "");
                                                    labelStr = Regex.Replace(labelStr, ",Unread(?![^,])", "");
                                                    labelStr = Regex.Replace(labelStr, "(?<![^,])Unread,", "");
                                                    labelStr = Regex.Replace(labelStr, "(?<![^,])Archived,", "");

                                                    // Trimmed after the removals, so spaces at the ends
                                                    // of the whole value do not become part of the first
                                                    // or last label.
                                                    labelStr = labelStr.Trim();

                                                    // CheckEncodedFolder takes the label text by ref, so
                                                    // it may replace labelStr before the split.
                                                    CheckEncodedFolder(ref labelStr);

                                                    // Splits on commas: each piece before a comma is
                                                    // added as strInput plus / plus the piece, and the
                                                    // remainder after the last comma is added the same
                                                    // way. With strInput /in/All.mbox and labelStr
                                                    // Inbox,Work the list gets /in/All.mbox/Inbox and
                                                    // /in/All.mbox/Work. Pieces are not trimmed, so a
                                                    // space after a comma stays in the label.
                                                    int pos = -1;
                                                    while (true)
                                                    {
                                                        pos = labelStr.IndexOf(',', 0);
                                                        if (pos == -1)
                                                        {
                                                            break;
                                                        }

                                                        string mailGroup = labelStr.Substring(0, pos);

                                                        labelStr = labelStr.Remove(0, pos + 1);
                                                        gmailList.Add(strInput + "/" + mailGroup);
                                                    }

                                                    gmailList.Add(strInput + "/" + labelStr);
                                                }
                                                catch
                                                {

                                                }
                                            }
                                        }
                                        else
                                        {
                                            // A message without the label header is given the
                                            // single entry All.
                                            bXGmailIndex = false;
                                            gmailList.Add("All");
                                        }
                                    }
                                    catch
                                    {
                                        // If reading the labels fails, any partial list is
                                        // discarded and the message falls back to All, as if it
                                        // had no label header.
                                        if (gmailList != null)
                                        {
                                            gmailList.Clear();
                                        }
                                        bXGmailIndex = false;
                                        gmailList.Add("All");
                                    }
                                    #endregion Label

                                    #region GmailIndex
                                    List<string> tempGmailList = new List<string>();

                                    // Only entries that inputListFullDirPath contains are kept,
                                    // and each is cut to the part after strInput and its slash:
                                    // /in/All.mbox/Work becomes Work. A message whose labels match
                                    // none gets no .msg file but is still counted below.
                                    for (int i = 0; i < gmailList.Count; i++)
                                    {
                                        string gIndex = gmailList[i];

                                        if (inputListFullDirPath.Contains(gIndex))
                                        {
                                            tempGmailList.Add(gIndex.Substring(strInput.Length + 1));     //Subfolder only
                                        }

                                    }

                                    int gCnt = 0;
                                    if (tempGmailList.Count > 0)
                                    {
                                        for (int i = 0; i < tempGmailList.Count; i++)
                                        {
                                            gCnt++;
                                            #region Label_Write
                                            // Each kept label gets its own folder under
                                            // strDestFilePathFinal, created on first use, e.g.
                                            // /out/Mail/All.mbox/Work.
                                            string strGmailPath = strDestFilePathFinal + "/" + tempGmailList[i];
                                            if (!Directory.Exists(strGmailPath))
                                            {
                                                Directory.CreateDirectory(strGmailPath);
                                            }

                                            try
                                            {
                                                // The MAPI form is built again for every label and
                                                // is used only to derive the file name;
                                                // GetSavingName also receives the message number
                                                // vGmailCount. A failure here skips this label only.
                                                msg = MapiMessage.FromMailMessage(nextMessage, MapiConversionOptions.UnicodeFormat);

                                                fileNameCheck = GetSavingName(msg, nextMessage, vGmailCount);

                                                filePath = strGmailPath + "/" + fileNameCheck + ".msg";

                                            }
                                            catch (Exception ex)
                                            {
                                                string exStr = string.Format("{0} exception caught", ex);
                                                Log.WriteErrorLog(" " + exStr + " in VC.Th061");
                                                Log.WriteErrorLog("Source File: " + strInput + "  Message Index: " + iExportedMailCount.ToString());
                                                continue;
                                            }
                                                
                                            // The suffix restarts at 1 for each label folder, so
                                            // clashes are resolved per folder: if Report.msg
                                            // exists the next names tried are Report_1.msg,
                                            // Report_2.msg and so on.
                                            iCountForFileName = 1;

                                            try
                                            {
                                                //File Exist - same name.
                                                while (System.IO.File.Exists(filePath))
                                                {
                                                    filePath = strGmailPath + "/" + fileNameCheck + "_" + iCountForFileName.ToString() + ".msg";
                                                    iCountForFileName = iCountForFileName + 1;
                                                }
                                                // Paths longer than 250 characters are cut to their
                                                // first 250, which can drop the original .msg and
                                                // part of the name, and .msg is added back, giving
                                                // 254 characters. Clashes on the cut name use
                                                // suffixes from _0 upward: cutPath_0.msg,
                                                // cutPath_1.msg.
                                                if (filePath.Length > 250)
                                                {
                                                    string cutPath = filePath.Remove(250, filePath.Length - 250);
                                                    filePath = cutPath + ".msg";
                                                    iCountForFileName = 0;
                                                    //if file exists
                                                    while (System.IO.File.Exists(filePath))
                                                    {
                                                        filePath = cutPath + "_" + iCountForFileName.ToString() + ".msg";
                                                        iCountForFileName = iCountForFileName + 1;
                                                    }
                                                }

                                                //Try to Create File
                                                System.IO.File.Create(filePath).Close();

                                                // The name is tested by creating an empty file and
                                                // deleting it again. If the file is not there
                                                // afterwards, or the test throws, the message goes
                                                // to a numbered name under strDestFilePath and the
                                                // input file name instead: with 7 messages already
                                                // counted it becomes 8.msg.
                                                if (System.IO.File.Exists(filePath))
                                                {
                                                    System.IO.File.Delete(filePath);
                                                }
                                                else
                                                {
                                                    int newIndexPath = iExportedMailCount;
                                                    newIndexPath++;
                                                    filePath = strDestFilePath + "/" + fileFullPath + "/" + newIndexPath.ToString() + ".msg";
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                string exStr = string.Format("{0} exception caught", ex);
                                                Log.WriteErrorLog(" " + exStr + " in VC.Th062");
                                                int newIndexPath = iExportedMailCount;
                                                newIndexPath++;
                                                filePath = strDestFilePath + "/" + fileFullPath + "/" + newIndexPath.ToString() + ".msg";
                                            }

                                            try
                                            {
                                                try
                                                {
                                                    // The MailMessage itself is saved in MSG format; the
                                                    // MAPI copy built above is not what gets written.
                                                    nextMessage.Save(filePath, SaveOptions.DefaultMsg);
                                                }
                                                catch (Exception ex)
                                                {
                                                    string exStr = string.Format("{0} exception caught", ex);
                                                    Log.WriteErrorLog(" " + exStr + " in VC.Th063");
                                                    // This continue acts on the label loop, so any labels
                                                    // still left in it are saved from the same message.
                                                    continue;
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                string exStr = string.Format("{0} exception caught", ex);
                                                Log.WriteErrorLog(" " + exStr + " in VC.Th064");
                                            }
                                        }
                                    }
                                    #endregion Label_Write
                                    #endregion GmailIndex

                                    // In this branch iExportedMailCount counts every message
                                    // handled, whether or not any label file was saved for it, and
                                    // the per-file entry is updated as it changes.
                                    iExportedMailCount++;
                                    TotExportedCountList[iFileCount] = iExportedMailCount;

                                    BeginInvokeOnMainThread(() =>
                                    {
                                        UpdateExportStatus();
                                    });

                                    if (StopFlag)
                                    {
                                        break;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    string exStr = string.Format("{0} exception caught", ex);
                                    Log.WriteErrorLog(" " + exStr + " in VC.Th065");
                                }

                                // Same retry rule as in the other branch, but since the count here
                                // includes every handled message, a read error ends the file once
                                // the handled count reaches a non-zero total.
                                bool bErrorHasNext = true;
                                int n = 0;
                                while (bErrorHasNext)
                                {
                                    try
                                    {
                                        nextMessage = mboxReader.ReadNextMessage();
                                        bErrorHasNext = false;
                                    }
                                    catch (Exception ex)
                                    {
                                        string exStr = string.Format("{0} exception caught", ex);
                                        Log.WriteErrorLog(" " + exStr + " in VC.Th066");
                                        if (iTotalMailCount != 0 && iTotalMailCount - iExportedMailCount <= 0)
                                        {
                                            nextMessage = null;

                                            bErrorHasNext = false;
                                            break;
                                        }
                                        else if (n <= 10)
                                        {
                                            bErrorHasNext = true;
                                        }
                                        else
                                        {
                                            bErrorHasNext = false;
                                            break;
                                        }
                                    }
                                    n++;
                                }

                                // The step is recomputed only for a non-zero total, as in the
                                // other branch.
                                if (iTotalMailCount != 0)
                                {
                                    IntermediateProgressValue = ProgressValue / iTotalMailCount;
                                }

                                BeginInvokeOnMainThread(() =>
                                {
                                    HideFirstProgressBar();
                                });

                                BeginInvokeOnMainThread(() =>
                                {
                                    UpdateIntermediateProgressBar();
                                });

                                BeginInvokeOnMainThread(() =>
                                {
                                    UpdateExportStatus();
                                });
                            }
                            #endregion XGmailIndex

                            // Reader and input stream are released; this branch opened no output
                            // writer.
                            mboxReader.Dispose();
                            mailStream.Close();

                        }

                        // Runs for both branches: the writer is disposed before the stream it
                        // writes into, and both are null for a label file, so nothing is disposed
                        // then.
                        if (finalMboxWriter != null)
                        {
                            finalMboxWriter.Dispose();
                        }
                        if (finalMailStream != null)
                        {
                            finalMailStream.Dispose();
                        }

                        // The status entry inserted when the file started is overwritten: Aborted
                        // if StopFlag is set by now, Complete otherwise.
                        if (StopFlag)
                        {
                            ExportedStatusList[iFileCount] = "Aborted";
                        }
                        else
                        {
                            ExportedStatusList[iFileCount] = "Complete";
                        }

                        // Status and overall progress refreshes are queued after the file's status
                        // is final.
                        BeginInvokeOnMainThread(() =>
                        {
                            UpdateExportStatus();
                        });

                        BeginInvokeOnMainThread(() =>
                        {
                            UpdateProgressBar();
                        });

                        // iFileCount advances here for a processed file, after its status has been
                        // written at the old index.
                        iFileCount++;

                        // Each input gets a path line and a count line in the log; the count is
                        // the duplicates found in the mbox branch and the handled messages in the
                        // label branch, because both use iExportedMailCount.
                        Log.WriteLog("Path : " + strInput);
                        // iTotalMailCount is 0 when the count failed or found no mail, so only the duplicate count
                        // is logged in that case.
                        if (iTotalMailCount == 0)
                        {
                            Log.WriteLog("Total Duplicate Messages Found : " + iExportedMailCount.ToString());
                        }
                        else
                        {
                            Log.WriteLog("Total Duplicate Messages Found : " + iExportedMailCount.ToString() + "/" + iTotalMailCount.ToString());
                        }
                        Log.WriteLog("\n");
                        #endregion
                    }

                    // After the loop, whether it ran to the end or broke on StopFlag, the
                    // destination is logged and the completion UI is queued in order: hide the
                    // first progress bar, final status, then OnExportComplete.
                    Log.WriteLog("Destination Path : " + strDestFilePath);
                    Log.WriteLog("\n");

                    BeginInvokeOnMainThread(() =>
                    {
                        HideFirstProgressBar();
                    });

                    BeginInvokeOnMainThread(() =>
                    {
                        UpdateExportStatusOnComplete();
                    });

                    BeginInvokeOnMainThread(() =>
                    {
                        OnExportComplete();
                    });
                }
                catch (Exception ex)
                {
                    // An exception that escapes the file loop is logged here, and the queued
                    // completion calls above are not reached on this path.
                    string exStr = string.Format("{0} exception caught", ex);
                    Log.WriteErrorLog(" " + exStr + " in VC.Th067");
                }

                // The closing message depends only on StopFlag: aborted when it is set, completed
                // otherwise.
                if (StopFlag)
                {
                    Log.WriteLog("Duplicate Removal Process aborted.");
                }
                else
                {
                    Log.WriteLog("Duplicate Removal Process completed successfully");
                }

                Log.WriteLog("----------------------------------------------");
            }
            catch (Exception ex)
            {
                // Failures before or around the file loop, such as in ThreadInitialization, land
                // here; the same completion calls are queued so the completion UI still runs, and
                // the error is logged afterwards.
                BeginInvokeOnMainThread(() =>
                {
                    HideFirstProgressBar();
                });

                BeginInvokeOnMainThread(() =>
                {
                    UpdateExportStatusOnComplete();
                });

                BeginInvokeOnMainThread(() =>
                {
                    OnExportComplete();
                });

                string exStr = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + exStr + " in VC.Th579");
            }
        }

        #region IMAP
        /// <summary>
        /// Builds a new ImapClient from the given credentials and stores it in imapClient. Returns
        /// 0 when the client was built and 1 when construction or setup failed; the two property
        /// reads afterwards only log their errors and do not affect the result.
        /// </summary>
        public int ReLoginImap(string IMAPEmail, string IMAPPass, string IMAPHost, string IMAPPort, string domain)
        {
            // A non-numeric port throws here, outside the try, and reaches the caller.
            int imapPort = int.Parse(IMAPPort);
            try
            {
                // The domain is appended only when the user name has no @, and it is appended
                // directly with nothing inserted, so it has to carry its own @ to form a full
                // address.
                if (domain.Length > 0 && IMAPEmail.LastIndexOf("@") == -1)
                {
                    IMAPEmail = IMAPEmail + domain;
                }

                imapClient = new ImapClient(IMAPHost, imapPort, IMAPEmail, IMAPPass);
                // Timeout and SecurityOptions are set right after construction, before the client
                // is used; Auto leaves the choice of secure connection mode to the client.
                imapClient.Timeout = 40000;

                imapClient.SecurityOptions = SecurityOptions.Auto;
            }
            catch (Exception ex)
            {
                string exStr = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + exStr + " in VC.RLI.01");
                return 1;
            }

            try
            {
                // AccessToken and CurrentConnection are each read and discarded in their own try,
                // so a failure in one is logged and does not stop the other or change the return
                // value.
                _ = imapClient.AccessToken;
            }
            catch (Exception ex)
            {
                string exStr = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + exStr + " in VC.RLI.02");
            }

            try
            {
                _ = imapClient.CurrentConnection;
            }
            catch (Exception ex)
            {
                string exStr = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + exStr + " in VC.RLI.03");
            }

            if (imapClient == null)
            {
                Log.WriteErrorLog("imapclient is null in VC.RLI.04");
                return 1;
            }

            return 0;
        }
        #endregion

        #region MAC
        /// <summary>
        /// Shows a blocking critical alert about a failed folder creation; RunModal returns only
        /// when the user dismisses it, and as an AppKit call it belongs on the main thread.
        /// </summary>
        public void CreateFolderFailedAlert()
        {
            NSAlert confirmAlert = new NSAlert()
            {
                AlertStyle = NSAlertStyle.Critical,
                InformativeText = "Create folder failed. Error code: ErrorFolderNotFound",
                MessageText = "Failed",
                Icon = NSImage.ImageNamed(NSImageName.Info)
            };
            confirmAlert.RunModal();
        }
        #endregion
    }
}
