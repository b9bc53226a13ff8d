/*
 * Turns one mail message into a row of quoted, comma-terminated fields, saves its attachments
 * under a given folder, and gathers addresses not seen before. BuildMessageRecord reads almost
 * every column from the MapiMessage and uses the MailMessage only for the first To address.
 * CollectNewAddresses reads To, Cc and Bcc from the MailMessage and the sender and body from the
 * MapiMessage, with ExtractEmails scanning the body text. The collectedAddresses list persists
 * across calls, so an address reported for one message is suppressed for every later one. Failures
 * are caught close to where they occur, so one bad field, recipient or attachment leaves the rest
 * of the output intact. AppendToLogFile writes lines to the log file and swallows its own errors.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Aspose.Email;
using Aspose.Email.Mapi;
using Aspose.Email.Mime;
using System.Text.RegularExpressions;
using NReco.PdfGenerator;
namespace QuadeRio
{
    public partial class Wizard : System.Windows.Forms.Form
    {
        /// <summary>
        /// Writes exc at the end of the log file, creating the file on first use. Any
        /// exception is swallowed, so callers can log from their own catch blocks without risking a
        /// second throw.
        /// </summary>
        private void AppendToLogFile(string exc)
        {
            try
            {
                System.IO.FileInfo errorLogPath;
                FileStream fs = null;
                // outputFolder is joined to the name by plain concatenation, so the file lands
                // inside that folder only when outputFolder already ends with a directory
                // separator.
                string errLog = outputFolder + App.Resources.StringTable.GetString(29552);
                errorLogPath = new FileInfo(errLog);
                // A missing file is created new; an existing one is opened in Append mode, so
                // earlier entries are kept and the write starts after the last byte.
                if (!(errorLogPath.Exists))
                {
                    fs = errorLogPath.Create();
                }
                else
                    fs = new FileStream(errLog, FileMode.Append);
                // The writer takes over fs, and closing it flushes the buffered line and closes
                // the underlying stream too.
                StreamWriter sw = new StreamWriter((fs));
                sw.WriteLine(exc);
                sw.Close();
            }
            catch
            {
            }
            return;
        }
        /// <summary>
        /// Builds one record of eight fields in this order: delivery time, subject, body, sender,
        /// first To recipient, Cc display text, attachment names, and the folder attachments were
        /// saved to. Each field is written as quote, value, quote, comma. Each field has its own
        /// try block that writes an empty quoted field on failure, so the column count and
        /// positions stay the same even when a property is missing or throws. As a side effect,
        /// attachments are saved under savePath.
        /// </summary>
        private string BuildMessageRecord(MapiMessage mapiMessage, MailMessage eMail, string savePath)
        {
            string res = string.Empty;
            try
            {
                // Values are wrapped in these quote characters without escaping any quotes already
                // inside them; the comma after each field, including the last, separates the
                // columns.
                char colChar = '"';
                char endChar = ',';
                try
                {
                    // The DateTime is formatted with the current culture's default ToString, so
                    // the text of this column depends on the machine's regional settings.
                    System.DateTime oDate = mapiMessage.DeliveryTime;
                    res = res + colChar + oDate + colChar + endChar;
                }
                catch
                {
                    res = res + colChar + colChar + endChar;
                }
                try
                {
                    res = res + colChar + mapiMessage.Subject + colChar + endChar;
                }
                catch
                {
                    res = res + colChar + colChar + endChar;
                }
                try
                {
                    string c = mapiMessage.Body;
                    // Carriage returns are removed so a CRLF body keeps only line feeds inside the
                    // quoted field.
                    c = c.Replace("\r", "");
                    // Bodies longer than 32500 characters are cut: a 40000-character body keeps
                    // indices 0 to 32499 and drops the remaining 7500 characters.
                    if (c.Length > 32500)
                    {
                        c = c.Remove(32500);
                    }
                    res = res + colChar + c + colChar + endChar;
                }
                catch
                {
                    res = res + colChar + colChar + endChar;
                }
                try
                {
                    string c = mapiMessage.SenderEmailAddress;
                    c = c.Replace("\r", "");
                    // Commas become semicolons so a value such as two addresses joined by a comma
                    // stays in one column.
                    c = c.Replace(",", ";");
                    res = res + colChar + c + colChar + endChar;
                }
                catch
                {
                    res = res + colChar + colChar + endChar;
                }
                try
                {
                    string c = string.Empty;
                    try
                    {
                        // Only the first To recipient goes into this column; if reading it throws,
                        // the MAPI display text of all To recipients is used instead, with the
                        // same cleanup applied.
                        c = eMail.To[0].ToString();
                    }
                    catch
                    {
                        c = mapiMessage.DisplayTo;
                    }
                    c = c.Replace("\r", "");
                    c = c.Replace(",", ";");
                    res = res + colChar + c + colChar + endChar;
                }
                catch
                {
                    res = res + colChar + colChar + endChar;
                }
                try
                {
                    string c = mapiMessage.DisplayCc;
                    c = c.Replace("\r", "");
                    c = c.Replace(",", ";");
                    res = res + colChar + c + colChar + endChar;
                }
                catch
                {
                    res = res + colChar + colChar + endChar;
                }
                try
                {
                    string attachList = string.Empty;
                    // Attachment names are joined with a trailing semicolon after each, so two
                    // attachments give "a.pdf;b.doc;" and none gives an empty field.
                    foreach (MapiAttachment attachment in mapiMessage.Attachments)
                    {
                        string attachmentName = string.Empty;
                        // The name is the first non-null of LongFileName, DisplayName and
                        // FileName; if all three are null it stays empty and the attachment is
                        // left out of the list.
                        if (attachment.LongFileName != null)
                            attachmentName = attachment.LongFileName;
                        else if (attachment.DisplayName != null)
                            attachmentName = attachment.DisplayName;
                        else if (attachment.FileName != null)
                            attachmentName = attachment.FileName;
                        if (attachmentName.Length > 0)
                        {
                            attachList = attachList + attachmentName;
                            attachList = attachList + ";";
                        }
                    }
                    res = res + colChar + attachList + colChar + endChar;
                }
                catch
                {
                    res = res + colChar + colChar + endChar;
                }
                try
                {
                    string savedPath = string.Empty;
                    // Second pass over the same attachments, this time writing each one to disk
                    // using the same name choice as above.
                    foreach (MapiAttachment attachment in mapiMessage.Attachments)
                    {
                        string attachmentName = string.Empty;
                        if (attachment.LongFileName != null)
                            attachmentName = attachment.LongFileName;
                        else if (attachment.DisplayName != null)
                            attachmentName = attachment.DisplayName;
                        else if (attachment.FileName != null)
                            attachmentName = attachment.FileName;
                        try
                        {
                            if (attachmentName != null)
                            {
                                // The Attachments folder is created on demand, and only when the
                                // message has at least one attachment to try.
                                string AttachmentSavePath = savePath + @"\Attachments";
                                if (!System.IO.Directory.Exists(AttachmentSavePath))
                                {
                                    System.IO.DirectoryInfo di = System.IO.Directory.CreateDirectory(AttachmentSavePath);
                                }
                                // GetFileName keeps only the last path part, so a name carrying
                                // folder parts such as a parent-directory prefix is reduced to its
                                // bare file name.
                                string attachmentFileName = System.IO.Path.GetFileName(attachmentName);
                                // The folder is normalised to a full path ending in exactly one
                                // separator, so the prefix test below cannot match a sibling
                                // folder whose name merely starts with "Attachments".
                                string attachmentFolder = System.IO.Path.GetFullPath(AttachmentSavePath).TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
                                string attachmentFullPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(AttachmentSavePath, attachmentFileName));
                                // A file is saved only when a non-empty name remains and its
                                // resolved full path sits inside the Attachments folder, compared
                                // case-insensitively as Windows paths are.
                                if (attachmentFileName.Length > 0 && attachmentFullPath.StartsWith(attachmentFolder, StringComparison.OrdinalIgnoreCase))
                                {
                                    attachment.Save(attachmentFullPath);
                                    // The column records the folder, not file names, and becomes
                                    // non-empty only after at least one save succeeded; a failed
                                    // save is skipped silently and the loop moves on.
                                    savedPath = AttachmentSavePath;
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                    res = res + colChar + savedPath + colChar + endChar;
                }
                catch
                {
                    res = res + colChar + colChar + endChar;
                }
            }
            catch
            {
            }
            // Returns whatever fields were built; if the outer block fails partway, the partial
            // string is returned as is.
            return res;
        }
        public List<string> ExtractEmails(string textToScrape)
        {
            // Matches letters, digits, underscore, hyphen and dot, then "@", a domain of the same
            // characters, a dot, and a final run of 2 to 5 letters; the greedy domain backtracks
            // so the last dot is the one before the ending.
            Regex regex = new Regex(@"[a-zA-Z0-9_\-\.]+@[a-zA-Z0-9_\-\.]+\.[a-zA-Z]{2,5}", RegexOptions.IgnoreCase);
            Match match;
            List<string> x = new List<String>();
            for (match = regex.Match(textToScrape); match.Success; match = match.NextMatch())
                if (!x.Contains(match.Value))
                    x.Add(match.Value);
            return x;
        }
        /// <summary>
        /// Returns the addresses added to collectedAddresses by this call, each followed by CRLF,
        /// or an empty string when extractCheckBox is unchecked or nothing is new. Sources are
        /// checked in a fixed order: sender, To, Cc, Bcc, then addresses found in the body text. An
        /// earlier source therefore wins when two of them carry the same person.
        /// </summary>
        private string CollectNewAddresses(MapiMessage mapiMessage, MailMessage eMail, string savePath)
        {
            string res = string.Empty;
            try
            {
                if (extractCheckBox.Checked)
                {
                    // Each newly found address is emitted on its own line with this terminator.
                    string endChar2 = "\r\n";

                    // check the SenderEmailAddress 
                    try
                    {
                        if (IncludeSenderCheck.Checked)
                        {
                            string c = mapiMessage.SenderEmailAddress;
                            c = c.Replace("\r", "");
                            if (c.Length > 0)
                            {
                                string emailFirstName = string.Empty;
                                // The text before the first space is taken as a first word, used
                                // both for the stripping below and as a second duplicate test.
                                int nirstOccured = c.IndexOf(' ');

                                if (nirstOccured != -1)
                                {
                                    emailFirstName = c.Substring(0, nirstOccured);

                                    // When the value contains " <word@domain>" for that first word
                                    // and the fixed domain in the code, that bracketed part is
                                    // removed, so "jdoe <jdoe@domain>" becomes just "jdoe".
                                    string ToReplace = " <" + emailFirstName + "@corp.example>";
                                    if (c.IndexOf(ToReplace, 0, StringComparison.OrdinalIgnoreCase) != -1)
                                        c = c.Replace(ToReplace, "");

                                }

                                bool found = false;
                                for (int i = 0; i < collectedAddresses.Count; i++)
                                {
                                    string compareString = collectedAddresses[i];
                                    if (compareString.IndexOf(c, 0, StringComparison.OrdinalIgnoreCase) != -1)
                                    {
                                        found = true;
                                        break;
                                    }
                                    else if (emailFirstName.Length > 0)
                                    {
                                        // When a first word exists, an entry that merely contains
                                        // that word also counts as a match, so two different
                                        // people sharing a first word are collapsed into whichever
                                        // came first.
                                        if (compareString.IndexOf(emailFirstName, 0, StringComparison.OrdinalIgnoreCase) != -1)
                                        {
                                            found = true;
                                            break;
                                        }
                                    }
                                }
                                if (!found)
                                {
                                    // Adding to the shared list here is what suppresses this
                                    // address for later sources and later messages.
                                    collectedAddresses.Add(c);
                                    res = res + c + endChar2;
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                    // check the To
                    try
                    {
                        if (IncludeToCheck.Checked)
                        {
                            string c = string.Empty;
                            // Every recipient has its own try block, so one entry that fails to
                            // convert or compare does not stop the rest of the list.
                            for (int i = 0; i < eMail.To.Count; i++)
                            {
                                try
                                {

                                    c = eMail.To[i].ToString();
                                    c = c.Replace("\r", "");

                                    if (c.Length > 0)
                                    {
                                        string emailFirstName = string.Empty;
                                        int nirstOccured = c.IndexOf(' ');

                                        if (nirstOccured != -1)
                                        {
                                            emailFirstName = c.Substring(0, nirstOccured);

                                            string ToReplace = " <" + emailFirstName + "@corp.example>";
                                            if (c.IndexOf(ToReplace, 0, StringComparison.OrdinalIgnoreCase) != -1)
                                                c = c.Replace(ToReplace, "");

                                        }

                                        bool found = false;
                                        for (int j = 0; j < collectedAddresses.Count; j++)
                                        {
                                            string compareString = collectedAddresses[j];
                                            if (compareString.IndexOf(c, 0, StringComparison.OrdinalIgnoreCase) != -1)
                                            {
                                                found = true;
                                                break;
                                            }
                                            else if (emailFirstName.Length > 0)
                                                if (compareString.IndexOf(emailFirstName, 0, StringComparison.OrdinalIgnoreCase) != -1)
                                                {
                                                    found = true;
                                                    break;
                                                }
                                        }
                                        if (!found)
                                        {
                                            collectedAddresses.Add(c);
                                            res = res + c + endChar2;
                                        }
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                    // check the CC
                    try
                    {
                        if (IncludeCcCheck.Checked)
                        {
                            string s = string.Empty;
                            // Cc entries go through the same strip, match and add steps as To.
                            for (int i = 0; i < eMail.CC.Count; i++)
                            {
                                try
                                {

                                    s = eMail.CC[i].ToString();
                                    s = s.Replace("\r", "");

                                    if (s.Length > 0)
                                    {
                                        string emailFirstName = string.Empty;
                                        int nirstOccured = s.IndexOf(' ');

                                        if (nirstOccured != -1)
                                        {
                                            emailFirstName = s.Substring(0, nirstOccured);

                                            string ToReplace = " <" + emailFirstName + "@corp.example>";
                                            if (s.IndexOf(ToReplace, 0, StringComparison.OrdinalIgnoreCase) != -1)
                                                s = s.Replace(ToReplace, "");

                                        }


                                        bool found = false;
                                        for (int j = 0; j < collectedAddresses.Count; j++)
                                        {
                                            string compareString = collectedAddresses[j];
                                            if (compareString.IndexOf(s, 0, StringComparison.OrdinalIgnoreCase) != -1)
                                            {
                                                found = true;
                                                break;
                                            }
                                            else if (emailFirstName.Length > 0)
                                                if (compareString.IndexOf(emailFirstName, 0, StringComparison.OrdinalIgnoreCase) != -1)
                                                {
                                                    found = true;
                                                    break;
                                                }
                                        }
                                        if (!found)
                                        {
                                            collectedAddresses.Add(s);
                                            res = res + s + endChar2;
                                        }
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                    // check the BCC
                    try
                    {
                        if (IncludeSubjectCheck.Checked)
                        {
                            string d = string.Empty;
                            // Bcc entries go through the same steps; an empty Bcc list adds
                            // nothing.
                            for (int i = 0; i < eMail.Bcc.Count; i++)
                            {
                                try
                                {

                                    d = eMail.Bcc[i].ToString();
                                    d = d.Replace("\r", "");

                                    if (d.Length > 0)
                                    {
                                        string emailFirstName = string.Empty;
                                        int nirstOccured = d.IndexOf(' ');

                                        if (nirstOccured != -1)
                                        {
                                            emailFirstName = d.Substring(0, nirstOccured);

                                            string ToReplace = " <" + emailFirstName + "@corp.example>";
                                            if (d.IndexOf(ToReplace, 0, StringComparison.OrdinalIgnoreCase) != -1)
                                                d = d.Replace(ToReplace, "");

                                        }

                                        bool found = false;
                                        for (int j = 0; j < collectedAddresses.Count; j++)
                                        {
                                            string compareString = collectedAddresses[j];
                                            if (compareString.IndexOf(d, 0, StringComparison.OrdinalIgnoreCase) != -1)
                                            {
                                                found = true;
                                                break;
                                            }
                                            else if (emailFirstName.Length > 0)
                                                if (compareString.IndexOf(emailFirstName, 0, StringComparison.OrdinalIgnoreCase) != -1)
                                                {
                                                    found = true;
                                                    break;
                                                }
                                        }
                                        if (!found)
                                        {
                                            collectedAddresses.Add(d);
                                            res = res + d + endChar2;
                                        }
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                    // check the Body
                    try
                    {
                        if (IncludeBodyCheck.Checked)
                        {
                            // If the body is null, Replace throws and the outer catch skips the
                            // body source only; the other sources are already done.
                            string c = mapiMessage.Body;
                            c = c.Replace("\r", "");
                            try
                            {
                                // Addresses pulled from the body by the regex contain no spaces,
                                // so the first-word stripping and matching below never apply to
                                // them, and only the substring test decides duplicates.
                                List<string> MailAddressList = ExtractEmails(c);
                                for (int i = 0; i < MailAddressList.Count; i++)
                                {
                                    try
                                    {

                                        string d = MailAddressList[i].ToString();
                                        d = d.Replace("\r", "");

                                        if (d.Length > 0)
                                        {
                                            string emailFirstName = string.Empty;
                                            int nirstOccured = d.IndexOf(' ');

                                            if (nirstOccured != -1)
                                            {
                                                emailFirstName = d.Substring(0, nirstOccured);

                                                string ToReplace = " <" + emailFirstName + "@corp.example>";
                                                if (d.IndexOf(ToReplace, 0, StringComparison.OrdinalIgnoreCase) != -1)
                                                    d = d.Replace(ToReplace, "");

                                            }


                                            bool found = false;
                                            for (int j = 0; j < collectedAddresses.Count; j++)
                                            {
                                                string compareString = collectedAddresses[j];
                                                if (compareString.IndexOf(d, 0, StringComparison.OrdinalIgnoreCase) != -1)
                                                {
                                                    found = true;
                                                    break;
                                                }
                                                else if (emailFirstName.Length > 0)
                                                    if (compareString.IndexOf(emailFirstName, 0, StringComparison.OrdinalIgnoreCase) != -1)
                                                    {
                                                        found = true;
                                                        break;
                                                    }
                                            }
                                            if (!found)
                                            {
                                                collectedAddresses.Add(d);
                                                res = res + d + endChar2;
                                            }
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                    catch
                    {
                    }


                }
            }
            catch
            {
            }
            // Returns only the addresses new to this call; everything collected earlier is kept in
            // collectedAddresses, not in the result.
            return res;
        }
    }
}
