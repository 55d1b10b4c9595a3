/*
 * Holds the product's fixed names, folder and config-file names, web addresses and config key
 * text, plus one mutable value, strProdTypeG, which starts as trial.
 */
using System;

namespace MacMBoxExport
{
	public static class Constants
	{
		public const string PRODUCTROOTDIR = "TalsaTix";
		public const string PRODUCTNAMEDIR = "MBOXDuplicateRemover";
		public const string SECURITY_KEY = "MBOXDuplicateRemover config";
		public const string CONFIGFILE = "MBOXDuplicateRemover.cfg";
		public const string PRODUCTNAMEDEMO = "MBOX Duplicate Remover (Demo Version)";
		public const string STANDARD_PRODUCTNAME = "MBOX Duplicate Remover (Standard Version)";
		public const string PRO_PRODUCTNAME = "MBOX Duplicate Remover (Pro Version)";
		public const string BUYURL = "https://example.com/buy";
		public const string HELPURL = "https://example.com/help";
		public const string SUPPORTURL = "https://example.com/support";
		/// <summary>
		/// ActivateLicDlg posts here only when LICENCE_SERVER_URL is unset.
		/// </summary>
		public const string ACTIVATIONURL = "https://example.com/activate";

		// Product type read from the config file: "1" trial, "2" standard, "3" pro.
		public static string strProdTypeG = "1";
	}
}
