/*
 * Connects to mail servers, locates a local mail profile folder, shows warning dialogs, builds CSV
 * rows and file names for exported messages, and reads and writes an encrypted config file, all as
 * helpers of the main view controller. The EWS login picks credentials by export type and then
 * tries a fixed list of endpoints until one client is created. The IMAP folder helper creates each
 * level of a delimited path in turn. The config helpers share CONFIGFILEPATH and
 * CONFIGFILENAMEWITHPATH and pass every line through Security.Encrypt or Security.Decrypt with one
 * key. CheckProductType and the license segue handler read the "PType:" entry to set the
 * activation button and window title.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Net;

using Foundation;
using AppKit;

using Aspose.Email;
using Aspose.Email.Clients.Exchange.WebService;
using Aspose.Email.Clients.Exchange;
using Aspose.Email.Clients.Imap;
using Aspose.Email.Clients;
using Aspose.Email.Mapi;
using Microsoft.Identity.Client;

namespace MacMBoxExport
{
    public partial class ViewController : NSViewController
    {
        /// <summary>
        /// Returns 0 when it gets through login, or 1 when an exception leaves Client null, and
        /// sets iAsyncThreadRet to 1 before each return. On success Client, mailboxInfo and
        /// strOffice365URINameTarget are filled. The OAuth path also fills credentialsTarget and
        /// publicClientAppBkpTarget. If the interactive sign-in throws, for example because the
        /// prompt is cancelled, the outer catch decides the result from whatever Client already
        /// held.
        /// </summary>
        public async Task<int> Tab2EWS_Login()
        {            
            try
            {
                // fix for .NET > 4.5 [The request was aborted: Could not create SSL/TLS secure channel.]
                if (ServicePointManager.SecurityProtocol != 0)
                {
                    // A value of 0 is left as it is. Any other setting is replaced by TLS 1.2
                    // alone, not added to, so other protocol versions enabled earlier are switched
                    // off.
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                }

                // This stays null on the OAuth path. That path uses credentialsTarget instead, so
                // the two branches below must agree on which variable is set.
                NetworkCredential credentials = null;
                // Export types 8 and 16 log in with the stored IMAP email and password. Every
                // other type signs in interactively and gets an OAuth token.
                if ((iExportType != 8) && (iExportType != 16))
                {
                    // The "common" tenant lets an account from any directory sign in. The final
                    // true turns on authority validation.
                    IPublicClientApplication publicClientApp = PublicClientApplicationBuilder.Create("YOUR_AZURE_APP_ID")
                        .WithRedirectUri("https://localhost:80")
                        .WithAuthority(Microsoft.Identity.Client.AzureCloudInstance.AzurePublic, "common", true)
                        .Build();
                    string[] scopes = { "https://outlook.office.com/EWS.AccessAsUser.All" };
                    // Opens the interactive sign-in and waits for it. Only the access token string
                    // is kept; the application object is saved below next to the credential.
                    string accessToken = (await publicClientApp.AcquireTokenInteractive(scopes).ExecuteAsync()).AccessToken;
                    credentialsTarget = new Aspose.Email.Clients.OAuthNetworkCredential(accessToken);
                    publicClientAppBkpTarget = publicClientApp;
                }
                else
                {
                    // The domain is passed as an empty string, so only the user name and password
                    // identify the account.
                    credentials = new NetworkCredential(IMAPEmail, IMAPPass, "");
                }

                // The order of this list is the order of the attempts. The first endpoint that
                // returns a client wins, so the most common endpoint comes first.
                List<String> ews_url = new List<String>();
                ews_url.Add("https://outlook.office365.com/EWS/Exchange.asmx");
                ews_url.Add("https://outlook.office.de/EWS/Exchange.asmx");
                ews_url.Add("https://partner.outlook.cn/EWS/Exchange.asmx");
                ews_url.Add("https://outlook-dod.office365.us/EWS/Exchange.asmx");
                ews_url.Add("https://outlook.office365.us/EWS/Exchange.asmx");
                ews_url.Add("https://webmail.apps.mil/EWS/Exchange.asmx");

                // Each attempt is wrapped in its own try, so a failing endpoint only logs and the
                // loop moves on to the next one.
                for (int i = 0; i < ews_url.Count; i++)
                {
                    try
                    {
                        if ((iExportType != 8) && (iExportType != 16))
                        {
                            // The same condition as above picks the credential object, so both
                            // branches use the credential that was built for this export type.
                            Client = EWSClient.GetEWSClient(ews_url[i], credentialsTarget);
                        }
                        else
                        {
                            Client = EWSClient.GetEWSClient(ews_url[i], credentials);
                        }
                        // The endpoint that worked is remembered. The break stops further attempts
                        // once a client exists.
                        strOffice365URINameTarget = ews_url[i];
                        break;
                    }
                    catch (Exception e)
                    {
                        // Each failed endpoint writes its own log line, so up to six entries can
                        // appear before one endpoint succeeds.
                        string innerMessage = string.Format("{0} exception caught", e);
                        Log.WriteErrorLog(" " + innerMessage + " in VC.T2EWSL.01");
                    }
                }
                // If no endpoint succeeded, Client keeps its earlier value. When that value is
                // null, this line throws and the outer catch returns 1.
                Client.UseSlashAsFolderSeparator = true;
                // Fetches mailbox information for the IMAP email address. An exception here goes
                // to the outer catch, which returns 0 because Client is already set.
                mailboxInfo = Client.GetMailboxInfo(IMAPEmail);
                if (Client == null)
                {
                    iAsyncThreadRet = 1;
                    return 1; 
                }
            }

            catch (Exception exp)
            {
                string innerMessage = string.Format("{0} exception caught", exp);
                Log.WriteErrorLog(" " + innerMessage + " in VC.T2EWSL.02");
                // Only a null Client counts as failure. A client that exists but failed later in
                // the try still falls through to return 0.
                if (Client == null)
                {
                    iAsyncThreadRet = 1;
                    return 1;
                }
            }
            iAsyncThreadRet = 1;
            return 0;
        }

        /// <summary>
        /// Splits a path on "/" and keeps empty parts: "a//b" gives ["a", "", "b"], and "/a" gives
        /// ["", "a"]. A null dir throws inside the try, is logged, and the method returns null.
        /// </summary>
        public string[] getSubDirInfo(string dir)
        {
            try
            {
                return dir.Split(new[] { "/" }, StringSplitOptions.None);
            }
            catch (System.Exception ex)
            {
                string innerMessage = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + innerMessage + " in VC.GSDI01");
                return null;
            }
        }

        /// <summary>
        /// Shows a blocking warning dialog about a failed mbox file. Any error while showing it is
        /// only logged.
        /// </summary>
        public void MboxErrorAlert()
        {
            try
            {
                NSAlert alertMbox = new NSAlert()
                {
                    AlertStyle = NSAlertStyle.Warning,
                    Icon = NSImage.ImageNamed(NSImageName.Info),
                    MessageText = "Error in creating mbox file."
                };
                alertMbox.RunModal();
            }
            catch (Exception mboxErrorAlertErr)
            {
                string message = string.Format("{0} exception caught", mboxErrorAlertErr);
                Log.WriteErrorLog(" " + message + " in VC.MEA01");
            }
        }

        /// <summary>
        /// Returns the Local Folders path of the default mail profile under ~/Library/Thunderbird,
        /// or an empty string if none can be found or an exception occurs. It first looks for a
        /// locked default in installs.ini. Only if none is found does it fall back to the
        /// highest-numbered profile section in profiles.ini.
        /// </summary>
        public string GetTBDefaultProfile()
        {
            string LocalFoldersPath = "";
            string strDefaultLoc = "";

            try
            {
                String ThunderBirdInfoPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile);
                ThunderBirdInfoPath += "/Library/Thunderbird";

                // Without the base folder there is nothing to read, so the empty string goes back
                // at once.
                if (!Directory.Exists(ThunderBirdInfoPath))
                {
                    return LocalFoldersPath;
                }

                int flag = 0;
                // flag turns 1 only when installs.ini yields a locked default. That is what skips
                // the profiles.ini fallback below.
                String inifilepath = ThunderBirdInfoPath + "/installs.ini";
                if (File.Exists(inifilepath))
                {
                    StreamReader sr = new StreamReader(inifilepath);
                    if (sr != null)
                    {
                        string line = "";
                        // A small state machine. 0 waits for a "[...]" section header, 1 waits for
                        // a "Default=" line, and 2 needs the very next line to be exactly
                        // "Locked=1". Any other line in state 2 sends the search back to state 0
                        // for the next section.
                        int iFlowCon = 0;
                        while ((line = sr.ReadLine()) != null)
                        {
                            if (iFlowCon == 0)
                            {
                                if ((line.StartsWith("[", StringComparison.OrdinalIgnoreCase)) && (line.EndsWith("]", StringComparison.OrdinalIgnoreCase)))
                                {
                                    iFlowCon = 1;
                                }
                            }
                            else if (iFlowCon == 1)
                            {
                                if (line.StartsWith("Default=", StringComparison.OrdinalIgnoreCase))
                                {
                                    // Skips the 8 characters of "Default=". For example,
                                    // "Default=Profiles/x.default" leaves "Profiles/x.default",
                                    // which is joined to the base folder below.
                                    strDefaultLoc = line.Substring(8);
                                    iFlowCon = 2;

                                }
                            }
                            else if (iFlowCon == 2)
                            {
                                // The match is exact and case-sensitive, so "Locked = 1" or
                                // "locked=1" does not count and the search resets.
                                if (line == "Locked=1")
                                {
                                    flag = 1;
                                    LocalFoldersPath = ThunderBirdInfoPath + "/" + strDefaultLoc + "/Mail/Local Folders";
                                    break;
                                }
                                else
                                {
                                    iFlowCon = 0;
                                }
                            }
                        }
                        sr.Close();
                    }
                }

                if (flag == 0)
                {
                    String pfileini = ThunderBirdInfoPath + "/profiles.ini";
                    if (File.Exists(pfileini))
                    {
                        StreamReader sr = new StreamReader(pfileini);
                        // The reader in use is closed however the reading ends.
                        try
                        {
                            if (sr != null)
                            {
                                string line = "";
                                int iProfNo = 0;
                                int iProfMax = 0;
                                while ((line = sr.ReadLine()) != null)
                                {
                                    // The text between "[Profile" and "]" is parsed as the profile
                                    // number. For example, "[Profile3]" gives Substring(8, 1),
                                    // which is "3". A header like "[ProfileX]" makes int.Parse
                                    // throw, and the outer catch returns the still-empty path.
                                    if (line.StartsWith("[Profile", StringComparison.OrdinalIgnoreCase))
                                    {
                                        iProfNo = int.Parse(line.Substring(8, line.Length - 9));
                                        // Only the highest number is kept. With sections Profile0,
                                        // Profile1 and Profile2, the second pass searches for
                                        // "[Profile2]".
                                        if (iProfNo > iProfMax)
                                        {
                                            iProfMax = iProfNo;
                                        }
                                    }
                                }
                                sr.Close();
                                // The file is opened a second time because the first pass has
                                // already read it to the end to find the highest number.
                                sr = new StreamReader(pfileini);
                                string strSearchString = "[Profile" + iProfMax.ToString() + "]";

                                while ((line = sr.ReadLine()) != null)
                                {
                                    if (line.StartsWith(strSearchString, StringComparison.OrdinalIgnoreCase))
                                    {
                                        // This depends on a fixed layout: the path must be the
                                        // third line after the header, after two lines that are
                                        // skipped. For example, "Path=Profiles/y.default" has its
                                        // 5-character "Path=" removed, leaving
                                        // "Profiles/y.default".
                                        sr.ReadLine();
                                        sr.ReadLine();
                                        line = sr.ReadLine();
                                        LocalFoldersPath = line.Remove(0, 5);
                                        LocalFoldersPath = ThunderBirdInfoPath + "/" + LocalFoldersPath + "/Mail/Local Folders";
                                        break;
                                    }
                                }
                                sr.Close();
                            }
                        }
                        finally
                        {
                            // This runs on every way out of the reading, including an exception,
                            // so the second reader is always closed.
                            sr.Close();
                        }
                    }
                }
                return LocalFoldersPath;
            }
            catch (Exception ex)
            {
                string innerMessage = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + innerMessage + " in VC.GTBDP01");
                return LocalFoldersPath;
            }
        }

        /// <summary>
        /// Returns "&lt;profile&gt;/Mail/Local Folders" when a profile folder is found, otherwise
        /// "Not Found". It first tries the Default entry of profiles.ini and then the first folder
        /// under Profiles whose name ends in ".default". TBInstallFlag starts at 1 and is set to 0
        /// only when a folder is found.
        /// </summary>
        public string FindThunderbirdPath()
        {

            string strDefLoc = "Not Found";
            TBInstallFlag = 1;
            try
            {
                string selectedPathNew;
                string strDefDirLoc = string.Empty;

                string ProfileIniPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile);
                selectedPathNew = ProfileIniPath + "/Library/Thunderbird/Profiles";

                try
                {
                    ProfileIniPath += "/Library/Thunderbird/profiles.ini";
                    using (StreamReader sr = new StreamReader(ProfileIniPath))
                    {

                        // Assumes the Default entry is the second line of profiles.ini. For
                        // example, "Default=Profiles/z.default" becomes "z.default". A missing or
                        // unreadable file is ignored, and strDefDirLoc stays empty.
                        sr.ReadLine();
                        strDefDirLoc = sr.ReadLine();
                        strDefDirLoc = strDefDirLoc.Replace("Default=Profiles/", "");
                    }
                }
                catch
                { }

                DirectoryInfo info = new DirectoryInfo(selectedPathNew);
                string strComPrefFile = string.Empty;
                // The length check matters. With an empty strDefDirLoc, the joined path is just
                // the Profiles folder, which exists and would otherwise be taken as the profile.
                if ((Directory.Exists(selectedPathNew + "/" + strDefDirLoc)) && (strDefDirLoc.Length > 0))
                {
                    strComPrefFile = selectedPathNew + "/" + strDefDirLoc;
                }
                else
                {
                    // If the Profiles folder does not exist, this enumeration throws. The catch
                    // then returns "Not Found" and TBInstallFlag stays 1.
                    foreach (DirectoryInfo dir in info.EnumerateDirectories())
                    {
                        if (dir.Name.EndsWith(".default"))
                        {
                            strComPrefFile = dir.FullName;
                            break;
                        }
                    }
                }

                if (strComPrefFile.Length > 0)
                {
                    TBInstallFlag = 0;
                    strComPrefFile += "/Mail/Local Folders";
                    strDefLoc = strComPrefFile;
                }
                return strDefLoc;
            }
            catch (Exception ex)
            {
                string innerMessage = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + innerMessage + " in VC.FTBP01");
                return strDefLoc;
            }
        }

        /// <summary>
        /// Creates every level of the delimited path in dir on the server. For example, with
        /// delimiter "/", "A/B/C" checks or creates "A", then "A/B", then "A/B/C". Returns 0 and
        /// writes the final path, which may include renamed levels, back into dir. Returns 1 and
        /// leaves dir unchanged when a creation fails.
        /// </summary>
        public int CreateIMAPFolder(ref string dir, ImapClient imapClient)
        {

            int count = 0;
            // curText holds the part of the path not yet handled. ImapStrCur holds the full path
            // built so far from the server's point of view.
            string curText = dir;
            string ImapStrCur = "";
            try
            {
                while (count != -1)
                {
                    // When no delimiter is left, the remaining text is the last level. It is
                    // handled in the else branch, which always leaves the loop.
                    count = curText.IndexOf(imapClient.Delimiter);
                    if (count != -1)
                    {
                        string newDir = curText.Substring(0, count);
                        // The first level becomes the path on its own. Later levels are appended
                        // after the server's delimiter.
                        if (ImapStrCur.Length > 0)
                        {
                            ImapStrCur += imapClient.Delimiter + newDir;
                        }
                        else
                        {
                            ImapStrCur = newDir;
                        }

                        string cur = imapClient.CurrentFolder;
                        if (!imapClient.ExistFolder(ImapStrCur))
                        {
                            try
                            {
                                imapClient.CreateFolder(ImapStrCur);
                            }
                            catch (Exception ex)
                            { 
                                string innerMessage = string.Format("{0} exception caught", ex);
                                Log.WriteErrorLog(" " + innerMessage + " in VC.CIF01");
                                // If the server's error text contains "NAME NOT ALLOWED", one
                                // retry is made with "1" appended, so "Con" becomes "Con1". Deeper
                                // levels are then built under the renamed folder. Any other error,
                                // or a second failure, returns 1.
                                if (innerMessage.ToUpper().Contains("NAME NOT ALLOWED"))
                                {
                                    try
                                    {
                                        ImapStrCur = ImapStrCur + "1";
                                        imapClient.CreateFolder(ImapStrCur);
                                    }
                                    catch (Exception ex1)
                                    {
                                        string innerMessage1 = string.Format("{0} exception caught", ex1);
                                        Log.WriteErrorLog(" " + innerMessage1 + " in VC.CIF0101");
                                        return (1);
                                    }
                                }
                                else
                                {
                                    return (1);
                                }
                            }
                        }
                        // Removes the level just handled and the delimiter after it, so the next
                        // IndexOf finds the next level.
                        curText = curText.Remove(0, count + 1);
                    }
                    else
                    {
                        if (ImapStrCur.Length > 0)
                        {
                            ImapStrCur += imapClient.Delimiter + curText;
                        }
                        else
                        {
                            ImapStrCur = curText;
                        }
                        // An existing last level ends the loop with no further work. Otherwise the
                        // loop ends because count is -1 after the create or the retry.
                        if (imapClient.ExistFolder(ImapStrCur))
                        {
                            break;
                        }
                        else
                        {
                            try
                            {
                                imapClient.CreateFolder(ImapStrCur);
                            }
                            catch (Exception ex)
                            {
                                string innerMessage = string.Format("{0} exception caught", ex);
                                Log.WriteErrorLog(" " + innerMessage + " in VC.CIF02");
                                if (innerMessage.ToUpper().Contains("NAME NOT ALLOWED"))
                                {
                                    try
                                    {
                                        ImapStrCur = ImapStrCur + "1";
                                        imapClient.CreateFolder(ImapStrCur);
                                    }
                                    catch (Exception ex1)
                                    {
                                        string innerMessage1 = string.Format("{0} exception caught", ex1);
                                        Log.WriteErrorLog(" " + innerMessage1 + " in VC.CIF0101");
                                        return (1);
                                    }
                                }
                                else
                                {
                                    return (1);
                                }

                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                string innerMessage = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + innerMessage + " in VC.CIF03");
                return (1);
            }
            // Only reached on success. The caller's dir then holds the real created path, such as
            // "A1/B" if "A" had to be renamed.
            dir = ImapStrCur;
            return (0);
        }

        /// <summary>
        /// Replaces the shared imapClient with a fresh connection built from the stored host, port,
        /// email and password, and records the outcome in IMAPAppendAlertReturnFlag. A failed
        /// connect is only logged and leaves the flag unchanged. A port that will not parse reaches
        /// the outer catch, which sets the flag to 1.
        /// </summary>
        public void IMAPAppendAlert()
        {
            try
            {
                int i = 1001;
                if (i == 1001)
                {
                    // The old client is disposed before the new one is built. If anything below
                    // throws, the field still refers to the disposed object.
                    imapClient.Dispose();
                    int IMAPPortint = 993;
                    // The 993 set above is always overwritten by the parsed IMAPPort, so a
                    // non-numeric port throws instead of using 993.
                    IMAPPortint = Int32.Parse(IMAPPort);
                    try
                    {
                        imapClient = new ImapClient(IMAPHost, IMAPPortint, IMAPEmail, IMAPPass);
                        imapClient.SecurityOptions = SecurityOptions.Auto;
                        // The flag is cleared only after both the constructor and the security
                        // setting succeed.
                        IMAPAppendAlertReturnFlag = 0;
                    }
                    catch (Exception ex)
                    {
                        string innerMessage = string.Format("{0} exception caught", ex);
                        Log.WriteErrorLog(" " + innerMessage + " in VC.IAA01");
                    }
                }
                if (i == 1002)
                {
                    IMAPAppendAlertReturnFlag = 1;
                }
            }
            catch (System.Exception ex)
            {
                string innerMessage = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + innerMessage + " in VC.IAA02");
                IMAPAppendAlertReturnFlag = 1;
            }
        }

        /// <summary>
        /// Shows a blocking "Authentication failed" dialog. Its detail text names the provider
        /// chosen by iExportType, and any unlisted type gets the generic IMAP wording. Errors while
        /// showing it are only logged.
        /// </summary>
        public void IMAPLoginAlert()
        {
            try
            {
                string ImapLoginAlert = "Email or password is wrong. Please enter valid IMAP Email Address or Password.";
                if (iExportType == 7) //Gmail
                {
                    ImapLoginAlert = "Email or password is wrong. Please enter valid Gmail Address or Password.";
                }
                if (iExportType == 8) //Outlook.com
                {
                    ImapLoginAlert = "Email or password is wrong. Please enter valid Outlook.com Address or Password.";
                }
                if (iExportType == 9) //Yahoo
                {
                    ImapLoginAlert = "Email or password is wrong. Please enter valid Yahoo mail Address or Password.";
                }
                if (iExportType == 12) //Office 365
                {
                    ImapLoginAlert = "Email or password is wrong. Please enter valid Office 365 Address or Password.";
                }
                NSAlert alertImap = new NSAlert()
                {
                    AlertStyle = NSAlertStyle.Warning,
                    Icon = NSImage.ImageNamed(NSImageName.Info),
                    InformativeText = ImapLoginAlert,
                    MessageText = "Authentication failed"
                };
                alertImap.RunModal();
            }
            catch (Exception imapLoginAlertErr)
            {
                string message = string.Format("{0} exception caught", imapLoginAlertErr);
                Log.WriteErrorLog(" " + message + " in VC.ILA01");
            }
        }

        /// <summary>
        /// Same dialog pattern as the login alert, but the text asks for a valid host address. The
        /// wording again follows iExportType, with the IMAP text as default.
        /// </summary>
        public void IMAPTimeOutAlert()
        {
            try
            {
                string ImapLoginAlert = "Please enter valid IMAP host address.";
                if (iExportType == 7) //Gmail
                {
                    ImapLoginAlert = "Please enter valid Gmail host address.";
                }
                if (iExportType == 8) //Outlook.com
                {
                    ImapLoginAlert = "Please enter valid Outlook.com host address.";
                }
                if (iExportType == 9) //Yahoo
                {
                    ImapLoginAlert = "Please enter valid Yahoo mail host address.";
                }
                if (iExportType == 12) //Office 365
                {
                    ImapLoginAlert = "Please enter valid Office 365 address.";
                }
                NSAlert alertImap = new NSAlert()
                {
                    AlertStyle = NSAlertStyle.Warning,
                    Icon = NSImage.ImageNamed(NSImageName.Info),
                    InformativeText = ImapLoginAlert,
                    MessageText = "Authentication failed"
                };
                alertImap.RunModal();
            }
            catch (Exception imapTimeOutAlertErr)
            {
                string message = string.Format("{0} exception caught", imapTimeOutAlertErr);
                Log.WriteErrorLog(" " + message + " in VC.ITOA01");
            }
        }

        /// <summary>
        /// Same dialog pattern again, this time asking the user to check the internet connection or
        /// host address, worded by iExportType.
        /// </summary>
        public void IMAPAlert()
        {
            try
            {
                string ImapAlert = "Please check your internet connection or IMAP host address.";
                if (iExportType == 7) //Gmail
                {
                    ImapAlert = "Please check your internet connection or Gmail host address.";
                }
                if (iExportType == 8) //Outlook.com
                {
                    ImapAlert = "Please check your internet connection or outlook.com host address.";
                }
                if (iExportType == 9) //Yahoo
                {
                    ImapAlert = "Please check your internet connection or Yahoo mail host address.";
                }
                if (iExportType == 12) //Office 365
                {
                    ImapAlert = "Please check your internet connection or Office 365 host address.";
                }
                NSAlert alertImap = new NSAlert()
                {
                    AlertStyle = NSAlertStyle.Warning,
                    Icon = NSImage.ImageNamed(NSImageName.Info),
                    InformativeText = ImapAlert,
                    MessageText = "Authentication failed"
                };
                alertImap.RunModal();
            }
            catch (Exception imapAlertErr)
            {
                string message = string.Format("{0} exception caught", imapAlertErr);
                Log.WriteErrorLog(" " + message + " in VC.IA01");
            }
        }

        /// <summary>
        /// Sets the final tab's buttons so the user can go back but can no longer press stop.
        /// </summary>
        public void EnableTab4BackButton()
        {
            BackButton.Enabled = true;
            StopButton.Enabled = false;
        }

        /// <summary>
        /// Builds one CSV row for a message from these quoted fields in order: delivery time,
        /// subject, body, sender, To, CC, attachment names, and, only when there are attachments,
        /// strFolderPath. Attachments are also saved into strFolderPath. Each field has its own
        /// try, so a field that fails becomes "" and the fields after it keep their positions.
        /// Every field ends with a comma, so the row has a trailing comma.
        /// </summary>
        public string GetCSVStringFromEmail(MapiMessage mapiMessageObj, MailMessage mailMessageObj, string strFolderPath)
        {
            string CSVString = string.Empty;
            try
            {
                char dblQuotes = '"', comma = ',';
                try
                {
                    DateTime dt = mapiMessageObj.DeliveryTime;
                    // dt.ToString() uses the current culture's date format, so the text of this
                    // column depends on the machine's locale settings.
                    CSVString += dblQuotes.ToString() + dt.ToString() + dblQuotes.ToString() + comma.ToString();
                }
                catch (Exception emailCSVErrEx1)
                {
                    CSVString += dblQuotes.ToString() + dblQuotes.ToString() + comma.ToString();
                }
                try
                {
                    // Double quotes are removed so they cannot close the field early. Commas are
                    // left, because the field is quoted. A null subject throws and gives an empty
                    // field.
                    CSVString += dblQuotes.ToString() + mapiMessageObj.Subject.Replace("\"", "") + dblQuotes.ToString() + comma.ToString();
                }
                catch (Exception emailCSVErrEx2)
                {
                    CSVString += dblQuotes.ToString() + dblQuotes.ToString() + comma.ToString();
                }
                try
                {
                    string strVal = mapiMessageObj.Body;
                    strVal = strVal.Replace("\"", "");
                    // The body is cut to its first 32,500 characters after quotes are removed. For
                    // example, a 40,000-character body keeps characters 0 to 32,499.
                    if (strVal.Length > 32500)
                    {
                        strVal = strVal.Remove(32500);
                    }
                    CSVString += dblQuotes.ToString() + strVal + dblQuotes.ToString() + comma.ToString();
                }
                catch (Exception emailCSVErrEx3)
                {
                    CSVString += dblQuotes.ToString() + dblQuotes.ToString() + comma.ToString();
                }
                try
                {
                    string strVal = mapiMessageObj.SenderEmailAddress;
                    strVal = strVal.Replace("\"", "");
                    // Commas in the sender are turned into semicolons, so "a,b" becomes "a;b".
                    strVal = strVal.Replace(",", ";");
                    CSVString += dblQuotes.ToString() + strVal + dblQuotes.ToString() + comma.ToString();
                }
                catch (Exception emailCSVErrEx4)
                {
                    CSVString += dblQuotes.ToString() + dblQuotes.ToString() + comma.ToString();
                }
                try
                {
                    MapiRecipientCollection recipColl = mapiMessageObj.Recipients;
                    string toString = "";
                    int toCon = 0;
                    foreach (MapiRecipient recipient in recipColl)
                    {
                        if (toCon == 0)
                        {
                            toString = recipient.EmailAddress;
                        }
                        else
                        {
                            toString += ", " + recipient.EmailAddress;
                        }
                        toCon++;
                    }
                    // If no joined address contains "@", the To display text is used instead, with
                    // quotes removed and commas turned into semicolons. Real addresses keep their
                    // ", " separators.
                    if (toString.IndexOf("@") == -1)
                    {
                        toString = mapiMessageObj.DisplayTo;
                        toString = toString.Replace("\"", "");
                        toString = toString.Replace(",", ";");
                    }
                    CSVString += dblQuotes.ToString() + toString + dblQuotes.ToString() + comma.ToString();
                }
                catch (Exception emailCSVErrEx5)
                {
                    CSVString += dblQuotes.ToString() + dblQuotes.ToString() + comma.ToString();
                }
                try
                {
                    // CC comes from the MailMessage, not the MAPI message. A null mailMessageObj
                    // throws here and gives an empty CC field.
                    MailAddressCollection ccColl = mailMessageObj.CC;
                    string ccString = "";
                    int ccCon = 0;
                    foreach (MailAddress recipient in ccColl)
                    {
                        if (ccCon == 0)
                        {
                            ccString = recipient.Address;
                        }
                        else
                        {
                            ccString += ", " + recipient.Address;
                        }
                        ccCon++;
                    }
                    if (ccString.IndexOf("@") == -1)
                    {
                        ccString = mapiMessageObj.DisplayCc;
                        ccString = ccString.Replace("\"", "");
                        ccString = ccString.Replace(",", ";");
                    }
                    CSVString += dblQuotes.ToString() + ccString + dblQuotes.ToString() + comma.ToString();
                }
                catch (Exception emailCSVErrEx6)
                {
                    CSVString += dblQuotes.ToString() + dblQuotes.ToString() + comma.ToString();
                }

                string strAttachments = string.Empty;
                try
                {
                    List<MapiAttachment> strAtt = mapiMessageObj.Attachments;
                    foreach (MapiAttachment strattach in strAtt)
                    {
                        string strAttFileName = string.Empty;
                        // The name is taken from the long file name, then the display name, then
                        // the file name. An attachment with all three null is skipped for both the
                        // list and the save.
                        if (strattach.LongFileName != null)
                        {
                            strAttFileName = strattach.LongFileName;
                        }
                        else if (strattach.DisplayName != null)
                        {
                            strAttFileName = strattach.DisplayName;
                        }
                        else if (strattach.FileName != null)
                        {
                            strAttFileName = strattach.FileName;
                        }
                        if (strAttFileName.Length > 0)
                        {
                            // The list keeps the original name followed by "; ". Only the saved
                            // file name is cleaned below, so the two can differ.
                            strAttachments += strAttFileName;
                            strAttachments += "; ";
                            // Characters that are not allowed in file names, plus tabs and line
                            // feeds, become "_". For example, "a:b?.txt" is saved as "a_b_.txt".
                            strAttFileName = strAttFileName.Trim();
                            strAttFileName = strAttFileName.Replace(':', '_');
                            strAttFileName = strAttFileName.Replace('*', '_');
                            strAttFileName = strAttFileName.Replace('?', '_');
                            strAttFileName = strAttFileName.Replace('>', '_');
                            strAttFileName = strAttFileName.Replace('<', '_');
                            strAttFileName = strAttFileName.Replace('|', '_');
                            strAttFileName = strAttFileName.Replace('\"', '_');
                            strAttFileName = strAttFileName.Replace('\\', '_');
                            strAttFileName = strAttFileName.Replace('/', '_');
                            strAttFileName = strAttFileName.Replace('\t', '_');
                            strAttFileName = strAttFileName.Replace('\n', '_');
                            try
                            {
                                string savePath = strFolderPath + "/" + strAttFileName;
                                // A failed save is logged and the loop goes on. The name stays in
                                // the list even though no file was written.
                                strattach.Save(savePath);
                            }
                            catch (System.Exception ex4)
                            {
                                string innerMessage4 = string.Format("{0} exception caught", ex4);
                                Log.WriteErrorLog(" " + innerMessage4 + " in GetCSVStringFromEmail1 func");
                            }
                        }
                    }
                    CSVString += dblQuotes.ToString() + strAttachments + dblQuotes.ToString() + comma.ToString();
                }
                catch (System.Exception ex5)
                {
                    CSVString += dblQuotes.ToString() + dblQuotes.ToString() + comma.ToString();
                    string innerMessage5 = string.Format("{0} exception caught", ex5);
                    Log.WriteErrorLog(" " + innerMessage5 + " in GetCSVStringFromEmail2 func");
                }

                try
                {
                    // The folder path column is added only when at least one attachment was
                    // listed, so such rows have one more field than rows without attachments.
                    if (strAttachments.Length > 0)
                    {
                        CSVString += dblQuotes.ToString() + strFolderPath + dblQuotes.ToString() + comma.ToString();
                    }
                }
                catch (System.Exception ex4)
                {
                    string innerMessage4 = string.Format("{0} exception caught", ex4);
                    Log.WriteErrorLog(" " + innerMessage4 + " in GetCSVStringFromEmail3 func");
                }
            }
            catch (Exception emailCSVErrEx)
            {
                string message = string.Format("{0} exception caught", emailCSVErrEx);
                Log.WriteErrorLog(" " + message + " in GetCSVStringFromEmail4 func");
            }
            // If the outer try fails, the fields built so far are returned as they are.
            return CSVString;
        }

        /// <summary>
        /// Builds a file name from the sender, subject and date parts, in the layout chosen by
        /// SelectedNamingCon from 0 to 9. Any other value returns an empty string. Date parts are
        /// not zero-padded, so day 5 of month 3 gives "5-3" rather than "05-03".
        /// </summary>
        public string GetSavingName(MapiMessage mapiMessage, MailMessage mailMessage, int iFileNo)
        {
            string FileName = string.Empty;
            string strSubject = string.Empty;
            string strSender = string.Empty;
            string dd = string.Empty;
            string mm = string.Empty;
            string yy = string.Empty;

            string hh = string.Empty;
            string mi = string.Empty;
            string ss = string.Empty;
            try
            {
                // A null subject throws here. The error is logged and strSubject stays empty, so
                // the name is built without it.
                if (((mailMessage.Subject)).ToString().Length > 0)
                {
                    // Trimmed, then each character from this set that is not allowed in file
                    // names, plus tab and line feed, becomes "_". For example, "Re: A/B" becomes
                    // "Re_ A_B".
                    strSubject = ((mailMessage.Subject)).ToString();
                    strSubject = strSubject.Trim();
                    strSubject = strSubject.Replace(':', '_');
                    strSubject = strSubject.Replace('*', '_');
                    strSubject = strSubject.Replace('?', '_');
                    strSubject = strSubject.Replace('>', '_');
                    strSubject = strSubject.Replace('<', '_');
                    strSubject = strSubject.Replace('|', '_');
                    strSubject = strSubject.Replace('\"', '_');
                    strSubject = strSubject.Replace('\\', '_');
                    strSubject = strSubject.Replace('/', '_');
                    strSubject = strSubject.Replace('\t', '_');
                    strSubject = strSubject.Replace('\n', '_');
                }
            }
            catch (Exception ex1)
            {
                string innerMessage1 = string.Format("{0} exception caught", ex1);
                Log.WriteErrorLog(" " + innerMessage1 + " in GetSavingName01 func");
            }

            try
            {
                // The sender text is the From value's ToString(), cleaned with the same character
                // set as the subject. A null From throws, and the sender stays empty.
                if (((mailMessage.From)).ToString().Length > 0)
                {
                    strSender = ((mailMessage.From)).ToString();
                    strSender.Trim();
                    strSender = strSender.Replace(':', '_');
                    strSender = strSender.Replace('*', '_');
                    strSender = strSender.Replace('?', '_');
                    strSender = strSender.Replace('>', '_');
                    strSender = strSender.Replace('<', '_');
                    strSender = strSender.Replace('|', '_');
                    strSender = strSender.Replace('\"', '_');
                    strSender = strSender.Replace('\\', '_');
                    strSender = strSender.Replace('/', '_');
                    strSender = strSender.Replace('\t', '_');
                    strSender = strSender.Replace('\n', '_');
                }
            }
            catch (Exception ex2)
            {
                string innerMessage2 = string.Format("{0} exception caught", ex2);
                Log.WriteErrorLog(" " + innerMessage2 + " in GetSavingName02 func");
            }

            try
            {
                // The MAPI delivery time is used first. If reading it throws, the catch takes the
                // date parts from the MailMessage's Date.
                dd = (mapiMessage.DeliveryTime).Day.ToString();
                mm = (mapiMessage.DeliveryTime).Month.ToString();
                yy = (mapiMessage.DeliveryTime).Year.ToString();
                hh = (mapiMessage.DeliveryTime).Hour.ToString();
                mi = (mapiMessage.DeliveryTime).Minute.ToString();
                ss = (mapiMessage.DeliveryTime).Second.ToString();
            }
            catch (Exception ex3)
            {
                string innerMessage3 = string.Format("{0} exception caught", ex3);

                // This runs inside the catch with no guard of its own. If mailMessage is also
                // null, the exception leaves the method.
                dd = (mailMessage.Date).Day.ToString();
                mm = (mailMessage.Date).Month.ToString();
                yy = (mailMessage.Date).Year.ToString();
                hh = (mailMessage.Date).Hour.ToString();
                mi = (mailMessage.Date).Minute.ToString();
                ss = (mailMessage.Date).Second.ToString();
                Log.WriteErrorLog(" " + innerMessage3 + " in GetSavingName03 func");
            }

            if (SelectedNamingCon == 0)
            {
                // Layout 0 is "subject_day-month-year". For example, subject "Plan" on day 5 of
                // month 3 gives "Plan_5-3-" followed by the year.
                FileName = strSubject + "_" + dd + "-" + mm + "-" + yy;
            }
            else if (SelectedNamingCon == 1)
            {
                FileName = strSender + "_" + strSubject + "_" + yy + "-" + mm + "-" + dd;
            }
            else if (SelectedNamingCon == 2)
            {
                FileName = strSender + "_" + strSubject + "_" + dd + "-" + mm + "-" + yy;
            }
            else if (SelectedNamingCon == 3)
            {
                FileName = dd + "-" + mm + "-" + yy + "_" + strSender + "_" + strSubject;
            }
            else if (SelectedNamingCon == 4)
            {
                // Layout 4 puts the date first, then a space, then hour_minute_second, then sender
                // and subject. For example, 9:07:03 gives "9_7_3".
                FileName = yy + "-" + mm + "-" + dd + " " + hh + "_" + mi + "_" + ss + "_" + strSender + "_" + strSubject;
            }
            else if (SelectedNamingCon == 5)
            {
                // Layouts 5 and 6 join hour and minute with no separator. For example, 14:30 gives
                // "1430" and 9:07 gives "97".
                FileName = yy + "-" + mm + "-" + dd + "-" + hh + mi;
            }
            else if (SelectedNamingCon == 6)
            {
                FileName = strSender + "_" + yy + "-" + mm + "-" + dd + "-" + hh + mi;
            }
            else if (SelectedNamingCon == 7)
            {
                FileName = mm + "-" + dd + "-" + yy + "_" + strSubject + "_" + strSender;
            }
            else if (SelectedNamingCon == 8)
            {
                FileName = yy + "-" + mm + "-" + dd + "_" + strSender + "_" + strSubject;
            }
            else if (SelectedNamingCon == 9)
            {
                // Layout 9 uses only the number passed in by the caller, so that number alone
                // makes the names unique.
                FileName = iFileNo.ToString();
            }
            return FileName;
        }

        /// <summary>
        /// Creates the config folder if needed and then creates or overwrites strFileName inside
        /// it. The file gets a single encrypted header line built from the product name. Any
        /// existing entries in that file are lost.
        /// </summary>
        public void CreateConfigFile(string strFileName)
        {
            try
            {
                if (!Directory.Exists(CONFIGFILEPATH))
                {
                    Directory.CreateDirectory(CONFIGFILEPATH);
                }
                // FileMode.Create truncates an existing file, so calling this on a file that
                // already has entries wipes them.
                FileStream fs = new FileStream(@CONFIGFILEPATH + "/" + @strFileName, FileMode.Create, FileAccess.ReadWrite);
                StreamWriter sw = new StreamWriter(fs);
                string strLine = Security.Encrypt(Constants.PRODUCTNAMEDIR + " config File", Constants.SECURITY_KEY);
                sw.WriteLine(strLine);
                sw.Close();
                fs.Close();
            }
            catch (Exception ex)
            {
                string innerMessage = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + innerMessage + " in CreateConfigFile func");
            }
        }

        /// <summary>
        /// Appends one encrypted line to the file at CONFIGFILENAMEWITHPATH. That path is not built
        /// from a file name here, so it only matches CreateConfigFile's file when the two constants
        /// agree.
        /// </summary>
        public void AddEntryInToConfigFile(string strData)
        {
            try
            {
                // FileMode.Append creates the file if it does not exist. No header line is written
                // in that case.
                FileStream fs = new FileStream(@CONFIGFILENAMEWITHPATH, FileMode.Append, FileAccess.Write);
                StreamWriter sw = new StreamWriter(fs);
                string strLine = Security.Encrypt(strData, Constants.SECURITY_KEY);
                sw.WriteLine(strLine);
                sw.Close();
                fs.Close();
            }
            catch (Exception ex)
            {
                string innerMessage = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + innerMessage + " in AddEntryInToConfigFile func");
            }
        }

        /// <summary>
        /// Returns "1" when the file is missing or reading fails, after showing an alert in the
        /// failure case. Returns an empty string when no line matches. Otherwise it returns the
        /// decrypted line after the first strDataToRead.Length characters.
        /// </summary>
        public string ReadEntryFromConfigFile(string strFileName, string strDataToRead)
        {
            string result = "";
            try
            {
                string configFileFullPath = CONFIGFILEPATH + "/" + strFileName;
                if (!File.Exists(configFileFullPath))
                {
                    return "1";
                }
                StreamReader sr = new StreamReader(new FileStream(configFileFullPath, FileMode.Open, FileAccess.Read));
                string strLineCon;
                while ((strLineCon = sr.ReadLine()) != null)
                {
                    string strLine = Security.Decrypt(strLineCon, Constants.SECURITY_KEY);
                    // Contains matches the key anywhere, but the Substring below skips only as
                    // many characters as the key has, so the key is expected at the start of the
                    // line. For example, "PType:2" with key "PType:" gives "2".
                    if (strLine.Contains(strDataToRead))
                    {
                        result = strLine.Substring((strDataToRead.Length));
                        break;
                    }
                }
            }
            catch (System.Exception ex)
            {
                string innerMessage = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + innerMessage + " in RConfig");
                NSAlert alertCheckProdType = new NSAlert()
                {
                    AlertStyle = NSAlertStyle.Warning,
                    MessageText = "ErrorCode008: Error in reading product config file. ",
                    Icon = NSImage.ImageNamed(NSImageName.Info)
                };
                alertCheckProdType.RunModal();

                result = "1";
            }
            return result;
        }

        /// <summary>
        /// Returns 3 when the config file is missing, after an alert and after showing and enabling
        /// the activation button. Returns 1 or 2 for a matching "PType:" value, 0 when no line has
        /// 1 or 2, and 1 when an exception occurs.
        /// </summary>
        public int CheckProductType()
        {
            int iProdType = 0;

            try
            {
                if (!File.Exists(CONFIGFILENAMEWITHPATH))
                {
                    NSAlert alertCheckProdType = new NSAlert()
                    {
                        AlertStyle = NSAlertStyle.Warning,
                        MessageText = "Product config file is missing. You have to re-activate your product.",
                        Icon = NSImage.ImageNamed(NSImageName.Info)
                    };
                    alertCheckProdType.RunModal();
                    ActLic.Hidden = false;
                    ActLic.Enabled = true;
                    return 3;
                }

                StreamReader sr = new StreamReader(new FileStream(CONFIGFILENAMEWITHPATH, FileMode.Open, FileAccess.Read));
                string strLineCon;
                while ((strLineCon = sr.ReadLine()) != null)
                {
                    string strLine = Security.Decrypt(strLineCon, Constants.SECURITY_KEY);
                    if (strLine.Contains("PType:"))
                    {
                        // Skips the 6 characters of "PType:". Values other than "1" or "2", such
                        // as "3", do not stop the loop, so a later line can still match. If none
                        // does, the result is 0.
                        string strLineVal = strLine.Substring(6);
                        if (strLineVal == "1")
                        {
                            iProdType = 1;
                            break;
                        }
                        else if (strLineVal == "2") // Standard
                        {
                            iProdType = 2;
                            break;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                string innerMessage = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + innerMessage + " in CheckProductType func");
                return (1);
            }
            return iProdType;
        }

        /// <summary>
        /// For the license dialog, this registers a handler that runs when the dialog raises
        /// HideActButton and passes this controller as the presenter. For the about dialog, it only
        /// passes the presenter.
        /// </summary>
        public override void PrepareForSegue(NSStoryboardSegue segue, NSObject sender)
        {
            base.PrepareForSegue(segue, sender);

            switch (segue.Identifier)
            {
                case "LicModalSegue":

                    var licController = segue.DestinationController as MacMBoxExport.ActivateLicDlg;
                    // Each time the segue runs, a new handler is added to the new dialog instance.
                    // The handler reads the config again so the window reflects the newly stored
                    // product type.
                    licController.HideActButton += delegate
                    {
                        ActLic.Hidden = true;

                        // Also stored in Constants.strProdTypeG, so code outside this controller
                        // sees the same product type.
                        strProductType = ReadEntryFromConfigFile(Constants.CONFIGFILE, "PType:");

                        Constants.strProdTypeG = strProductType;

                        // "2" and "3" hide and disable the activation button and set the matching
                        // product title. Any other value, including "1" or an empty string from a
                        // read that found nothing, shows the demo title and enables activation
                        // again.
                        if (strProductType.CompareTo("2") == 0)
                        {
                            ActLic.Enabled = false;
                            ActLic.Hidden = true;
                            SetWindowTitle(Constants.STANDARD_PRODUCTNAME);
                        }
                        else if (strProductType.CompareTo("3") == 0)
                        {
                            ActLic.Enabled = false;
                            ActLic.Hidden = true;
                            SetWindowTitle(Constants.PRO_PRODUCTNAME);
                        }
                        else
                        {
                            ActLic.Enabled = true;
                            ActLic.Hidden = false;
                            SetWindowTitle(Constants.PRODUCTNAMEDEMO);
                        }
                    };
                    licController.Presentor = this;

                    break;

                case "AbtModalSegue":

                    var abtController = segue.DestinationController as MacMBoxExport.AboutUsDlg;
                    abtController.Presentor = this;

                    break;
            }
        }
    }
}
