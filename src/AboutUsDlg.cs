using System;
using AppKit;
using Foundation;

namespace MacMBoxExport
{
	/// <summary>
	/// The About sheet. Its Close button sends dismissController: from the storyboard.
	/// </summary>
	[Register("AboutUsDlg")]
	public partial class AboutUsDlg : NSViewController
	{
		public ViewController Presentor;

		public AboutUsDlg(IntPtr handle) : base(handle)
		{
		}
	}
}
