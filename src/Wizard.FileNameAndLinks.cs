/*
 * Builds an export file name for one message. Subject, sender and date-time parts are each read in
 * their own try block, so a field that fails stays empty while the others still fill in. The parts
 * are then joined in the layout chosen by ProviderIndex. The link handlers each pick one target
 * from a chain of form state flags, where the first flag that is set wins, and pass it to
 * Process.Start. Nothing here writes form state; flags and paths are only read.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using App.Resources;

namespace QuadeRio
{
    public partial class Wizard : Form
    {
        /// <summary>
        /// Subject and sender come only from mailMessage. mapiMessage is read only as a fallback
        /// for the date, and index matters only for layout 10.
        /// </summary>
        private string BuildFileName(Aspose.Email.Mapi.MapiMessage mapiMessage, Aspose.Email.MailMessage mailMessage, int index, string folderPath)
        {
            string fileName = string.Empty;
            string subject = string.Empty;
            string sender = string.Empty;
            string day = string.Empty;
            string month = string.Empty;
            string year = string.Empty;
            string hour = string.Empty;
            string minute = string.Empty;
            string second = string.Empty;

            // A null Subject makes ToString throw. The empty catch swallows it and subject stays
            // empty, so a name is still built.
            try
            {
                if (mailMessage.Subject.ToString().Length > 0)
                {
                    subject = mailMessage.Subject.ToString();
                    // Each character in this set becomes an underscore, so "Re: a/b" becomes "Re_
                    // a_b".
                    foreach (char invalid in new[] { ':', '*', '?', '>', '<', '|', '"', '\\', '/', '\t', '\n', '\r' })
                    {
                        subject = subject.Replace(invalid, '_');
                    }
                }
            }
            catch { }

            try
            {
                // Same replacement for the sender text. A null From is handled the same way as a
                // null Subject: sender stays empty.
                if (mailMessage.From.ToString().Length > 0)
                {
                    sender = mailMessage.From.ToString();
                    foreach (char invalid in new[] { ':', '*', '?', '>', '<', '|', '"', '\\', '/', '\t', '\n', '\r' })
                    {
                        sender = sender.Replace(invalid, '_');
                    }
                }
            }
            catch { }

            // If anything in this block throws, all six date parts stay empty, and the joined name
            // then has separators with nothing between them.
            try
            {
                // When the MailMessage date renders as the table string, the MAPI delivery time is
                // used instead. Otherwise the MailMessage date is kept.
                DateTime stamp = mailMessage.Date.ToString() != StringTable.Get(43226)
                    ? mailMessage.Date
                    : mapiMessage.DeliveryTime;
                // One format string from the table is applied to every part except the year, which
                // uses plain ToString.
                string numberFormat = StringTable.Get(57257);
                day = stamp.Day.ToString(numberFormat);
                month = stamp.Month.ToString(numberFormat);
                year = stamp.Year.ToString();
                hour = stamp.Hour.ToString(numberFormat);
                minute = stamp.Minute.ToString(numberFormat);
                second = stamp.Second.ToString(numberFormat);
            }
            catch { }

            string separator = StringTable.Get(9819);
            string dateSeparator = StringTable.Get(25759);
            string dateTimeSeparator = StringTable.Get(7097);

            // ProviderIndex values outside 0 to 10 match no case, so an empty string is returned.
            // Case 9 joins year, month and day with no separator, and cases 5 and 6 join hour and
            // minute directly. Case 4 puts the field separator between hour, minute and second as
            // well as between fields.
            switch (ProviderIndex)
            {
                case 0:
                    fileName = subject + separator + day + dateSeparator + month + dateSeparator + year;
                    break;
                case 1:
                    fileName = sender + separator + subject + separator + year + dateSeparator + month + dateSeparator + day;
                    break;
                case 2:
                    fileName = sender + separator + subject + separator + day + dateSeparator + month + dateSeparator + year;
                    break;
                case 3:
                    fileName = day + dateSeparator + month + dateSeparator + year + separator + sender + separator + subject;
                    break;
                case 4:
                    fileName = year + dateSeparator + month + dateSeparator + day + dateTimeSeparator + hour + separator + minute + separator + second + separator + sender + separator + subject;
                    break;
                case 5:
                    fileName = year + dateSeparator + month + dateSeparator + day + dateSeparator + hour + minute;
                    break;
                case 6:
                    fileName = sender + separator + year + dateSeparator + month + dateSeparator + day + dateSeparator + hour + minute;
                    break;
                case 7:
                    fileName = month + dateSeparator + day + dateSeparator + year + separator + subject + separator + sender;
                    break;
                case 8:
                    fileName = year + dateSeparator + month + dateSeparator + day + separator + sender + separator + subject;
                    break;
                case 9:
                    fileName = year + month + day + separator + subject + separator + sender;
                    break;
                case 10:
                    // Layout 10 ignores all message data and uses only the caller's index.
                    fileName = index.ToString();
                    break;
            }

            return fileName;
        }

        private void HandleLoad(object sender, EventArgs e)
        {
        }

        private void OpenSupportLink(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Flags are tested in a fixed order, and only the first true one decides the target.
            // hasSearchCompleted outranks every other flag and opens the path held in
            // thirdKeyPath.
            if (hasSearchCompleted)
            {
                Process.Start(thirdKeyPath);
            }
            else if (isLocalInstall)
            {
                Process.Start(StringTable.Get(4828));
            }
            else if (isRetryPending)
            {
                Process.Start(StringTable.Get(4915));
            }
            else if (isExportRunning)
            {
                Process.Start(StringTable.Get(4998));
            }
            else if (isSearchActive)
            {
                Process.Start(StringTable.Get(5085));
            }
            else
            {
                Process.Start(new ProcessStartInfo(StringTable.Get(5285)));
            }
        }

        private void OpenSupportLinkQuiet(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Picks the same target by the same flag order as OpenSupportLink, so both chains need
            // the same edits to keep the two links in step.
            if (hasSearchCompleted)
            {
                Process.Start(thirdKeyPath);
            }
            else if (isLocalInstall)
            {
                Process.Start(StringTable.Get(4828));
            }
            else if (isRetryPending)
            {
                Process.Start(StringTable.Get(4915));
            }
            else if (isExportRunning)
            {
                Process.Start(StringTable.Get(4998));
            }
            else if (isSearchActive)
            {
                Process.Start(StringTable.Get(5085));
            }
            else
            {
                Process.Start(new ProcessStartInfo(StringTable.Get(5285)));
            }
        }

        private void OpenContactLink(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The contact link has its own chain. It does not test hasSearchCompleted, and it
            // checks isAuthFlowActive and isDefaultLanguage before falling back to the last entry.
            if (isLocalInstall)
            {
                Process.Start(new ProcessStartInfo(StringTable.Get(5344)));
            }
            else if (isRetryPending)
            {
                Process.Start(new ProcessStartInfo(StringTable.Get(5401)));
            }
            else if (isExportRunning)
            {
                Process.Start(new ProcessStartInfo(StringTable.Get(5464)));
            }
            else if (isSearchActive)
            {
                Process.Start(new ProcessStartInfo(StringTable.Get(5529)));
            }
            else if (isAuthFlowActive)
            {
                Process.Start(new ProcessStartInfo(StringTable.Get(5594)));
            }
            else if (isDefaultLanguage)
            {
                Process.Start(new ProcessStartInfo(StringTable.Get(5651)));
            }
            else
            {
                Process.Start(new ProcessStartInfo(StringTable.Get(5710)));
            }
        }

        private void HandleWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }
    }
}
