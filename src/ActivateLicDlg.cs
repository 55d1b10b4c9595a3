/*
 * Lets the user activate a licence key from a sheet. Activate trims the typed key and posts it as
 * form data, together with the product folder name, to the activation address. It then compares
 * the trimmed reply. An accepted reply makes the presenting ViewController store it, raises
 * HideActButton and closes the sheet, in that order. Every other outcome shows a warning and
 * leaves the sheet open so the key can be corrected.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using AppKit;
using Foundation;

namespace MacMBoxExport
{
	/// <summary>
	/// The licence sheet. Activate sends the key to the licence server; only its acceptance,
	/// "PType:" and the product type, writes the config file and raises HideActButton.
	/// </summary>
	[Register("ActivateLicDlg")]
	public partial class ActivateLicDlg : NSViewController
	{
		public event EventHandler HideActButton;
		public ViewController Presentor;

		[Outlet]
		NSTextField LicKeyField { get; set; }

		public ActivateLicDlg(IntPtr handle) : base(handle)
		{
		}

		[Action("ActivateClick:")]
		void ActivateClick(NSObject sender)
		{
			// A key of only spaces trims to empty, so the user is warned and no request is sent.
			string strKey = LicKeyField.StringValue.Trim();
			if (strKey.Length == 0)
			{
				new NSAlert()
				{
					AlertStyle = NSAlertStyle.Warning,
					Icon = NSImage.ImageNamed(NSImageName.Caution),
					MessageText = "Details Missing",
					InformativeText = "Please enter your licence key."
				}.RunModal();
				return;
			}

			// strAnswer stays empty when the status is not a success or an exception is logged, so
			// both cases end in the failure alert below.
			string strAnswer = "";
			try
			{
				// LICENCE_SERVER_URL points the activation at another server, such as the local stand-in.
				string strUrl = Environment.GetEnvironmentVariable("LICENCE_SERVER_URL") ?? Constants.ACTIVATIONURL;
				using (HttpClient client = new HttpClient() { Timeout = TimeSpan.FromSeconds(30) })
				{
					var content = new FormUrlEncodedContent(new Dictionary<string, string> { { "product", Constants.PRODUCTNAMEDIR }, { "key", strKey } });
					HttpResponseMessage response = client.PostAsync(strUrl, content).Result;
					if (response.IsSuccessStatusCode)
					{
						strAnswer = response.Content.ReadAsStringAsync().Result.Trim();
					}
				}
			}
			catch (Exception ex)
			{
				string strMessage = String.Format("{0} exception caught", ex);
				Log.WriteErrorLog(" " + strMessage + " in ALD.AC01");
			}

			// Only these two exact replies pass; "PType:1", "ptype:2" or any error text fails.
			if (strAnswer == "PType:2" || strAnswer == "PType:3")
			{
				// Presentor must be set by whoever shows the sheet. The reply itself, such as
				// "PType:3", is the entry handed to AddEntryInToConfigFile after CreateConfigFile.
				Presentor.CreateConfigFile(Constants.CONFIGFILE);
				Presentor.AddEntryInToConfigFile(strAnswer);
				HideActButton?.Invoke(this, EventArgs.Empty);
				DismissViewController(this);
			}
			else
			{
				new NSAlert()
				{
					AlertStyle = NSAlertStyle.Warning,
					Icon = NSImage.ImageNamed(NSImageName.Caution),
					MessageText = "Activation Failed",
					InformativeText = "The licence key could not be activated. The product stays in trial mode."
				}.RunModal();
			}
		}

		[Action("CancelClick:")]
		void CancelClick(NSObject sender)
		{
			DismissViewController(this);
		}
	}
}
