/*
 * Supplies the outlets and action handlers for a four-tab wizard view, plus a helper that stamps a
 * semi-transparent text watermark on every page of a PDF. Back, Browse and the date and filter
 * handlers respond to clicks by moving between tab items, resetting the Back, Next and Stop
 * buttons, or enabling groups of controls. The end-day popup is kept consistent with the chosen
 * end month and year. The handlers share class state with the rest of the partial class: iBKMode
 * picks the colour scheme and strDestFilePathTab3 holds the chosen destination folder. Failures
 * are written through Log.WriteErrorLog, and some are also shown in a modal alert.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Foundation;
using AppKit;
using System.Net.Mail;
using System.Diagnostics;
using Aspose.Email.Mapi;
using Aspose.Email.Mime;
using iText.Kernel.Colors;
using Microsoft.Identity.Client;
using System.Security.Cryptography.X509Certificates;
using System.Resources;
using Aspose.Email;
using iText.Kernel.Pdf;
using iText.Kernel.Pdf.Canvas;

using iText.Layout;
using iText.IO.Font;
using iText.Layout.Properties;
using iText.Kernel.Pdf.Extgstate;
using iText.Kernel.Font;
using iText.Layout.Element;

namespace MacMBoxExport
{
	public partial class ViewController : NSViewController
	{
		/// <summary>
		/// Writes a stamped copy next to the input, then swaps it into the input's name. The last
		/// four characters are taken as the extension, so "/a/report.pdf" becomes "/a/report1.pdf"
		/// for the copy; a path shorter than four characters makes Remove throw before any file is
		/// opened.
		/// </summary>
		protected void WaterMarkPdf(string strFile)
		{
			string str = strFile.Remove(strFile.Length - 4);
			str = str + "1" + ".pdf";
			// Reading and writing use different paths because the source stays open while the
			// stamped output is written.
			PdfDocument pdfDoc = new PdfDocument(new PdfReader(strFile), new PdfWriter(str));
			try
			{
				PdfCanvas canvas = new PdfCanvas(pdfDoc.GetFirstPage().NewContentStreamBefore(), new PdfResources(), pdfDoc);
				// The standard Helvetica font is created once and reused on every page.
				var fontProgram = FontProgramFactory.CreateFont("Helvetica");
			
				PdfFont font = PdfFontFactory.CreateFont(fontProgram);

				int n = pdfDoc.GetNumberOfPages();
				// iText numbers pages from 1, so the loop runs from 1 through n inclusive.
				for (int i = 1; i <= n; i++)
				{

					// A canvas built on the page draws in a content stream added after the
					// existing content, so the text appears over the page.
					PdfCanvas canvas1 = new PdfCanvas(pdfDoc.GetPage(i));
					canvas1.SetFillColor(ColorConstants.RED);
					Paragraph p = new Paragraph("www.watermark.example").SetFont(font).SetFontSize(30);

					// The 50% fill opacity is set inside a saved graphics state and is undone by
					// RestoreState. The red fill colour set before SaveState is outside that state
					// and is not undone.
					canvas1.SaveState();
					PdfExtGState gs1 = new PdfExtGState();
					gs1.SetFillOpacity(0.5f);
					canvas1.SetExtGState(gs1);
					// The text is anchored at x 297, y 450 in points, centred horizontally with
					// its bottom on that point and no rotation. The position is fixed in page
					// coordinates, so pages of other sizes get the text at the same absolute spot.
					new iText.Layout.Canvas(canvas1, pdfDoc, pdfDoc.GetDefaultPageSize())
						.ShowTextAligned(p, 297, 450, 1, TextAlignment.CENTER, VerticalAlignment.BOTTOM, 0);
					canvas1.RestoreState();


				}
			}
			catch
			{
				// A failed stamp still closes the document, so neither file stays open, and the
				// partial copy is removed.
				pdfDoc.Close();
				System.IO.File.Delete(str);
				throw;
			}


			// The document must be closed before the files are touched, because closing finishes
			// writing the copy and releases both files; only then is the original deleted and the
			// copy moved into its name.
			pdfDoc.Close();
			System.IO.File.Delete(strFile);
			System.IO.File.Move(str, strFile);
			System.IO.File.Delete(str);
		}

		/// <summary>
		/// Outlet properties are filled in when the view is loaded from the interface file, and
		/// they are null before that.
		/// </summary>
		[Outlet]
		NSButton ActLic { get; set; }

		[Outlet]
		NSButton AttCheck { get; set; }

		[Outlet]
		NSButton BackButton { get; set; }

		[Outlet]
		NSButton BodyCheck { get; set; }

		[Outlet]
		NSButton CcCheck { get; set; }

		[Outlet]
		NSButton Check1 { get; set; }

		[Outlet]
		NSButton Check2 { get; set; }

		[Outlet]
		NSButton CheckPST1 { get; set; }

		[Outlet]
		NSButton CheckPst2 { get; set; }

		[Outlet]
		NSPopUpButton CheckPST3 { get; set; }

		[Outlet]
		NSComboBox ComboExportType { get; set; }

		[Outlet]
		NSComboBox ComboNameCon { get; set; }

		[Outlet]
		NSButton DateRange { get; set; }

		[Outlet]
		NSTextField DestPathField { get; set; }

		[Outlet]
		NSButton DupHelp { get; set; }

		[Outlet]
		NSPopUpButton EDate { get; set; }

		[Outlet]
		NSTextField EDateLabel { get; set; }

		[Outlet]
		NSPopUpButton EMonth { get; set; }

		[Outlet]
		NSPopUpButton EYear { get; set; }

		[Outlet]
		NSProgressIndicator FirstProgressBar { get; set; }

		[Outlet]
		NSButton FromCheck { get; set; }

		[Outlet]
		NSButton MainDCheck { get; set; }

		[Outlet]
		NSButton NextButton { get; set; }

		[Outlet]
		NSPopUpButtonCell PopupCellExportType { get; set; }

		[Outlet]
		NSPopUpButton PopupExportType { get; set; }

		[Outlet]
		NSPopUpButton PopupNameCon { get; set; }

		[Outlet]
		NSTextField ProdNameLabelText1 { get; set; }

		[Outlet]
		NSTextField ProdNameLabelText2 { get; set; }

		[Outlet]
		NSPopUpButton SDate { get; set; }

		[Outlet]
		NSTextField SDLabel { get; set; }

		[Outlet]
		NSPopUpButton SMonth { get; set; }

		[Outlet]
		NSButton StopButton { get; set; }

		[Outlet]
		NSButton SubCheck { get; set; }

		[Outlet]
		NSPopUpButton SYear { get; set; }

		[Outlet]
		NSTabViewItem Tab1 { get; set; }

		[Outlet]
		NSButton Tab1AddFiles { get; set; }

		[Outlet]
		NSButton Tab1AddFolder { get; set; }

		[Outlet]
		NSProgressIndicator Tab1BusyCursor { get; set; }

		[Outlet]
		NSButton Tab1Remove { get; set; }

		[Outlet]
		NSButton Tab1RemoveAll { get; set; }

		[Outlet]
		NSTableView Tab1Table { get; set; }

		[Outlet]
		NSTableColumn Tab1TableColumn1 { get; set; }

		[Outlet]
		NSTabViewItem Tab2 { get; set; }

		[Outlet]
		NSButton Tab2StopButton { get; set; }

		[Outlet]
		NSOutlineView Tab2Table { get; set; }

		[Outlet]
		NSTableColumn Tab2TableColumn1 { get; set; }

		[Outlet]
		NSProgressIndicator Tab2WaitCursor { get; set; }

		[Outlet]
		NSTextField Tab2WaitMessage { get; set; }

		[Outlet]
		NSTextField Tab2WaitMessage2 { get; set; }

		[Outlet]
		NSTabViewItem Tab3 { get; set; }

		[Outlet]
		NSBox Tab3Box2 { get; set; }

		[Outlet]
		NSButton Tab3Box2DestBrowseButton { get; set; }

		[Outlet]
		NSTextField Tab3Box2DestEdit { get; set; }

		[Outlet]
		NSTextField Tab3Box2DestText { get; set; }

		[Outlet]
		NSButton Tab3Box2THelp { get; set; }

		[Outlet]
		NSBox Tab3Box3 { get; set; }

		[Outlet]
		NSComboBox Tab3Box3C1 { get; set; }

		[Outlet]
		NSPopUpButton Tab3Box3C2 { get; set; }

		[Outlet]
		NSTextField Tab3Box3Text { get; set; }

		[Outlet]
		NSBox Tab3Box4 { get; set; }

		[Outlet]
		NSButton Tab3Box4Check { get; set; }

		[Outlet]
		NSTextField Tab3Box4EditEmail { get; set; }

		[Outlet]
		NSTextField Tab3Box4EditHost { get; set; }

		[Outlet]
		NSTextField Tab3Box4EditPass { get; set; }

		[Outlet]
		NSSecureTextField Tab3Box4EditPassword { get; set; }

		[Outlet]
		NSTextField Tab3Box4EditPort { get; set; }

		[Outlet]
		NSTextField Tab3Box4TeaxPass { get; set; }

		[Outlet]
		NSTextField Tab3Box4Text { get; set; }

		[Outlet]
		NSTextField Tab3Box4TextEmail { get; set; }

		[Outlet]
		NSTextField Tab3Box4TextHost { get; set; }

		[Outlet]
		NSTextField Tab3Box4TextPort { get; set; }

		[Outlet]
		NSTabViewItem Tab4 { get; set; }

		[Outlet]
		NSButton Tab4DefaultFolder { get; set; }

		[Outlet]
		NSTextField Tab4FileCount { get; set; }

		[Outlet]
		NSProgressIndicator Tab4ProgressBar { get; set; }

		[Outlet]
		NSTableView Tab4Table { get; set; }

		[Outlet]
		NSTableColumn Tab4TableColumn1 { get; set; }

		[Outlet]
		NSTableColumn Tab4TableColumn2 { get; set; }

		[Outlet]
		NSTableColumn Tab4TableColumn3 { get; set; }

		[Outlet]
		NSTableColumn Tab4TableColumn4 { get; set; }

		[Outlet]
		NSTabView TabView { get; set; }

		[Outlet]
		NSButton TimeCheck { get; set; }

		[Outlet]
		NSButton ToCheck { get; set; }

		[Action("AboutUsButtonClick:")]
		void AboutUsButtonClick(NSObject sender)
		{
		}

		/// <summary>
		/// Builds an attributed copy of the button's current title with white foreground over its
		/// whole length, and assigns it in place of the plain title. Because the text is captured
		/// at call time, callers set Title first and colour it afterwards.
		/// </summary>
		void MakeButtonTitleWhite(NSButton button)
		{
			NSColor color = NSColor.White;
			NSRange range = new NSRange(0, button.Cell.Title.Length);
			NSMutableAttributedString title = new NSMutableAttributedString(button.Cell.Title);
			title.AddAttribute(NSStringAttributeKey.ForegroundColor, color, range);
			button.Cell.AttributedTitle = title;
		}

		/// <summary>
		/// Picks the Next button background by comparing Constants.PRODUCTROOTDIR with three names.
		/// If none matches, the background is left as it is, but the title is still turned white.
		/// strErrCode serves only to tag the log entry, and errors are logged without any alert.
		/// </summary>
		void ColorNextButtonForMode(string strErrCode)
		{
			try
			{
				if (Constants.PRODUCTROOTDIR == "LanvoTro")
					NextButton.Cell.BackgroundColor = NSColor.FromRgb(55, 79, 117);
				if (Constants.PRODUCTROOTDIR == "SyriRa")
					NextButton.Cell.BackgroundColor = NSColor.FromRgb(24, 91, 215);
				if (Constants.PRODUCTROOTDIR == "TalsaTix")
					NextButton.Cell.BackgroundColor = NSColor.FromRgb(88, 156, 241);
				MakeButtonTitleWhite(NextButton);
			}
			catch (Exception ex)
			{
				string strMsg = string.Format("{0} exception caught", ex);
				Log.WriteErrorLog(" " + strMsg + " in " + strErrCode);
			}
		}

		/// <summary>
		/// Logs the exception under strWhere and shows it in a modal warning alert.
		/// </summary>
		void ShowBackButtonError(Exception ex, string strWhere)
		{
			string strMsg = string.Format("{0} exception caught", ex);
			Log.WriteErrorLog(" " + strMsg + " in " + strWhere + " func");
			new NSAlert
			{
				AlertStyle = NSAlertStyle.Warning,
				Icon = NSImage.ImageNamed(NSImageName.Caution),
				MessageText = strMsg
			}.RunModal();
		}

		/// <summary>
		/// Steps back one tab using three independent checks, one for each of Tab2, Tab3 and Tab4.
		/// A matching branch returns, so one click moves back one step only. When Tab1 is selected
		/// nothing matches and nothing changes. A failure in the first or second block shows an
		/// alert and returns, so the later checks are skipped.
		/// </summary>
		[Action("BackButtonClick:")]
		void BackButtonClick(NSObject sender)
		{
			try
			{
				// Going back to the first tab hides and disables Back, because there is no earlier
				// step.
				if (TabView.Selected == Tab2)
				{
					NSTabViewItem item = TabView.Item(0);
					TabView.Select(item);
					BackButton.Enabled = false;
					BackButton.Hidden = true;
					StopButton.Hidden = true;
					NextButton.Enabled = true;
					NextButton.Hidden = false;
					NextButton.Title = "Next";
					// Colouring applies only in mode 2; in other modes the button keeps whatever
					// appearance it already has.
					if (iBKMode == 2)
						ColorNextButtonForMode("VC.BBC.01010120");
					return;
				}
			}
			catch (Exception ex)
			{
				ShowBackButtonError(ex, "BackButtonClick01");
				return;
			}

			try
			{
				if (TabView.Selected == Tab3)
				{
					NSTabViewItem item = TabView.Item(1);
					TabView.Select(item);
					BackButton.Enabled = true;
					BackButton.Hidden = false;
					StopButton.Hidden = true;
					NextButton.Enabled = true;
					NextButton.Hidden = false;
					NextButton.Title = "Next";
					if (iBKMode == 2)
						ColorNextButtonForMode("VC.NBC.0101012010");
					return;
				}
			}
			catch (Exception ex)
			{
				ShowBackButtonError(ex, "BackButtonClick02");
				return;
			}

			try
			{
				if (TabView.Selected == Tab4)
				{
					NSTabViewItem item = TabView.Item(2);
					TabView.Select(item);
					// The title becomes "Export" before colouring so that MakeButtonTitleWhite
					// whitens the new text.
					NextButton.Title = "Export";
					BackButton.Enabled = true;
					BackButton.Hidden = false;
					StopButton.Hidden = true;
					StopButton.Title = "Stop";
					NextButton.Enabled = true;
					NextButton.Hidden = false;
					if (iBKMode == 2)
					{
						ColorNextButtonForMode("VC.NBC.01010130");
						try
						{
							// In mode 2 the Stop button gets a fixed colour regardless of product.
							// It has its own try block, so a failure here is only logged and the
							// Next button colouring already done is kept.
							StopButton.Cell.BackgroundColor = NSColor.FromRgb(55, 79, 117);
							MakeButtonTitleWhite(StopButton);
						}
						catch (Exception ex)
						{
							string strMsg = string.Format("{0} exception caught", ex);
							Log.WriteErrorLog(" " + strMsg + " in VC.NBC.01010140");
						}
					}
				}
			}
			catch (Exception ex)
			{
				ShowBackButtonError(ex, "BackButtonClick03");
			}
		}

		/// <summary>
		/// Lets the user pick a single folder, and no files. The chosen path is written both to the
		/// text field and to strDestFilePathTab3, so the two stay in step.
		/// </summary>
		[Action("BrowseButtonClick:")]
		void BrowseButtonClick(NSObject sender)
		{
			try
			{
				NSOpenPanel panel = NSOpenPanel.OpenPanel;
				panel.CanChooseFiles = false;
				panel.AllowsMultipleSelection = false;
				panel.CanChooseDirectories = true;
				// A modal result of 1 is the OK response; on cancel, both the field and the stored
				// path stay unchanged.
				if (panel.RunModal() == 1)
				{
					string strPath = panel.Url.Path;
					DestPathField.StringValue = strPath;
					strDestFilePathTab3 = strPath;
				}
			}
			catch (Exception ex)
			{
				string strMsg = string.Format("{0} exception caught", ex);
				Log.WriteErrorLog(" " + strMsg + " in BrowseButtonClick func");
				new NSAlert
				{
					AlertStyle = NSAlertStyle.Warning,
					MessageText = "Error003: Error occured during destination folder selection. " + strMsg + " Desktop has been set as a destination folder.",
					Icon = NSImage.ImageNamed(NSImageName.Caution)
				}.RunModal();
				// On any error the destination falls back to the Desktop folder in both places,
				// matching what the alert tells the user.
				DestPathField.StringValue = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
				strDestFilePathTab3 = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
			}
		}

		[Action("BuyButtonClick:")]
		void BuyButtonClick(NSObject sender)
		{
			try
			{
				Process.Start(Constants.BUYURL);
			}
			catch (Exception ex)
			{
				string strMsg = string.Format("{0} exception caught", ex);
				Log.WriteErrorLog(" " + strMsg + " in BuyBottonClick func");
			}
		}

		[Action("DateRangeClick:")]
		void DateRangeClick(NSObject sender)
		{
			// Checked enables the two labels and all six day, month and year popups; unchecked
			// disables them and greys the labels.
			if (DateRange.State == NSCellStateValue.On)
			{
				SDLabel.Enabled = true;
				EDateLabel.Enabled = true;
				SDate.Enabled = true;
				EDate.Enabled = true;
				SMonth.Enabled = true;
				EMonth.Enabled = true;
				SYear.Enabled = true;
				EYear.Enabled = true;
				// Label colour follows the colour scheme: black in mode 1 and white in any other
				// mode.
				if (iBKMode == 1)
				{
					SDLabel.TextColor = NSColor.Black;
					EDateLabel.TextColor = NSColor.Black;
				}
				else
				{
					SDLabel.TextColor = NSColor.White;
					EDateLabel.TextColor = NSColor.White;
				}
			}
			else
			{
				SDLabel.Enabled = false;
				EDateLabel.Enabled = false;
				SDate.Enabled = false;
				EDate.Enabled = false;
				SMonth.Enabled = false;
				EMonth.Enabled = false;
				SYear.Enabled = false;
				EYear.Enabled = false;
				SDLabel.TextColor = NSColor.LightGray;
				EDateLabel.TextColor = NSColor.LightGray;
			}
		}

		[Action("DupHelpClick:")]
		void DupHelpClick(NSObject sender)
		{
			new NSAlert
			{
				AlertStyle = NSAlertStyle.Informational,
				Icon = NSImage.ImageNamed(NSImageName.Info),
				MessageText = "Help",
				InformativeText = "Search Duplicates within the folder(s)\n\nSelect “Search Duplicates within the folder(s)” mode, which allows to remove duplicates from MBOX files within the folders. Suppose, if you are removing duplicates from 10 files then it will separately scan all files at folder basis.\n\nSearch Duplicates across the folder(s)\n\nIf you choose “Search duplicates across the folders” mode to eliminate MBOX duplicates. Then software will start scanning of all MBOX files / folders across the folder. This is recommended option to delete duplicates from MBOX files at once."
			}.RunModal();
		}

		/// <summary>
		/// Gregorian rule: 2024 is a leap year, 1900 is not because it divides by 100 but not by
		/// 400, and 2000 is.
		/// </summary>
		static bool IsLeap(int iYear)
		{
			return (iYear % 4 == 0 && iYear % 100 != 0) || iYear % 400 == 0;
		}

		/// <summary>
		/// Swallows any exception, so one failing add or remove on the popup does not stop the
		/// calls after it.
		/// </summary>
		static void TryDate(Action action)
		{
			try
			{
				action();
			}
			catch
			{
			}
		}

		/// <summary>
		/// The item indexes assume the day list starts at "1", so index 28 is "29" and index 27 is
		/// "28". Any day past the limit is reselected before the extra items are removed, so the
		/// selection never rests on an item about to go. Months other than Feb get "29" to "31"
		/// back.
		/// </summary>
		[Action("EMonthClick:")]
		void EMonthClick(NSObject sender)
		{
			// Feb checks the end year, but it must be numeric because this handler has no catch
			// around int.Parse.
			if (EMonth.SelectedItem.Title == "Feb")
			{
				int iYear = int.Parse(EYear.SelectedItem.Title);
				if (IsLeap(iYear))
				{
					// Leap February: a selected 30 or 31 falls back to 29, then 30 and 31 are
					// removed.
					if (int.Parse(EDate.SelectedItem.Title) > 29)
						EDate.SelectItem(28);
					TryDate(() => EDate.RemoveItem("30"));
					TryDate(() => EDate.RemoveItem("31"));
				}
				else
				{
					if (int.Parse(EDate.SelectedItem.Title) > 28)
						EDate.SelectItem(27);
					TryDate(() => EDate.RemoveItem("29"));
					TryDate(() => EDate.RemoveItem("30"));
					TryDate(() => EDate.RemoveItem("31"));
				}
			}
			else
			{
				// Adding a title that already exists removes it and appends it at the end. Adding
				// 29, 30 and 31 in that order therefore restores the order 1 to 31: from a full
				// list, 29 moves last, then 30, then 31. The saved index is reselected afterwards
				// so the chosen day is kept.
				nint index = EDate.IndexOfSelectedItem;
				TryDate(() => EDate.AddItem("29"));
				TryDate(() => EDate.AddItem("30"));
				TryDate(() => EDate.AddItem("31"));
				EDate.SelectItem(index);
			}
		}

		/// <summary>
		/// Same as TryDate, except the exception is logged under strCode rather than dropped.
		/// </summary>
		static void TryLogged(Action action, string strCode)
		{
			try
			{
				action();
			}
			catch (Exception ex)
			{
				string strMsg = string.Format("{0} exception caught", ex);
				Log.WriteErrorLog(" " + strMsg + " in " + strCode);
			}
		}

		/// <summary>
		/// Reapplies the February day limits when the end year changes. For example, with Feb 29
		/// selected, switching from 2024 to 2023 selects 28 and removes 29. Switching back re-adds
		/// 29 through the leap branch. Any error outside the wrapped calls, such as a non-numeric
		/// title, is logged as EC13.
		/// </summary>
		[Action("EYearClick:")]
		void EYearClick(NSObject sender)
		{
			try
			{
				int iYear = int.Parse(EYear.SelectedItem.Title);
				bool bFeb = EMonth.SelectedItem.Title == "Feb";
				if (IsLeap(iYear))
				{
					if (bFeb)
					{
						if (int.Parse(EDate.SelectedItem.Title) > 29)
							TryLogged(() => EDate.SelectItem(28), "EC01");
						else
						{
							// Re-adding an existing "29" removes and appends it, so the index is restored.
							nint index = EDate.IndexOfSelectedItem;
							TryLogged(() => EDate.AddItem("29"), "EC02");
							EDate.SelectItem(index);
						}
						TryLogged(() => EDate.RemoveItem("30"), "EC03");
						TryLogged(() => EDate.RemoveItem("31"), "EC04");
					}
					else
					{
						nint index = EDate.IndexOfSelectedItem;
						TryLogged(() => EDate.AddItem("30"), "EC05");
						TryLogged(() => EDate.AddItem("31"), "EC06");
						EDate.SelectItem(index);
					}
				}
				else
				{
					if (bFeb)
					{
						// Index 27 is "28", the last day of a non-leap February.
						if (int.Parse(EDate.SelectedItem.Title) > 28)
							EDate.SelectItem(27);
						TryLogged(() => EDate.RemoveItem("29"), "EC07");
						TryLogged(() => EDate.RemoveItem("30"), "EC08");
						TryLogged(() => EDate.RemoveItem("31"), "EC09");
					}
					else
					{
						nint index = EDate.IndexOfSelectedItem;
						TryLogged(() => EDate.AddItem("29"), "EC10");
						TryLogged(() => EDate.AddItem("30"), "EC11");
						TryLogged(() => EDate.AddItem("31"), "EC12");
						EDate.SelectItem(index);
					}
				}
			}
			catch (Exception ex)
			{
				string strMsg = string.Format("{0} exception caught", ex);
				Log.WriteErrorLog(" " + strMsg + " in EC13");
			}
		}

		[Action("HelpButtonClick:")]
		void HelpButtonClick(NSObject sender)
		{
			try
			{
				Process.Start(Constants.HELPURL);
			}
			catch (Exception ex)
			{
				string strMsg = string.Format("{0} exception caught", ex);
				Log.WriteErrorLog(" " + strMsg + " in HelpButtonClick func");
			}
		}

		/// <summary>
		/// The seven field checkboxes are enabled only while the main box is checked; their own
		/// checked states are left unchanged when they are disabled.
		/// </summary>
		[Action("MainDCheckClick:")]
		void MainDCheckClick(NSObject sender)
		{
			bool bEnabled = MainDCheck.State == NSCellStateValue.On;
			FromCheck.Enabled = bEnabled;
			ToCheck.Enabled = bEnabled;
			CcCheck.Enabled = bEnabled;
			SubCheck.Enabled = bEnabled;
			BodyCheck.Enabled = bEnabled;
			AttCheck.Enabled = bEnabled;
			TimeCheck.Enabled = bEnabled;
		}

		[Action("MainRadioClick:")]
		void MainRadioClick(NSObject sender)
		{
		}
	}
}
