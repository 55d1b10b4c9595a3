using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Security.Cryptography;
using System.Text;

using AppKit;
using Foundation;

using Aspose.Email;
using Aspose.Email.Clients.Exchange;
using Aspose.Email.Clients.Exchange.WebService;
using Aspose.Email.Clients.Imap;
using Aspose.Email.Mapi;
using Microsoft.Identity.Client;

namespace MacMBoxExport
{
	[Register("ViewController")]
	public partial class ViewController : NSViewController
	{
		// Tab1: inputList holds file paths and folder paths with "_D", index-aligned with the table rows.
		List<string> inputList = new List<string>();
		Tab1TableDataSource Tab1DataSourceObj = new Tab1TableDataSource();

		// Tab2: the scanned tree and what the scan found.
		Node nodeTree = new Node("All Items", "", "", 101, 0, 1, 0, "", 1);
		List<string> inputMboxFilesList = new List<string>();
		List<string> defaultFolderDuplicateCheck = new List<string>();
		int Tab2StopFlag = 0;
		string Tab2StatusUpdateStr = "";

		// What GetSelectedItems picked from the tree, index-aligned per file.
		List<string> inputListFin = new List<string>();
		List<string> inputListFinRoot = new List<string>();
		List<int> inputListFinGFlag = new List<int>();
		List<string> inputListFinName = new List<string>();
		List<string> inputListFullDirPath = new List<string>();

		// Tab3 options.
		bool bDateFlag = false;
		DateTime nsDate1, nsDate2;
		bool bFromDup, bToDup, bCcDup, bSubDup, bBodyDup, bAttDup, bTimeDup;
		bool bFolder = false;
		bool bDefaultFolder = false;
		int SelectedNamingCon = 0;
		HashSet<string> hashList = new HashSet<string>();
		string strDestFilePathTab3 = "";
		string strDestFilePath = "";

		// Tab4 progress, one entry a file in the per-file lists.
		Tab4TableDataSource Tab4DataSourceObj = new Tab4TableDataSource();
		List<int> TotMailCountList = new List<int>();
		List<int> TotExportedCountList = new List<int>();
		List<string> ExportedStatusList = new List<string>();
		int iFileCount = 0;
		int iFileCountForDisplay = 0;
		int iTotalMailCount = 0;
		int iExportedMailCount = 0;
		int iProgressFlag = 0;
		double ProgressValue = 0;
		double FileProgress = 0;
		double IntermediateProgress = 0;
		double IntermediateProgressValue = 0;
		bool StopFlag = false;
		bool SkipFile = false;
		string strExpString = "";

		// Product type, appearance mode (1 light, 2 dark) and export type.
		string strProductType = "1";
		int iBKMode = 1;
		int iExportType = 0;
		int TBInstallFlag = 0;

		// IMAP and EWS sessions.
		ImapClient imapClient;
		string IMAPEmail = "", IMAPPass = "", IMAPHost = "", IMAPPort = "993";
		string IMAPDestPath = "", strIMAPCurPath = "";
		int IMAPAppendAlertReturnFlag = 0;
		IEWSClient Client;
		ExchangeMailboxInfo mailboxInfo;
		Aspose.Email.Clients.OAuthNetworkCredential credentialsTarget;
		IPublicClientApplication publicClientAppBkpTarget;
		string strOffice365URINameTarget = "";
		int iAsyncThreadRet = 0;

		static readonly string CONFIGFILEPATH = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify) + "/" + Constants.PRODUCTROOTDIR + "/" + Constants.PRODUCTNAMEDIR;
		static readonly string CONFIGFILENAMEWITHPATH = CONFIGFILEPATH + "/" + Constants.CONFIGFILE;

		public ViewController(IntPtr handle) : base(handle)
		{
		}

		public override void ViewDidLoad()
		{
			base.ViewDidLoad();
			try
			{
				// Log writes into this folder and does not create it.
				Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + "/" + Constants.PRODUCTROOTDIR + "/" + Constants.PRODUCTNAMEDIR);

				Tab1Table.DataSource = Tab1DataSourceObj;
				Tab1Table.Delegate = new Tab1TableDelegate(Tab1DataSourceObj);
				Tab2Table.DataSource = new Tab2TableDataSource(nodeTree);
				Tab2Table.Delegate = new Tab2TableDelegate();
				Tab4Table.DataSource = Tab4DataSourceObj;
				Tab4Table.Delegate = new Tab4TableDelegate(Tab4DataSourceObj);

				// Years from 1990 up to this one; the end year starts on this one.
				for (int iYear = 1990; iYear <= DateTime.Now.Year; iYear++)
				{
					SYear.AddItem(iYear.ToString());
					EYear.AddItem(iYear.ToString());
				}
				EYear.SelectItem(DateTime.Now.Year - 1990);

				// As the LicModalSegue handler reads it; a missing config file gives "1", the trial.
				strProductType = ReadEntryFromConfigFile(Constants.CONFIGFILE, "PType:");
				if (strProductType != "2" && strProductType != "3")
				{
					strProductType = "1";
				}
				Constants.strProdTypeG = strProductType;
				ActLic.Hidden = strProductType != "1";
				ActLic.Enabled = strProductType == "1";

				iBKMode = View.EffectiveAppearance.Name.Contains("Dark") ? 2 : 1;
			}
			catch (Exception ex)
			{
				string strMessage = String.Format("{0} exception caught", ex);
				Log.WriteErrorLog(" " + strMessage + " in VC.VDL01");
			}
		}

		public override void ViewDidAppear()
		{
			base.ViewDidAppear();
			if (strProductType == "2")
				SetWindowTitle(Constants.STANDARD_PRODUCTNAME);
			else if (strProductType == "3")
				SetWindowTitle(Constants.PRO_PRODUCTNAME);
			else
				SetWindowTitle(Constants.PRODUCTNAMEDEMO);
		}

		void SetWindowTitle(string strTitle)
		{
			View.Window.Title = strTitle;
		}

		/// <summary>
		/// DoWork of the Tab1 scan: builds the tree, then on the main thread ends the busy state and
		/// enables Next only when the scan returned 0.
		/// </summary>
		void Tab1NextThread(object sender, DoWorkEventArgs e)
		{
			int iRet = FillDataforTab2();
			BeginInvokeOnMainThread(() =>
			{
				Tab2WaitCursor.StopAnimation(this);
				Tab2WaitCursor.Hidden = true;
				Tab2UIStatusUpdatePostScan();
				RefreshTab2();
				NextButton.Enabled = iRet == 0;
				if (iRet != 0)
				{
					new NSAlert()
					{
						AlertStyle = NSAlertStyle.Warning,
						Icon = NSImage.ImageNamed(NSImageName.Caution),
						MessageText = "No MBOX File Found",
						InformativeText = "None of the selected files or folders could be read as an MBOX file."
					}.RunModal();
				}
			});
		}

		public void Tab2ShowBusyCursor()
		{
			try
			{
				Tab2WaitCursor.Hidden = false;
				Tab2WaitCursor.StartAnimation(this);
			}
			catch (Exception ex)
			{
				string errorString = string.Format("{0} exception caught", ex);
				Log.WriteErrorLog(" " + errorString + " in Tab2ShowBusyCursor func");
			}
		}

		bool FindFileInInputList(string strPath)
		{
			return inputList.Contains(strPath);
		}

		/// <summary>
		/// Walks the tree: each file node not unchecked adds its path, root label path, GFlag and
		/// name to the per-file lists; each checked label node adds its label path.
		/// </summary>
		public void GetSelectedItems(Node node)
		{
			try
			{
				foreach (Node child in node.NodeList)
				{
					if (child.itemFlag == 2 && child.State != 1)
					{
						inputListFin.Add(child.strPath);
						inputListFinRoot.Add(child.strRootLabelPath);
						inputListFinGFlag.Add(child.GFlag);
						inputListFinName.Add(child.Name);
					}
					else if (child.itemFlag == 3 && child.State == Node.Checked)
					{
						inputListFullDirPath.Add(child.strLabelPath);
					}
					GetSelectedItems(child);
				}
			}
			catch (Exception ex)
			{
				string errorString = string.Format("{0} exception caught", ex);
				Log.WriteErrorLog(" " + errorString + " in VC.GSI01");
			}
		}

		/// <summary>
		/// The range from the popups: the start day from 00:00:00, the end day to 23:59:59. The month
		/// popups hold Jan..Dec, so the index gives the month.
		/// </summary>
		void GetTab3Date(ref DateTime dtStart, ref DateTime dtEnd)
		{
			dtStart = new DateTime(int.Parse(SYear.SelectedItem.Title), (int)SMonth.IndexOfSelectedItem + 1, int.Parse(SDate.SelectedItem.Title), 0, 0, 0);
			dtEnd = new DateTime(int.Parse(EYear.SelectedItem.Title), (int)EMonth.IndexOfSelectedItem + 1, int.Parse(EDate.SelectedItem.Title), 23, 59, 59);
		}

		bool CheckMessageSave(DateTime dtMessage)
		{
			return dtMessage >= nsDate1 && dtMessage <= nsDate2;
		}

		/// <summary>
		/// All seven criteria when MainDCheck is off, else the checked ones; across folders when the
		/// second radio button is on; the naming pattern from PopupNameCon.
		/// </summary>
		void GetDuplicationSettings()
		{
			bool bAll = MainDCheck.State != NSCellStateValue.On;
			bFromDup = bAll || FromCheck.State == NSCellStateValue.On;
			bToDup = bAll || ToCheck.State == NSCellStateValue.On;
			bCcDup = bAll || CcCheck.State == NSCellStateValue.On;
			bSubDup = bAll || SubCheck.State == NSCellStateValue.On;
			bBodyDup = bAll || BodyCheck.State == NSCellStateValue.On;
			bAttDup = bAll || AttCheck.State == NSCellStateValue.On;
			bTimeDup = bAll || TimeCheck.State == NSCellStateValue.On;
			bFolder = Check2.State == NSCellStateValue.On;
			SelectedNamingCon = (int)PopupNameCon.IndexOfSelectedItem;
			hashList.Clear();
		}

		/// <summary>
		/// True when a message with the same chosen criteria was seen before; else the message's hash
		/// is kept in hashList.
		/// </summary>
		bool CheckDuplication(MapiMessage msg, MailMessage message)
		{
			StringBuilder sbKey = new StringBuilder();
			sbKey.Append(bFromDup ? msg.SenderEmailAddress : "").Append('\u0001');
			sbKey.Append(bToDup ? msg.DisplayTo : "").Append('\u0001');
			sbKey.Append(bCcDup ? msg.DisplayCc : "").Append('\u0001');
			sbKey.Append(bSubDup ? msg.Subject : "").Append('\u0001');
			sbKey.Append(bBodyDup ? msg.Body : "").Append('\u0001');
			if (bAttDup)
			{
				foreach (MapiAttachment attachment in msg.Attachments)
				{
					sbKey.Append(attachment.LongFileName).Append(Convert.ToBase64String(SHA256.HashData(attachment.BinaryData)));
				}
			}
			sbKey.Append('\u0001');
			sbKey.Append(bTimeDup ? msg.DeliveryTime.ToString("o") : "");
			string strHash = Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(sbKey.ToString())));
			return !hashList.Add(strHash);
		}
	}
}
