/*
 * Handles the buttons and pop-ups of a tabbed wizard that collects mbox files and folders, lets
 * the user choose items and options, and then starts an export on its own thread. The first tab
 * fills two lists, inputList (paths, with folders tagged "_D") and Tab1DataSourceObj.Tab1TableList
 * (table rows). The add and remove handlers keep these two lists in step by index. NextButtonClick
 * moves one tab per click: first it starts Tab1NextThread on a BackgroundWorker, next it refills
 * inputListFin and its companion lists from nodeTree, and last it reads the destination, date and
 * duplicate settings and starts ThreadRunFunc. The stop buttons only set Tab2StopFlag or StopFlag
 * after the user confirms, and the date pop-ups drop or restore days 29 to 31 to suit the chosen
 * year and month.
 */
using System;
using System.IO;
using System.ComponentModel;

using AppKit;
using Foundation;
using System.Threading;

namespace MacMBoxExport
{
	public partial class ViewController : NSViewController
	{
		/// <summary>
		/// RunModal returns 1000 for the first added button ("Ok"), so only that choice sets
		/// Tab2StopFlag to 1. Cancel leaves the flag unchanged, and NextButtonClick resets it to 0
		/// when leaving the first tab.
		/// </summary>
		[Action("Tab2StopButtonClick:")]
		private void Tab2StopButtonClick (NSObject sender) {
			NSAlert alert = new NSAlert()
			{
				AlertStyle = NSAlertStyle.Informational,
				InformativeText = "Are you sure, you want to stop ?",
				Icon = NSImage.ImageNamed(NSImageName.Caution),
				MessageText = "Aborted"
			};
			alert.AddButton("Ok");
			alert.AddButton("Cancel");

			var result = alert.RunModal();

			if (result == 1000)
			{
				Tab2StopFlag = 1;
			}
		}
		[Action("SYearClick:")]
		private void SYearClick(NSObject sender)
		{

			int year = Int32.Parse(SYear.SelectedItem.Title);
			// A year is leap when it divides by 4 but not by 100, or when it divides by 400, so
			// 2024 and 2000 are leap and 1900 is not.
			if ((((year % 4) == 0) && ((year % 100) != 0)) || (year % 400) == 0)
			{
				if (SMonth.SelectedItem.Title == "Feb")
				{
					if (Int32.Parse(SDate.SelectedItem.Title) > 29)
					{
						// Index 28 is the 29th entry, so a selected "30" or "31" moves to it
						// before those items are removed below.
						try { SDate.SelectItem(28); } catch { }
    				}
					else
					{
						// Re-adding an existing "29" removes and appends it, so the selected
						// index is restored afterwards.
						nint iSelIdx = SDate.IndexOfSelectedItem;
						try { SDate.AddItem("29"); } catch { }
						SDate.SelectItem(iSelIdx);
    				}

					// Each removal has its own try, so one failing call does not skip the next.
					try { SDate.RemoveItem("30"); } catch { }
    				try { SDate.RemoveItem("31");} catch { }
    			}
				else
				{
					// Outside February the saved index is restored after the re-adds, as in the
					// "29" case above.
					nint iSelIdx = SDate.IndexOfSelectedItem;
					try { SDate.AddItem("30"); } catch { }
					try { SDate.AddItem("31"); } catch { }
					SDate.SelectItem(iSelIdx);
				}
			}
			else
			{
				if (SMonth.SelectedItem.Title == "Feb")
				{
					// In a common year February has 28 days, so a later selection moves to index
					// 27, the 28th entry. For example, picking 2023 while "30" is selected lands
					// on that entry.
					if (Int32.Parse(SDate.SelectedItem.Title) > 28)
					{
						SDate.SelectItem(27);
					}

					// All of 29, 30 and 31 are dropped for a common-year February, after the
					// selection has been moved off them.
					try { SDate.RemoveItem("29"); } catch { }
					try { SDate.RemoveItem("30"); } catch { }
					try { SDate.RemoveItem("31");} catch { }
				}
				else
				{
					nint iSelIdx = SDate.IndexOfSelectedItem;
					// Any month other than February gets all three late days back, keeping the
					// current selection.
					try { SDate.AddItem("29"); } catch { }
					try { SDate.AddItem("30"); } catch { }
					try { SDate.AddItem("31"); } catch { }
					SDate.SelectItem(iSelIdx);
				}
			}
		}



		/// <summary>
		/// Applies the same day-list rules as SYearClick when the month changes. The year is parsed
		/// only for February, where it decides between 29 and 28 days.
		/// </summary>
		[Action("SMonthClick:")]
		private void SMonthClick(NSObject sender)
		{
			if (SMonth.SelectedItem.Title == "Feb")
			{
				int year = Int32.Parse(SYear.SelectedItem.Title);
				if ((((year % 4) == 0) && ((year % 100) != 0)) || (year % 400) == 0)
				{
					if (Int32.Parse(SDate.SelectedItem.Title) > 29)
					{
						SDate.SelectItem(28);
					}

					try { SDate.RemoveItem("30"); } catch { }
					try { SDate.RemoveItem("31");} catch { }
				}
				else
				{
					if (Int32.Parse(SDate.SelectedItem.Title) > 28)
					{
						SDate.SelectItem(27);
					}

					try { SDate.RemoveItem("29"); } catch { }
					try { SDate.RemoveItem("30"); } catch { }
					try { SDate.RemoveItem("31");} catch { }
				}
			}
			else
			{
				// Restores 29 to 31 for non-February months and keeps the selected index across
				// the re-adds.
				nint iSelIdx = SDate.IndexOfSelectedItem;
				try { SDate.AddItem("29"); } catch { }
				try { SDate.AddItem("30"); } catch { }
				try { SDate.AddItem("31"); } catch { }
				SDate.SelectItem(iSelIdx);
			}
		}


		[Action("Tab1AddFolderClick:")]
		private void Tab1AddFolderClick (NSObject sender) {
			try
			{
				NSOpenPanel loadDialog = NSOpenPanel.OpenPanel;

				loadDialog.CanChooseFiles = false;
				loadDialog.AllowsMultipleSelection = true;
				loadDialog.CanChooseDirectories = true;

				// RunModal returns 1 when the user confirms. Cancelling leaves both lists
				// untouched.
				if (loadDialog.RunModal() == 1)
				{
					foreach (NSUrl folderUrl in loadDialog.Urls)
					{
						string strFolder = folderUrl.Path;
						// inputList stores the folder with a "_D" suffix to mark it as a
						// directory, while the table row shows the plain path. Duplicates are
						// checked against the suffixed entry.
						string strEntry = strFolder + "_D";
						if (!FindFileInInputList(strEntry))
						{
							// Adding to both lists together keeps index i of inputList matching
							// row i of the table, which Tab1RemoveClick relies on.
							inputList.Add(strEntry);
							Tab1DataSourceObj.Tab1TableList.Add(new Tab1Table(strFolder));
						}
					}
					// The data source and a new delegate are set again before ReloadData so the
					// table shows the updated list.
					Tab1Table.DataSource = Tab1DataSourceObj;
					Tab1Table.Delegate = new Tab1TableDelegate(Tab1DataSourceObj);
					Tab1Table.ReloadData();
				}
			}
			catch (NullReferenceException ex)
			{
				// Each catch logs the exception text with its own tag and shows the same text in a
				// warning alert. C# rejects a specific catch placed after the one for Exception.
				string strMessage = String.Format("{0} exception caught", ex);
				Log.WriteErrorLog(" " + strMessage + " in Tab1AddFolderClick01 func");
				new NSAlert()
				{
					AlertStyle = NSAlertStyle.Warning,
					MessageText = strMessage,
					Icon = NSImage.ImageNamed(NSImageName.Caution)
				}.RunModal();
			}
			catch (ArgumentNullException ex)
			{
				string strMessage = String.Format("{0} exception caught", ex);
				Log.WriteErrorLog(" " + strMessage + " in Tab1AddFolderClick02 func");
				new NSAlert()
				{
					AlertStyle = NSAlertStyle.Warning,
					MessageText = strMessage,
					Icon = NSImage.ImageNamed(NSImageName.Caution)
				}.RunModal();
			}
			catch (Exception ex)
			{
				string strMessage = String.Format("{0} exception caught", ex);
				Log.WriteErrorLog(" " + strMessage + " in Tab1AddFolderClick03 func");
				new NSAlert()
				{
					AlertStyle = NSAlertStyle.Warning,
					MessageText = strMessage,
					Icon = NSImage.ImageNamed(NSImageName.Caution)
				}.RunModal();
			}
		}


		[Action("Tab1AddFilesClick:")]
		private void Tab1AddFilesClick (NSObject sender) {
			try
			{
				NSOpenPanel loadDialog = NSOpenPanel.OpenPanel;

				loadDialog.CanChooseFiles = true;
				loadDialog.AllowsMultipleSelection = true;
				loadDialog.CanChooseDirectories = false;

				if (loadDialog.RunModal() == 1)
				{
					foreach (NSUrl fileUrl in loadDialog.Urls)
					{
						string strPath = fileUrl.Path;
						string strName = new FileInfo(strPath).Name;
						// A file is accepted only if its name contains "mbox" in any case and at
						// any position. "Inbox.mbox" and "MBOX-archive" pass, while "mail.txt"
						// gets an alert and the other chosen files are still processed.
						if (strName.IndexOf("mbox", System.StringComparison.CurrentCultureIgnoreCase) == -1)
						{
							new NSAlert()
							{
								AlertStyle = NSAlertStyle.Warning,
								Icon = NSImage.ImageNamed(NSImageName.Caution),
								MessageText = "Invalid File",
								InformativeText = strName + " is not a valid mbox file."
							}.RunModal();
						}
						else
						{
							// Files are stored as the plain path with no suffix, unlike folders.
							if (!FindFileInInputList(strPath))
							{
								inputList.Add(strPath);
								Tab1DataSourceObj.Tab1TableList.Add(new Tab1Table(strPath));
							}
						}
					}
					Tab1Table.DataSource = Tab1DataSourceObj;
					Tab1Table.Delegate = new Tab1TableDelegate(Tab1DataSourceObj);
					Tab1Table.ReloadData();
				}
			}
			catch (NullReferenceException ex)
			{
				string strMessage = String.Format("{0} exception caught", ex);
				Log.WriteErrorLog(" " + strMessage + " in Tab1AddFilesClick01 func");
				new NSAlert()
				{
					AlertStyle = NSAlertStyle.Warning,
					Icon = NSImage.ImageNamed(NSImageName.Caution),
					MessageText = strMessage
				}.RunModal();
			}
			catch (ArgumentNullException ex)
			{
				string strMessage = String.Format("{0} exception caught", ex);
				Log.WriteErrorLog(" " + strMessage + " in Tab1AddFilesClick02 func");
				new NSAlert()
				{
					AlertStyle = NSAlertStyle.Warning,
					Icon = NSImage.ImageNamed(NSImageName.Caution),
					MessageText = strMessage
				}.RunModal();
			}
			catch (Exception ex)
			{
				string strMessage = String.Format("{0} exception caught", ex);
				Log.WriteErrorLog(" " + strMessage + " in Tab1AddFilesClick03 func");
				new NSAlert()
				{
					AlertStyle = NSAlertStyle.Warning,
					Icon = NSImage.ImageNamed(NSImageName.Caution),
					MessageText = strMessage
				}.RunModal();
			}
		}
		[Action("Tab1RemoveClick:")]
		private void Tab1RemoveClick(NSObject sender)
		{
			try
			{
				int ctr = 0;
				NSIndexSet sIndex = Tab1Table.SelectedRows;

				// With nothing selected the handler alerts and leaves both lists unchanged.
				if (sIndex.Count == 0)
				{
					new NSAlert()
					{
						AlertStyle = NSAlertStyle.Warning,
						MessageText = "You have not selected any files or folders.",
						Icon = NSImage.ImageNamed(NSImageName.Caution)
					}.RunModal();
					return;
				}

				// NSIndexSet yields indexes in ascending order, and each removal shifts later
				// items down by one, hence the ctr offset. With rows 2 and 5 selected it removes
				// index 2, then index 4, which now holds the original row 5.
				foreach (int val in sIndex)
				{
					inputList.RemoveAt(val-ctr);
					Tab1DataSourceObj.Tab1TableList.RemoveAt(val-ctr);
					ctr++;
				}

				Tab1Table.DataSource = Tab1DataSourceObj;
				Tab1Table.Delegate = new Tab1TableDelegate(Tab1DataSourceObj);
				Tab1Table.ReloadData();
			}
			catch (Exception ex)
			{
				string strMessage = String.Format("{0} exception caught", ex);
				Log.WriteErrorLog(" " + strMessage + " in Tab1RemoveClick func");
				new NSAlert()
				{
					AlertStyle = NSAlertStyle.Warning,
					MessageText = strMessage,
					Icon = NSImage.ImageNamed(NSImageName.Caution)
				}.RunModal();
			}
		}

		[Action("Tab1RemoveAllClick:")]
		private void Tab1RemoveAllClick(NSObject sender)
		{
			try
			{
				// Both lists are cleared so they stay the same length. The table is reloaded
				// before inputList is emptied.
				Tab1DataSourceObj.Tab1TableList.Clear();
				Tab1Table.DataSource = Tab1DataSourceObj;
				Tab1Table.Delegate = new Tab1TableDelegate(Tab1DataSourceObj);
				Tab1Table.ReloadData();

				inputList.Clear();
			}
			catch (Exception ex)
			{
				string strMessage = String.Format("{0} exception caught", ex);
				Log.WriteErrorLog(" " + strMessage + " in Tab1RemoveAllClick func");
				new NSAlert()
				{
					AlertStyle = NSAlertStyle.Warning,
					MessageText = strMessage,
					Icon = NSImage.ImageNamed(NSImageName.Caution)
				}.RunModal();
			}
		}
		[Action("SuportBottonClick:")]
		private void SuportBottonClick(NSObject sender)
		{

			try
			{
				// Opens the support address with the system's default handler. A failure is only
				// logged, with no alert.
				System.Diagnostics.Process.Start(Constants.SUPPORTURL);
			}
			catch (Exception ex)
			{
				string strMessage = String.Format("{0} exception caught", ex);
				Log.WriteErrorLog(" " + strMessage + " in SuportBottonClick func");
			};
		}
		[Action("StopButtonClick:")]
		private void StopButtonClick(NSObject sender)
		{
			try
			{
				// The button title decides the action. "Stop" asks for confirmation and sets
				// StopFlag on "Ok" (return 1000), "Show Report" opens the log, and any other title
				// does nothing.
				if ((StopButton.Title == "Stop"))
				{
					NSAlert alert = new NSAlert()
					{
						AlertStyle = NSAlertStyle.Informational,
						InformativeText = "Are you sure, you want to stop ?",
						Icon = NSImage.ImageNamed(NSImageName.Caution),
						MessageText = "Aborted"
					};
					alert.AddButton("Ok");
					alert.AddButton("Cancel");

					var result = alert.RunModal();

					if (result == 1000)
					{
						StopFlag = true;
					}
				}
				else if ((StopButton.Title == "Show Report"))
				{
					string strSaveLog = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
					// The report path is Desktop/PRODUCTROOTDIR/PRODUCTNAMEDIR/SavingLog.txt.
					strSaveLog = strSaveLog + "/" + Constants.PRODUCTROOTDIR + "/" + Constants.PRODUCTNAMEDIR + "/SavingLog.txt";
					System.Diagnostics.Process.Start(strSaveLog);
				}
			}
			catch (Exception ex)
			{
				string strMessage = String.Format("{0} exception caught", ex);
				Log.WriteErrorLog(" " + strMessage + " in StopButtonClick func");
			};
		}

		[Action("NextButtonClick:")]
		private void NextButtonClick(NSObject sender)
		{
			try
			{
				// Each of the three stages tests TabView.Selected and returns when done. A stage
				// that selects the next tab therefore does not also run the following stage in the
				// same click.
				if (TabView.Selected == Tab1)
				{
					// Reset here so a stop requested during an earlier scan does not cancel the
					// new one.
					Tab2StopFlag = 0;
					if (Tab1DataSourceObj.Tab1TableList.Count == 0)
					{
						new NSAlert()
						{
							AlertStyle = NSAlertStyle.Warning,
							MessageText = "No Data Found",
							Icon = NSImage.ImageNamed(NSImageName.Caution),
							InformativeText = "You have not selected any files or folders."
						}.RunModal();
						return;
					}
					
					Tab2StopButton.Enabled = true;

					NextButton.Enabled = false;
					Tab2WaitCursor.Hidden = false;


					Tab2ShowBusyCursor();

					NSTabViewItem nsItem = TabView.Item(1);
					TabView.Select(nsItem);

					BackButton.Enabled = true;
					BackButton.Hidden = false;
					StopButton.Enabled = true;
					StopButton.Hidden = true;

					NextButton.Enabled = false;
					NextButton.Hidden = false;
					NextButton.Title = "Next";
					Tab2WaitMessage2.StringValue = "File(s) scanning is in progress";
					Tab2WaitMessage.StringValue = " ";

					// Tab1NextThread runs on a BackgroundWorker thread, and this handler returns
					// at once rather than waiting for the scan.
					BackgroundWorker bw = new BackgroundWorker();
					bw.DoWork += new DoWorkEventHandler(Tab1NextThread);
					bw.RunWorkerAsync();
					return;
				}
			}
			catch (Exception ex)
			{
				// On failure the busy cursor is hidden and NextButton is re-enabled so the user
				// can try again.
				Tab1HideBusyCursor();
				NextButton.Enabled = true;
				string strMessage = String.Format("{0} exception caught", ex);
				Log.WriteErrorLog(" " + strMessage + " in NBC01 func");
				new NSAlert()
				{
					AlertStyle = NSAlertStyle.Warning,
					Icon = NSImage.ImageNamed(NSImageName.Caution),
					MessageText = strMessage
				}.RunModal();
				return;
			}

			try
			{
				if (TabView.Selected == Tab2)
				{
						// All five lists are cleared before GetSelectedItems refills them from
						// nodeTree, so items from a previous pass are not carried over.
						inputListFin.Clear();
						inputListFinRoot.Clear();
						inputListFinName.Clear();
						inputListFinGFlag.Clear();
						inputListFullDirPath.Clear();

						// GetSelectedItems walks nodeTree to refill inputListFin, and an empty
						// result keeps the wizard on this tab.
						GetSelectedItems(nodeTree);
						if (inputListFin.Count <= 0)
						{
							new NSAlert()
							{
								AlertStyle = NSAlertStyle.Warning,
								Icon = NSImage.ImageNamed(NSImageName.Caution),
								MessageText = "Data not found",
								InformativeText = "You have not selected any files or folders"
							}.RunModal();
							return;
						}
						NSTabViewItem nsItem = TabView.Item (2);
						TabView.Select (nsItem);

						BackButton.Enabled = true;
						BackButton.Hidden = false;
						StopButton.Hidden = true;

						NextButton.Enabled = true;
						NextButton.Hidden = false;
						NextButton.Title = "Export";

						// For iBKMode 2 the button gets a background colour chosen by
						// PRODUCTROOTDIR and a white title. The attributed range covers the whole
						// title, counted in UTF-16 units as NSString does. Errors here are only
						// logged, so the tab change still stands.
						if (iBKMode == 2)
						{
							try
							{
								if (Constants.PRODUCTROOTDIR == "LanvoTro")
								{
									NextButton.Cell.BackgroundColor = NSColor.FromRgb(55, 79, 117);
								}
								if (Constants.PRODUCTROOTDIR == "SyriRa")
								{
									NextButton.Cell.BackgroundColor = NSColor.FromRgb(24, 91, 215);
								}
								if (Constants.PRODUCTROOTDIR == "TalsaTix")
								{
									NextButton.Cell.BackgroundColor = NSColor.FromRgb(88, 156, 241);
								}
								var titleRange = new NSRange(0, NextButton.Cell.Title.Length);
								var coloredTitle = new NSMutableAttributedString(NextButton.Cell.Title);
								coloredTitle.AddAttribute(NSStringAttributeKey.ForegroundColor, NSColor.White, titleRange);
								NextButton.Cell.AttributedTitle = coloredTitle;
							}
							catch (Exception ex)
							{
								string strMessage = String.Format("{0} exception caught", ex);
								Log.WriteErrorLog(" " + strMessage + " in VC.NBC.01010120");
							}
						}
						return;
				}
			}
			catch (Exception ex)
			{
				string strMessage = String.Format("{0} exception caught", ex);
				Log.WriteErrorLog(" " + strMessage + " in NBC02 func");
				new NSAlert()
				{
					AlertStyle = NSAlertStyle.Warning,
					Icon = NSImage.ImageNamed(NSImageName.Caution),
					MessageText = strMessage
				}.RunModal();
				return;
			}

			try
			{
				if (TabView.Selected == Tab3)
				{
					// The results table is emptied so rows from an earlier export are not shown
					// with the new one.
					Tab4DataSourceObj.Tab4TableList.Clear();
					Tab4Table.DataSource = Tab4DataSourceObj;
					Tab4Table.Delegate = new Tab4TableDelegate(Tab4DataSourceObj);
					Tab4Table.ReloadData();


					// An empty destination stops the stage before the tab switches or any export
					// state is reset.
					if (DestPathField.StringValue.Length == 0)
					{
							new NSAlert()
							{
								AlertStyle = NSAlertStyle.Warning,
								Icon = NSImage.ImageNamed(NSImageName.Caution),
								InformativeText = "You have not selected destination path.",
								MessageText = "Details Missing"
							}.RunModal();
						return;
					}

					if (DateRange.State == NSCellStateValue.On)
					{
						try
						{
							// bDateFlag becomes true only if GetTab3Date fills nsDate1 and nsDate2
							// without throwing. A failure is logged and the stage continues with
							// bDateFlag false.
							GetTab3Date(ref nsDate1, ref nsDate2);
							bDateFlag = true;
						}
						catch (Exception ex)
						{
							string strMessage = String.Format("{0} exception caught", ex);
							Log.WriteErrorLog(" " + strMessage + " in VC.GWS01");
							bDateFlag = false;
						}
					}
					else
					{
						bDateFlag = false;
					}
					
					GetDuplicationSettings();
					NSTabViewItem nsItem = TabView.Item (3);
						TabView.Select (nsItem);

						FirstProgressBar.Hidden = false;
						FirstProgressBar.StartAnimation (this);

						BackButton.Enabled = false;
						BackButton.Hidden = false;
						StopButton.Hidden = false;
						StopButton.Enabled = true;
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
								var titleRange = new NSRange(0, StopButton.Cell.Title.Length);
								var coloredTitle = new NSMutableAttributedString(StopButton.Cell.Title);
								coloredTitle.AddAttribute(NSStringAttributeKey.ForegroundColor, NSColor.White, titleRange);
								StopButton.Cell.AttributedTitle = coloredTitle;
							}
							catch (Exception ex)
							{
								string strMessage = String.Format("{0} exception caught", ex);
								Log.WriteErrorLog(" " + strMessage + " in VC.NBC.010101");
							}
						}
						NextButton.Enabled = false;
						NextButton.Hidden = true;
						iFileCount = 0;
						Tab4ProgressBar.DoubleValue = 0;
						Tab4FileCount.DoubleValue = 0;
						FileProgress = 0;
						IntermediateProgress = 0;

						// ProgressValue is the percent each selected item adds. For example, 4
						// items give 100 / 4 = 25.
						ProgressValue = (double)100 / (inputListFin.Count);

						try
						{

							if (Tab4DefaultFolder.State == NSCellStateValue.On)
							{
								bDefaultFolder = true;
							}
							else
							{
								bDefaultFolder = false;
							}

						}
						catch (Exception ex)
						{
							string strMessage = String.Format("{0} exception caught", ex);
							Log.WriteErrorLog(" " + strMessage + " in NBC0202 func");
						}

						// StopFlag is cleared before the worker starts so an earlier stop does not
						// end the new export at once.
						StopFlag = false;
						DateTime nsDT = DateTime.Now;
						// dt is entry 15 of the current culture's date-time patterns, so the
						// folder name varies with locale. The folder is PRODUCTROOTDIR_dt under
						// strDestFilePathTab3.
						string dt = nsDT.GetDateTimeFormats()[15];
						strDestFilePath = strDestFilePathTab3 + "/" + Constants.PRODUCTROOTDIR + "_" + dt;
						try
						{
							System.IO.Directory.CreateDirectory(strDestFilePath);
						}
						catch (Exception ex)
						{
							string strMessage = String.Format("{0} exception caught", ex);
							// If the timestamped folder cannot be created, output falls back to
							// the chosen destination itself. The exception is formatted but not
							// logged.
							strDestFilePath = strDestFilePathTab3;
						}

						HideXButton();
						// ThreadRunFunc runs on a new thread, and the handler returns without
						// waiting.
						new Thread(ThreadRunFunc).Start();

				}

			}
			catch (Exception ex)
			{
				// A failure in this stage hides the first progress bar before alerting.
				HideFirstProgressBar();
				string strMessage = String.Format("{0} exception caught", ex);
				Log.WriteErrorLog(" " + strMessage + " in NextButtonClick03 func");
				new NSAlert()
				{
					AlertStyle = NSAlertStyle.Warning,
					Icon = NSImage.ImageNamed(NSImageName.Caution),
					MessageText = strMessage
				}.RunModal();
			}
		}
	}
}
