/*
 * Rewrites a string, in place through a ref parameter, so that MIME encoded words or ampersand
 * escapes in it become readable characters. A value containing "UTF-8" first has each
 * "=?UTF-8?B?...?=" word Base64-decoded and spliced back into the surrounding text. If an "=" is
 * still present, quoted-printable runs listed in a fixed table are turned into characters, the
 * markers are removed, underscores become spaces when a Q word was present, and every remaining
 * "=" is dropped. A value without "UTF-8" but with "&" goes through a second fixed table of
 * single-character escapes instead. Exceptions are swallowed, so the caller keeps whatever value
 * the string had reached when one stopped the work.
 */
using AppKit;
using System;
using System.Text;
using Aspose.Email.Mapi;
using Microsoft.Identity.Client;
using System.Data.Common;
using Foundation;
using System.Net.Http;
using System.Net.Http.Headers;
using iText.Kernel.Pdf;
using iText.Layout;
using iText.Layout.Element;
using Aspose.Email;
using Aspose.Email.Storage.Mbox;


namespace MacMBoxExport
{
    public partial class ViewController : NSViewController
    {
        /// <summary>
        /// Rewrites the caller's variable and returns nothing; no field is read or written. A null
        /// value makes the first IndexOf throw, the empty outer catch absorbs it and the variable
        /// stays null. Because each step writes straight into the ref variable, an exception part
        /// way through leaves the caller with the partly rewritten value.
        /// </summary>
        void CheckEncodedFolder(ref string strFolderPath)
        {
            try
            {
                // The branch is taken whenever "UTF-8" appears anywhere, in any letter case, not
                // only inside an encoded word. For example "utf-8 a=b" holds no encoded word, so
                // nothing is decoded, but the "=" test below still passes and the value comes out
                // as "utf-8 ab".
                if (strFolderPath.IndexOf("=?UTF-8?Q?", 0, StringComparison.OrdinalIgnoreCase) >= 0 || strFolderPath.IndexOf("UTF-8", 0, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    // Taken from the value before any Base64 word is decoded, so text produced by
                    // the decoding does not affect whether underscores are later turned into
                    // spaces.
                    bool bQWord = strFolderPath.IndexOf("=?UTF-8?Q?", 0, StringComparison.OrdinalIgnoreCase) >= 0;
                    try
                    {
                        // This test and the searches in the loop below ignore case, so a
                        // lower-case "=?utf-8?b?" is decoded too.
                        if (strFolderPath.IndexOf("=?UTF-8?B?", 0, StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            // While this stays empty, the next decoded word is treated as the
                            // first one and its whole prefix is kept, blanks included. A first
                            // word that decodes to nothing therefore leaves the next word on the
                            // same path.
                            string decodedText = "";
                            // Set on each pass to the marker's position in the current, already
                            // shortened value, so positions are relative to what is left and not
                            // to the original string.
                            int index = 0;
                            // Each pass consumes one encoded word from the front of the value.
                            while (strFolderPath.IndexOf("=?UTF-8?B?", 0, StringComparison.OrdinalIgnoreCase) != -1)
                            {
                                // A search from position 0 finds the next word, because every word
                                // already consumed has been cut off the front.
                                index = strFolderPath.IndexOf("=?UTF-8?B?", 0, StringComparison.OrdinalIgnoreCase);
                                if (index != -1)
                                {
                                    // The closing "?=" is searched from the marker onward, so a
                                    // "?=" in the plain text before the word is never taken as its
                                    // end, and the first "?=" after the marker ends the payload.
                                    // This overload compares by the current culture and is
                                    // case-sensitive, unlike the ordinal ignore-case marker
                                    // searches.
                                    int endIndex = strFolderPath.IndexOf("?=", index);
                                    if (endIndex == -1)
                                    {
                                        // With no closing "?=" the loop stops, and the rest of the
                                        // value follows the text decoded so far.
                                        break;
                                    }
                                    // The payload starts 10 characters past the marker, which is
                                    // the marker's length. Example: in "Box =?UTF-8?B?abcd?= end"
                                    // the marker is at 4, the payload starts at 14 and "?=" is at
                                    // 18, so 4 characters are taken. An empty payload
                                    // "=?UTF-8?B??=" gives length 0 and decodes to nothing. For
                                    // "=?UTF-8?B?=" the "?=" found sits at index+9, the length is
                                    // -1 and Substring throws into the inner catch.
                                    string s = strFolderPath.Substring(index + 10, endIndex - (index + 10));
                                    // Text that is not valid Base64 throws FormatException. The
                                    // inner catch then abandons the decoding with the value
                                    // already trimmed to start past the previous word, and the
                                    // quoted-printable replacements below run on that.
                                    byte[] buffer = Convert.FromBase64String(s);
                                    // Encoding.UTF8 puts the replacement character in place of
                                    // invalid bytes rather than throwing, so a bad byte sequence
                                    // does not stop the loop.
                                    s = Encoding.UTF8.GetString(buffer);
                                    // The plain text in front of the word is kept, then the
                                    // decoded word. Only blanks between two encoded words are
                                    // dropped.
                                    if (decodedText == "")
                                    {
                                        // With the example above, decodedText becomes "Box "
                                        // followed by the decoded payload.
                                        decodedText = strFolderPath.Substring(0, index) + s;
                                    }
                                    else
                                    {
                                        // Example: "=?UTF-8?B?aaaa?= =?UTF-8?B?bbbb?=" leaves "
                                        // =?UTF-8?B?bbbb?=" after the first pass. Its prefix " "
                                        // trims to empty, so the two decoded words join directly.
                                        // A prefix such as " - " is kept as it stands, spaces
                                        // included, because only the test trims and the appended
                                        // text does not.
                                        decodedText = decodedText + (strFolderPath.Substring(0, index).Trim() == "" ? "" : strFolderPath.Substring(0, index)) + s;
                                    }
                                    // Keeping the value past "?=" moves past this word, so the
                                    // next search finds the following one. Every pass shortens
                                    // the front and the loop ends.
                                    strFolderPath = strFolderPath.Substring(endIndex + 2);
                                }
                            }
                            // Once any encoded word has decoded, the value becomes the decoded
                            // text followed by whatever comes after the last word. If the first
                            // word had no "?=", nothing was trimmed and the value stays as it
                            // came in.
                            if (decodedText.Length > 0)
                            {
                                // In the running example the remainder is " end", so the result is
                                // "Box ", the decoded payload, then " end".
                                strFolderPath = decodedText + strFolderPath;
                            }
                        }
                    }
                    catch
                    {
                    }
                    // The quoted-printable cleanup needs an "=" to act on. A value that has
                    // "UTF-8" but no "=" left after decoding is returned as it stands, underscores
                    // included. Base64-decoded text takes part in everything below just like the
                    // plain text around it.
                    if (strFolderPath.IndexOf("=", 0) >= 0)
                    {
                        // Each entry replaces one run of the form =XX=YY with the character
                        // written beside it. Replace here is ordinal and case-sensitive, so
                        // lower-case hex such as "=c3=a9" matches nothing, and after the final "="
                        // removal it is left as the letters "c3a9". A run missing from the table
                        // ends up the same way: "=E2=82=AC" becomes "E282AC". An entry with an
                        // empty target, like this first one, deletes its run.
                        strFolderPath = strFolderPath.Replace("=C2=A0", "");
                        strFolderPath = strFolderPath.Replace("=C2=A1", "¡");
                        strFolderPath = strFolderPath.Replace("=C2=A2", "¢");
                        strFolderPath = strFolderPath.Replace("=C2=A3", "£");
                        strFolderPath = strFolderPath.Replace("=C2=A4", "¤");
                        strFolderPath = strFolderPath.Replace("=C2=A5", "¥");
                        strFolderPath = strFolderPath.Replace("=C2=A6", "¦");
                        strFolderPath = strFolderPath.Replace("=C2=A7", "§");
                        strFolderPath = strFolderPath.Replace("=C2=A8", "¨");
                        strFolderPath = strFolderPath.Replace("=C2=A9", "©");
                        strFolderPath = strFolderPath.Replace("=C2=AA", "ª");
                        strFolderPath = strFolderPath.Replace("=C2=AB", "«");
                        strFolderPath = strFolderPath.Replace("=C2=AC", "¬");
                        strFolderPath = strFolderPath.Replace("=C2=AD", "");
                        strFolderPath = strFolderPath.Replace("=C2=AE", "®");
                        strFolderPath = strFolderPath.Replace("=C2=AF", "¯");
                        strFolderPath = strFolderPath.Replace("=C2=B0", "°");
                        strFolderPath = strFolderPath.Replace("=C2=B1", "±");
                        strFolderPath = strFolderPath.Replace("=C2=B2", "²");
                        strFolderPath = strFolderPath.Replace("=C2=B3", "³");
                        strFolderPath = strFolderPath.Replace("=C2=B4", "´");
                        strFolderPath = strFolderPath.Replace("=C2=B5", "µ");
                        strFolderPath = strFolderPath.Replace("=C2=B6", "¶");
                        strFolderPath = strFolderPath.Replace("=C2=B7", "·");
                        strFolderPath = strFolderPath.Replace("=C2=B8", "¸");
                        strFolderPath = strFolderPath.Replace("=C2=B9", "¹");
                        strFolderPath = strFolderPath.Replace("=C2=BA", "º");
                        strFolderPath = strFolderPath.Replace("=C2=BB", "»");
                        strFolderPath = strFolderPath.Replace("=C2=BC", "¼");
                        strFolderPath = strFolderPath.Replace("=C2=BD", "½");
                        strFolderPath = strFolderPath.Replace("=C2=BE", "¾");
                        strFolderPath = strFolderPath.Replace("=C2=BF", "¿");
                        strFolderPath = strFolderPath.Replace("=C3=80", "À");
                        strFolderPath = strFolderPath.Replace("=C3=81", "Á");
                        strFolderPath = strFolderPath.Replace("=C3=82", "Â");
                        strFolderPath = strFolderPath.Replace("=C3=83", "Ã");
                        strFolderPath = strFolderPath.Replace("=C3=84", "Ä");
                        strFolderPath = strFolderPath.Replace("=C3=85", "Å");
                        strFolderPath = strFolderPath.Replace("=C3=86", "Æ");
                        strFolderPath = strFolderPath.Replace("=C3=87", "Ç");
                        strFolderPath = strFolderPath.Replace("=C3=88", "È");
                        strFolderPath = strFolderPath.Replace("=C3=89", "É");
                        strFolderPath = strFolderPath.Replace("=C3=8A", "Ê");
                        strFolderPath = strFolderPath.Replace("=C3=8B", "Ë");
                        strFolderPath = strFolderPath.Replace("=C3=8C", "Ì");
                        strFolderPath = strFolderPath.Replace("=C3=8D", "Í");
                        strFolderPath = strFolderPath.Replace("=C3=8E", "Î");
                        strFolderPath = strFolderPath.Replace("=C3=8F", "Ï");
                        strFolderPath = strFolderPath.Replace("=C3=90", "Ð");
                        strFolderPath = strFolderPath.Replace("=C3=91", "Ñ");
                        strFolderPath = strFolderPath.Replace("=C3=92", "Ò");
                        strFolderPath = strFolderPath.Replace("=C3=93", "Ó");
                        strFolderPath = strFolderPath.Replace("=C3=94", "Ô");
                        strFolderPath = strFolderPath.Replace("=C3=95", "Õ");
                        strFolderPath = strFolderPath.Replace("=C3=96", "Ö");
                        // This entry deletes its run. A deletion joins the text on both sides, so
                        // the neighbours can form a run that a later entry replaces.
                        // "=C3=C3=97=A9" loses its middle run here, and the "=C3=A9" left over is
                        // then handled by the later entry for it.
                        strFolderPath = strFolderPath.Replace("=C3=97", "");
                        strFolderPath = strFolderPath.Replace("=C3=98", "Ø");
                        strFolderPath = strFolderPath.Replace("=C3=99", "Ù");
                        strFolderPath = strFolderPath.Replace("=C3=9A", "Ú");
                        strFolderPath = strFolderPath.Replace("=C3=9B", "Û");
                        strFolderPath = strFolderPath.Replace("=C3=9C", "Ü");
                        strFolderPath = strFolderPath.Replace("=C3=9D", "Ý");
                        strFolderPath = strFolderPath.Replace("=C3=9E", "Þ");
                        strFolderPath = strFolderPath.Replace("=C3=9F", "ß");
                        strFolderPath = strFolderPath.Replace("=C3=A0", "à");
                        strFolderPath = strFolderPath.Replace("=C3=A1", "á");
                        strFolderPath = strFolderPath.Replace("=C3=A2", "â");
                        strFolderPath = strFolderPath.Replace("=C3=A3", "ã");
                        strFolderPath = strFolderPath.Replace("=C3=A4", "ä");
                        strFolderPath = strFolderPath.Replace("=C3=A5", "å");
                        strFolderPath = strFolderPath.Replace("=C3=A6", "æ");
                        strFolderPath = strFolderPath.Replace("=C3=A7", "ç");
                        strFolderPath = strFolderPath.Replace("=C3=A8", "è");
                        strFolderPath = strFolderPath.Replace("=C3=A9", "é");
                        strFolderPath = strFolderPath.Replace("=C3=AA", "ê");
                        strFolderPath = strFolderPath.Replace("=C3=AB", "ë");
                        strFolderPath = strFolderPath.Replace("=C3=AC", "ì");
                        strFolderPath = strFolderPath.Replace("=C3=AD", "í");
                        strFolderPath = strFolderPath.Replace("=C3=AE", "î");
                        strFolderPath = strFolderPath.Replace("=C3=AF", "ï");
                        strFolderPath = strFolderPath.Replace("=C3=B0", "ð");
                        strFolderPath = strFolderPath.Replace("=C3=B1", "ñ");
                        strFolderPath = strFolderPath.Replace("=C3=B2", "ò");
                        strFolderPath = strFolderPath.Replace("=C3=B3", "ó");
                        strFolderPath = strFolderPath.Replace("=C3=B4", "ô");
                        strFolderPath = strFolderPath.Replace("=C3=B5", "õ");
                        strFolderPath = strFolderPath.Replace("=C3=B6", "ö");
                        strFolderPath = strFolderPath.Replace("=C3=B7", "÷");
                        strFolderPath = strFolderPath.Replace("=C3=B8", "ø");
                        strFolderPath = strFolderPath.Replace("=C3=B9", "ù");
                        strFolderPath = strFolderPath.Replace("=C3=BA", "ú");
                        strFolderPath = strFolderPath.Replace("=C3=BB", "û");
                        strFolderPath = strFolderPath.Replace("=C3=BC", "ü");
                        strFolderPath = strFolderPath.Replace("=C3=BD", "ý");
                        strFolderPath = strFolderPath.Replace("=C3=BE", "þ");
                        strFolderPath = strFolderPath.Replace("=C3=BF", "ÿ");
                        // From here the table moves on to runs starting with =C4, and further down
                        // to =C5, with the same two-pair pattern and the same case-sensitive
                        // match.
                        strFolderPath = strFolderPath.Replace("=C4=80", "Ā");
                        strFolderPath = strFolderPath.Replace("=C4=81", "ā");
                        strFolderPath = strFolderPath.Replace("=C4=82", "Ă");
                        strFolderPath = strFolderPath.Replace("=C4=83", "ă");
                        strFolderPath = strFolderPath.Replace("=C4=84", "Ą");
                        strFolderPath = strFolderPath.Replace("=C4=85", "ą");
                        strFolderPath = strFolderPath.Replace("=C4=86", "Ć");
                        strFolderPath = strFolderPath.Replace("=C4=87", "ć");
                        strFolderPath = strFolderPath.Replace("=C4=88", "Ĉ");
                        strFolderPath = strFolderPath.Replace("=C4=89", "ĉ");
                        strFolderPath = strFolderPath.Replace("=C4=8A", "Ċ");
                        strFolderPath = strFolderPath.Replace("=C4=8B", "ċ");
                        strFolderPath = strFolderPath.Replace("=C4=8C", "Č");
                        strFolderPath = strFolderPath.Replace("=C4=8D", "č");
                        strFolderPath = strFolderPath.Replace("=C4=8E", "Ď");
                        strFolderPath = strFolderPath.Replace("=C4=8F", "ď");
                        strFolderPath = strFolderPath.Replace("=C4=90", "Đ");
                        strFolderPath = strFolderPath.Replace("=C4=91", "đ");
                        strFolderPath = strFolderPath.Replace("=C4=92", "Ē");
                        strFolderPath = strFolderPath.Replace("=C4=93", "ē");
                        strFolderPath = strFolderPath.Replace("=C4=94", "Ĕ");
                        strFolderPath = strFolderPath.Replace("=C4=95", "ĕ");
                        strFolderPath = strFolderPath.Replace("=C4=96", "Ė");
                        strFolderPath = strFolderPath.Replace("=C4=97", "ė");
                        strFolderPath = strFolderPath.Replace("=C4=98", "Ę");
                        strFolderPath = strFolderPath.Replace("=C4=99", "ę");
                        strFolderPath = strFolderPath.Replace("=C4=9A", "Ě");
                        strFolderPath = strFolderPath.Replace("=C4=9B", "ě");
                        strFolderPath = strFolderPath.Replace("=C4=9C", "Ĝ");
                        strFolderPath = strFolderPath.Replace("=C4=9D", "ĝ");
                        strFolderPath = strFolderPath.Replace("=C4=9E", "Ğ");
                        strFolderPath = strFolderPath.Replace("=C4=9F", "ğ");
                        strFolderPath = strFolderPath.Replace("=C4=A0", "Ġ");
                        strFolderPath = strFolderPath.Replace("=C4=A1", "ġ");
                        strFolderPath = strFolderPath.Replace("=C4=A2", "Ģ");
                        strFolderPath = strFolderPath.Replace("=C4=A3", "ģ");
                        strFolderPath = strFolderPath.Replace("=C4=A4", "Ĥ");
                        strFolderPath = strFolderPath.Replace("=C4=A5", "ĥ");
                        strFolderPath = strFolderPath.Replace("=C4=A6", "Ħ");
                        strFolderPath = strFolderPath.Replace("=C4=A7", "ħ");
                        strFolderPath = strFolderPath.Replace("=C4=A8", "Ĩ");
                        strFolderPath = strFolderPath.Replace("=C4=A9", "ĩ");
                        strFolderPath = strFolderPath.Replace("=C4=AA", "Ī");
                        strFolderPath = strFolderPath.Replace("=C4=AB", "ī");
                        strFolderPath = strFolderPath.Replace("=C4=AC", "Ĭ");
                        strFolderPath = strFolderPath.Replace("=C4=AD", "ĭ");
                        strFolderPath = strFolderPath.Replace("=C4=AE", "Į");
                        strFolderPath = strFolderPath.Replace("=C4=AF", "į");
                        strFolderPath = strFolderPath.Replace("=C4=B0", "İ");
                        strFolderPath = strFolderPath.Replace("=C4=B1", "ı");
                        strFolderPath = strFolderPath.Replace("=C4=B2", "Ĳ");
                        strFolderPath = strFolderPath.Replace("=C4=B3", "ĳ");
                        strFolderPath = strFolderPath.Replace("=C4=B4", "Ĵ");
                        strFolderPath = strFolderPath.Replace("=C4=B5", "ĵ");
                        strFolderPath = strFolderPath.Replace("=C4=B6", "Ķ");
                        strFolderPath = strFolderPath.Replace("=C4=B7", "ķ");
                        strFolderPath = strFolderPath.Replace("=C4=B8", "ĸ");
                        strFolderPath = strFolderPath.Replace("=C4=B9", "Ĺ");
                        strFolderPath = strFolderPath.Replace("=C4=BA", "ĺ");
                        strFolderPath = strFolderPath.Replace("=C4=BB", "Ļ");
                        strFolderPath = strFolderPath.Replace("=C4=BC", "ļ");
                        strFolderPath = strFolderPath.Replace("=C4=BD", "Ľ");
                        strFolderPath = strFolderPath.Replace("=C4=BE", "ľ");
                        strFolderPath = strFolderPath.Replace("=C4=BF", "Ŀ");
                        strFolderPath = strFolderPath.Replace("=C5=80", "ŀ");
                        strFolderPath = strFolderPath.Replace("=C5=81", "Ł");
                        strFolderPath = strFolderPath.Replace("=C5=82", "ł");
                        strFolderPath = strFolderPath.Replace("=C5=83", "Ń");
                        strFolderPath = strFolderPath.Replace("=C5=84", "ń");
                        strFolderPath = strFolderPath.Replace("=C5=85", "Ņ");
                        strFolderPath = strFolderPath.Replace("=C5=86", "ņ");
                        strFolderPath = strFolderPath.Replace("=C5=87", "Ň");
                        strFolderPath = strFolderPath.Replace("=C5=88", "ň");
                        strFolderPath = strFolderPath.Replace("=C5=89", "ŉ");
                        strFolderPath = strFolderPath.Replace("=C5=8A", "Ŋ");
                        strFolderPath = strFolderPath.Replace("=C5=8B", "ŋ");
                        strFolderPath = strFolderPath.Replace("=C5=8C", "Ō");
                        strFolderPath = strFolderPath.Replace("=C5=8D", "ō");
                        strFolderPath = strFolderPath.Replace("=C5=8E", "Ŏ");
                        strFolderPath = strFolderPath.Replace("=C5=8F", "ŏ");
                        strFolderPath = strFolderPath.Replace("=C5=90", "Ő");
                        strFolderPath = strFolderPath.Replace("=C5=91", "ő");
                        strFolderPath = strFolderPath.Replace("=C5=92", "Œ");
                        strFolderPath = strFolderPath.Replace("=C5=93", "œ");
                        strFolderPath = strFolderPath.Replace("=C5=94", "Ŕ");
                        strFolderPath = strFolderPath.Replace("=C5=95", "ŕ");
                        strFolderPath = strFolderPath.Replace("=C5=96", "Ŗ");
                        strFolderPath = strFolderPath.Replace("=C5=97", "ŗ");
                        strFolderPath = strFolderPath.Replace("=C5=98", "Ř");
                        strFolderPath = strFolderPath.Replace("=C5=99", "ř");
                        strFolderPath = strFolderPath.Replace("=C5=9A", "Ś");
                        strFolderPath = strFolderPath.Replace("=C5=9B", "ś");
                        strFolderPath = strFolderPath.Replace("=C5=9C", "Ŝ");
                        strFolderPath = strFolderPath.Replace("=C5=9D", "ŝ");
                        strFolderPath = strFolderPath.Replace("=C5=9E", "Ş");
                        strFolderPath = strFolderPath.Replace("=C5=9F", "ş");
                        strFolderPath = strFolderPath.Replace("=C5=A0", "Š");
                        strFolderPath = strFolderPath.Replace("=C5=A1", "š");
                        strFolderPath = strFolderPath.Replace("=C5=A2", "Ţ");
                        strFolderPath = strFolderPath.Replace("=C5=A3", "ţ");
                        strFolderPath = strFolderPath.Replace("=C5=A4", "Ť");
                        strFolderPath = strFolderPath.Replace("=C5=A5", "ť");
                        strFolderPath = strFolderPath.Replace("=C5=A6", "Ŧ");
                        strFolderPath = strFolderPath.Replace("=C5=A7", "ŧ");
                        strFolderPath = strFolderPath.Replace("=C5=A8", "Ũ");
                        strFolderPath = strFolderPath.Replace("=C5=A9", "ũ");
                        strFolderPath = strFolderPath.Replace("=C5=AA", "Ū");
                        strFolderPath = strFolderPath.Replace("=C5=AB", "ū");
                        strFolderPath = strFolderPath.Replace("=C5=AC", "Ŭ");
                        strFolderPath = strFolderPath.Replace("=C5=AD", "ŭ");
                        strFolderPath = strFolderPath.Replace("=C5=AE", "Ů");
                        strFolderPath = strFolderPath.Replace("=C5=AF", "ů");
                        strFolderPath = strFolderPath.Replace("=C5=B0", "Ű");
                        strFolderPath = strFolderPath.Replace("=C5=B1", "ű");
                        strFolderPath = strFolderPath.Replace("=C5=B2", "Ų");
                        strFolderPath = strFolderPath.Replace("=C5=B3", "ų");
                        strFolderPath = strFolderPath.Replace("=C5=B4", "Ŵ");
                        strFolderPath = strFolderPath.Replace("=C5=B5", "ŵ");
                        strFolderPath = strFolderPath.Replace("=C5=B6", "Ŷ");
                        strFolderPath = strFolderPath.Replace("=C5=B7", "ŷ");
                        strFolderPath = strFolderPath.Replace("=C5=B8", "Ÿ");
                        strFolderPath = strFolderPath.Replace("=C5=B9", "Ź");
                        strFolderPath = strFolderPath.Replace("=C5=BA", "ź");
                        strFolderPath = strFolderPath.Replace("=C5=BB", "Ż");
                        strFolderPath = strFolderPath.Replace("=C5=BC", "ż");
                        strFolderPath = strFolderPath.Replace("=C5=BD", "Ž");
                        strFolderPath = strFolderPath.Replace("=C5=BE", "ž");
                        strFolderPath = strFolderPath.Replace("=C5=BF", "ſ");
                        // This is the only three-pair entry and it comes after all the two-pair
                        // ones. None of those begins with =E2 or =80, so none of them can consume
                        // part of this run first.
                        strFolderPath = strFolderPath.Replace("=E2=80=93", "–");
                        // This removes the marker in any case. Its leading "=" goes at the final
                        // step.
                        strFolderPath = strFolderPath.Replace("?UTF-8?Q?", "", StringComparison.OrdinalIgnoreCase);
                        // Removes the "?=" closing each encoded word. A literal question mark in the
                        // name stays.
                        strFolderPath = strFolderPath.Replace("?=", "");
                        // An underscore stands for a space only in a quoted-printable word, so it is
                        // turned into one only when the name held such a word.
                        if (bQWord)
                            strFolderPath = strFolderPath.Replace("_", " ");
                        // The last step strips every remaining "=". That includes the leading "="
                        // of each marker, any "=" in the plain text or the decoded text, and the
                        // "=" signs of unmatched runs. Example: "=?UTF-8?Q?a_b?=" becomes "=a_b"
                        // after the marker and "?=" removals, then "=a b" because bQWord is set,
                        // and finally "a b" here. Underscores anywhere in the value,
                        // Base64-decoded text included, were already turned into spaces when
                        // bQWord was set.
                        strFolderPath = strFolderPath.Replace("=", "");
                    }
                }
                else if (strFolderPath.IndexOf("&", 0) >= 0)
                {
                    // Reached only when the name has no "UTF-8" text and has an "&". Each entry is a
                    // literal escape holding one UTF-16 unit, so a run encoding several characters
                    // matches none and is kept unchanged. Replace is ordinal and case-sensitive,
                    // so the payload letters must match exactly.
                    strFolderPath = strFolderPath.Replace("&ANA-", "Ð");
                    // Every entry has the shape "&", a short payload, then "-". A value that has
                    // "&" but no listed escape is left unchanged: "A&B" and "&-" match nothing.
                    strFolderPath = strFolderPath.Replace("&ANE-", "Ñ");
                    strFolderPath = strFolderPath.Replace("&ANI-", "Ò");
                    strFolderPath = strFolderPath.Replace("&ANM-", "Ó");
                    strFolderPath = strFolderPath.Replace("&ANQ-", "Ô");
                    strFolderPath = strFolderPath.Replace("&ANU-", "Õ");
                    strFolderPath = strFolderPath.Replace("&ANY-", "Ö");
                    strFolderPath = strFolderPath.Replace("&ANg-", "Ø");
                    strFolderPath = strFolderPath.Replace("&ANk-", "Ù");
                    strFolderPath = strFolderPath.Replace("&ANo-", "Ú");
                    strFolderPath = strFolderPath.Replace("&ANs-", "Û");
                    strFolderPath = strFolderPath.Replace("&ANw-", "Ü");
                    strFolderPath = strFolderPath.Replace("&AN8-", "ß");
                    strFolderPath = strFolderPath.Replace("&AOA-", "à");
                    strFolderPath = strFolderPath.Replace("&AOE-", "á");
                    strFolderPath = strFolderPath.Replace("&AOI-", "â");
                    strFolderPath = strFolderPath.Replace("&AOM-", "ã");
                    strFolderPath = strFolderPath.Replace("&AOQ-", "ä");
                    strFolderPath = strFolderPath.Replace("&AOU-", "å");
                    strFolderPath = strFolderPath.Replace("&AOY-", "æ");
                    strFolderPath = strFolderPath.Replace("&AOc-", "ç");
                    strFolderPath = strFolderPath.Replace("&AOg-", "è");
                    strFolderPath = strFolderPath.Replace("&AMk-", "É");
                    strFolderPath = strFolderPath.Replace("&AOk-", "é");
                    strFolderPath = strFolderPath.Replace("&AOo-", "ê");
                    strFolderPath = strFolderPath.Replace("&AOs-", "ë");
                    strFolderPath = strFolderPath.Replace("&AOw-", "ì");
                    strFolderPath = strFolderPath.Replace("&AO0-", "í");
                    strFolderPath = strFolderPath.Replace("&AO4-", "î");
                    strFolderPath = strFolderPath.Replace("&AO8-", "ï");
                    strFolderPath = strFolderPath.Replace("&APA-", "ð");
                    strFolderPath = strFolderPath.Replace("&APE-", "ñ");
                    strFolderPath = strFolderPath.Replace("&API-", "ò");
                    strFolderPath = strFolderPath.Replace("&APM-", "ó");
                    strFolderPath = strFolderPath.Replace("&APQ-", "ô");
                    strFolderPath = strFolderPath.Replace("&APU-", "õ");
                    strFolderPath = strFolderPath.Replace("&APY-", "ö");
                    strFolderPath = strFolderPath.Replace("&APc-", "÷");
                    strFolderPath = strFolderPath.Replace("&APg-", "ø");
                    strFolderPath = strFolderPath.Replace("&APk-", "ù");
                    strFolderPath = strFolderPath.Replace("&APo-", "ú");
                    strFolderPath = strFolderPath.Replace("&APs-", "û");
                    strFolderPath = strFolderPath.Replace("&APw-", "ü");
                    strFolderPath = strFolderPath.Replace("&AP8-", "ÿ");
                    // The entries from here map escapes to symbols, where the earlier ones
                    // produced letters.
                    strFolderPath = strFolderPath.Replace("&AKE-", "¡");
                    strFolderPath = strFolderPath.Replace("&AKI-", "¢");
                    strFolderPath = strFolderPath.Replace("&AKM-", "£");
                    strFolderPath = strFolderPath.Replace("&AKU-", "¥");
                    strFolderPath = strFolderPath.Replace("&AKc-", "§");
                    strFolderPath = strFolderPath.Replace("&AKg-", "¨");
                    strFolderPath = strFolderPath.Replace("&AKk-", "©");
                    strFolderPath = strFolderPath.Replace("&AKo-", "ª");
                    strFolderPath = strFolderPath.Replace("&AKs-", "«");
                    strFolderPath = strFolderPath.Replace("&AKw-", "¬");
                    strFolderPath = strFolderPath.Replace("&AK0-", "-");
                    strFolderPath = strFolderPath.Replace("&AK4-", "®");
                    strFolderPath = strFolderPath.Replace("&AK8-", "¯");
                    strFolderPath = strFolderPath.Replace("&ALA-", "°");
                    strFolderPath = strFolderPath.Replace("&ALE-", "±");
                    strFolderPath = strFolderPath.Replace("&ALQ-", "´");
                    strFolderPath = strFolderPath.Replace("&ALU-", "µ");
                    strFolderPath = strFolderPath.Replace("&ALY-", "¶");
                    strFolderPath = strFolderPath.Replace("&ALc-", "·");
                    strFolderPath = strFolderPath.Replace("&ALg-", "¸");
                    strFolderPath = strFolderPath.Replace("&ALo-", "º");
                    strFolderPath = strFolderPath.Replace("&ALs-", "»");
                    strFolderPath = strFolderPath.Replace("&AL0-", "½");
                    strFolderPath = strFolderPath.Replace("&AL8-", "¿");
                    // These map escapes to plain ASCII punctuation, so the result can contain
                    // characters such as "\", "|", "<" or "*" that were not visible in the value
                    // before.
                    strFolderPath = strFolderPath.Replace("&AFs-", "[");
                    // The verbatim literal holds a single backslash.
                    strFolderPath = strFolderPath.Replace("&AFw-", @"\");
                    strFolderPath = strFolderPath.Replace("&AF0-", "]");
                    strFolderPath = strFolderPath.Replace("&AF4-", "^");
                    strFolderPath = strFolderPath.Replace("&AF8-", "_");
                    strFolderPath = strFolderPath.Replace("&AGA-", "`");
                    strFolderPath = strFolderPath.Replace("&ACE-", "!");
                    strFolderPath = strFolderPath.Replace("&ACI-", "\"");
                    strFolderPath = strFolderPath.Replace("&ACM-", "#");
                    strFolderPath = strFolderPath.Replace("&ACQ-", "$");
                    strFolderPath = strFolderPath.Replace("&ACU-", "%");
                    // The "&" produced here can start a new match, but only for entries that run
                    // after this one. "&ACY-AD0-" becomes "&AD0-" here and then "=" a few entries
                    // later.
                    strFolderPath = strFolderPath.Replace("&ACY-", "&");
                    strFolderPath = strFolderPath.Replace("&ACo-", "*");
                    strFolderPath = strFolderPath.Replace("&ADs-", ";");
                    strFolderPath = strFolderPath.Replace("&ADw-", "<");
                    // This branch has no "=" removal step, so the "=" produced here stays in the
                    // result.
                    strFolderPath = strFolderPath.Replace("&AD0-", "=");
                    strFolderPath = strFolderPath.Replace("&AD4-", ">");
                    strFolderPath = strFolderPath.Replace("&AHs-", "{");
                    strFolderPath = strFolderPath.Replace("&AHw-", "|");
                    strFolderPath = strFolderPath.Replace("&AH0-", "}");
                    strFolderPath = strFolderPath.Replace("&AH4-", "~");
                    strFolderPath = strFolderPath.Replace("&AX4-", "ž");
                    // The payload letters are case-sensitive, as elsewhere in this table. "&AQ0-"
                    // and "&AQw-" are separate entries that yield different letters.
                    strFolderPath = strFolderPath.Replace("&AQ0-", "č");
                    strFolderPath = strFolderPath.Replace("&AME-", "Á");
                    strFolderPath = strFolderPath.Replace("&AQw-", "Č");
                    strFolderPath = strFolderPath.Replace("&AQ4-", "Ď");
                    strFolderPath = strFolderPath.Replace("&AQ8-", "ď");
                    strFolderPath = strFolderPath.Replace("&ARo-", "Ě");
                    strFolderPath = strFolderPath.Replace("&ARs-", "ě");
                    strFolderPath = strFolderPath.Replace("&AM0-", "Í");
                    strFolderPath = strFolderPath.Replace("&AO0-", "í");
                    strFolderPath = strFolderPath.Replace("&AUc-", "Ň");
                    strFolderPath = strFolderPath.Replace("&AUg-", "ň");
                    strFolderPath = strFolderPath.Replace("&AVg-", "Ř");
                    strFolderPath = strFolderPath.Replace("&AVk-", "ř");
                    strFolderPath = strFolderPath.Replace("&AWA-", "Š");
                    strFolderPath = strFolderPath.Replace("&AWE-", "š");
                    strFolderPath = strFolderPath.Replace("&AWQ-", "Ť");
                    strFolderPath = strFolderPath.Replace("&AWU-", "ť");
                    strFolderPath = strFolderPath.Replace("&AW4-", "Ů");
                    strFolderPath = strFolderPath.Replace("&AW8-", "ů");
                    strFolderPath = strFolderPath.Replace("&AN0-", "Ý");
                    strFolderPath = strFolderPath.Replace("&AP0-", "ý");
                    strFolderPath = strFolderPath.Replace("&AX4-", "ž");
                }
            }
            catch
            {
            }
        }
    }
}
