/*
 * Appends text lines to log files in the desktop's PRODUCTROOTDIR/PRODUCTNAMEDIR folder, opening
 * the file in append mode on each call so earlier lines are kept. WriteLog writes the message as
 * given to SavingLog.txt. WriteErrorLog puts the current local date and time before the message
 * and writes to PRODUCTNAMEDIR followed by ErrorLog.txt. Neither method throws; any failure
 * returns false.
 */
using System;
using System.IO;

namespace MacMBoxExport
{
	public class Log
	{
		public Log()
		{
		}

		public static bool WriteLog(string strMessage)
		{
			try
			{

				string strLogTextFilePath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

				// Append mode creates the file if it is absent but not the folders, so a missing
				// product folder makes the open fail and the method return false.
				strLogTextFilePath = strLogTextFilePath + "/" + Constants.PRODUCTROOTDIR + "/" + Constants.PRODUCTNAMEDIR + "/SavingLog.txt";
				FileStream objFilestream = new FileStream(strLogTextFilePath, FileMode.Append, FileAccess.Write);
				StreamWriter objStreamWriter = new StreamWriter(objFilestream);
				objStreamWriter.WriteLine(strMessage);
				objStreamWriter.Close();
				objFilestream.Close();
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public static bool WriteErrorLog(string strMessage)
		{
			try
			{
				//Generate a log file
				string strLogTextFilePath = string.Empty;

				strLogTextFilePath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

				strLogTextFilePath = strLogTextFilePath + "/" + Constants.PRODUCTROOTDIR + "/" + Constants.PRODUCTNAMEDIR + "/" + Constants.PRODUCTNAMEDIR + "ErrorLog.txt";
				FileStream objFilestream = new FileStream(strLogTextFilePath, FileMode.Append, FileAccess.Write);
				StreamWriter objStreamWriter = new StreamWriter(objFilestream);
				objStreamWriter.WriteLine(DateTime.Now.ToString() + " " + strMessage);
				objStreamWriter.Close();
				objFilestream.Close();
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
