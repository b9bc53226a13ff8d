/*
 * Decides whether each scanned message passes the user's filters, and after a scan packs the
 * result folders into zip archives and reports where they went. Three filter methods build
 * subject, sender, recipient and date values. The first reads them from a Chilkat message. The
 * other two read them from a POP3 or IMAP message info, or from a MailBee message that takes
 * priority when it is not null. Each method tests every enabled criterion against the text boxes
 * and date pickers on the form. A message passes only when no criterion is enabled, or when every
 * enabled one matches. CompressAndReport reads the same form state plus flags set elsewhere in the
 * wizard, zips either every Scan_Results_at_* folder or the whole chosen folder, deletes what it
 * zipped, writes log lines, resets the form, shows one or two message boxes and opens the results
 * in Explorer.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Text;
using System.Resources;
using System.Linq;
using System.Diagnostics;
using System.Collections.Concurrent;

using App.Resources;
using Aspose.Email.Clients;
using Aspose.Email.Clients.Pop3;
using Aspose.Email.Clients.Imap;
using Microsoft.Win32;
using MailBee.Security;
using Aspose.Email;
using Aspose.Email.Storage.Pst;
using Aspose.Email.Clients.Exchange.WebService;
using Microsoft.Identity.Client;
using System.Net.Mail;
using MailBee.Mime;
namespace QuadeRio
    {/// <summary>
     /// This class provides user interface and services to find and remove duplicate emails from different file formats and email servers.
     /// </summary>
    public partial class Wizard : System.Windows.Forms.Form
        {
        #region Private Variables_____________________________________________________________
        /// <summary>
        /// Together with SingleFileOptionCheckBox being both checked and visible, this selects
        /// per-folder zipping in CompressAndReport: each Scan_Results_at_* subfolder of the chosen
        /// path gets its own archive instead of one archive for the whole path.
        /// </summary>
        private Boolean accountsChosenFromDialog = false;


        /// <summary>
        /// Chooses which of two string-table texts CompressAndReport writes to the log and uses to
        /// start the result message.
        /// </summary>
        private bool useAlternateText = false;


        /// <summary>
        /// When set, CompressAndReport shows a second message box after the result message, and
        /// hasSearchCompleted picks its text.
        /// </summary>
        private bool showSecondMessage = false;


        /// <summary>
        /// Folder holding the scan results; CompressAndReport zips it or its Scan_Results_at_*
        /// subfolders, and puts its text into the result message.
        /// </summary>
        private TextBox pathTextBox;


        /// <summary>
        /// Counts only when it is also visible; see accountsChosenFromDialog.
        /// </summary>
        private CheckBox SingleFileOptionCheckBox;


        /// <summary>
        /// Enables the sender filter, whose keyword comes from SenderTextBox.
        /// </summary>
        private CheckBox SenderFilterCheckBox;


        /// <summary>
        /// Keyword searched for, ignoring case, in the sender name and address when
        /// SenderFilterCheckBox is checked.
        /// </summary>
        private TextBox SenderTextBox;


        /// <summary>
        /// Enables the date filter built from EndDatePicker and StartDatePicker.
        /// </summary>
        private CheckBox DateFilterCheckBox;


        /// <summary>
        /// Keyword searched for in the recipient list when RecipientFilterCheckBox is checked.
        /// </summary>
        private TextBox RecipientTextBox;


        /// <summary>
        /// Gives the exclusive upper day of the date filter: a message dated on this day or later
        /// fails. Only the date part is used.
        /// </summary>
        private DateTimePicker StartDatePicker;


        /// <summary>
        /// Keyword searched for in the subject when SubjectFilterCheckBox is checked.
        /// </summary>
        private TextBox subjectTextBox;


        /// <summary>
        /// Gives the inclusive lower day of the date filter. Only its date part is used.
        /// </summary>
        private DateTimePicker EndDatePicker;


        /// <summary>
        /// Enables the subject filter.
        /// </summary>
        private CheckBox SubjectFilterCheckBox;


        /// <summary>
        /// Enables the recipient filter.
        /// </summary>
        private CheckBox RecipientFilterCheckBox;


        /// <summary>
        /// Chooses the text of the second message box: alternatePrefix plus one string-table entry
        /// when true, or another entry alone when false.
        /// </summary>
        private bool hasSearchCompleted;


        /// <summary>
        /// Text placed before the completed-search message in the second message box.
        /// </summary>
        private String alternatePrefix;
        /// <summary>
        /// Base path to which the scan PDF file name is appended before CompressAndReport checks
        /// for that file and opens it.
        /// </summary>
        private String outputFolder;
        /// <summary>
        /// Only the position of its last backslash is used, to cut the path box text down to the
        /// folder that is opened after a whole-folder zip.
        /// </summary>
        private String stagingFolder;
        /// <summary>
        /// Caption of both message boxes shown by CompressAndReport.
        /// </summary>
        private String dialogTitle;
        #endregion

        #region Filters
        /// <summary>
        /// Applies the enabled filters to a Chilkat message and returns true when no filter is
        /// enabled or all enabled filters match. Each filter increments iCriteria first and only
        /// then reads its values inside its own try, so any exception leaves that criterion
        /// unmatched and the message fails. For example, with subject and date enabled, a matching
        /// subject and a date outside the window give 2 criteria and 1 match, so the result is
        /// false.
        /// </summary>
        private Boolean MatchesEmailFilter(Chilkat.Email ch_msg)
            {
            string subject = ch_msg.Subject;
            string FromDetails = string.Empty;
            // Sender text is the name, a space, then the address. If reading either one throws,
            // the text stays empty and a ticked sender filter cannot match.
            try { FromDetails = ch_msg.FromName + " " + ch_msg.FromAddress; } catch { }
            string strTo = string.Empty;
            try
                {
                // Each recipient adds its name, a space, its address and a trailing semicolon, so
                // two recipients give "name1 addr1;name2 addr2;". A failure part-way keeps the
                // entries built so far.
                for (int i = 0; i < ch_msg.NumTo; i++)
                    {
                    string ch_ToName = ch_msg.GetToName(i);
                    string ch_ToAddress = ch_msg.GetToAddr(i);
                    strTo += ch_ToName + " " + ch_ToAddress;
                    strTo = strTo + ";";
                    }
                }
            catch
                {
                }
            // Like the Subject read above, this is outside any try, so an exception here leaves
            // the method instead of failing one criterion.
            DateTime ReceivedDate = ch_msg.EmailDate;
            int iCriteria = 0;
            int iCriteriaMatch = 0;
            try
                {
                if (SubjectFilterCheckBox.Checked)       //Keyword Match in Subject Line ---->CHILKAT
                    {
                    // The criterion is counted before any value is read, so an empty subject still
                    // counts and leaves the message failing.
                    iCriteria++;
                    if (subject.Length > 0)
                        {
                        subject.Trim();
                        // Characters that Windows does not allow in file names, plus tab and line
                        // breaks, become underscores before matching. The keyword is compared as
                        // typed, so a keyword containing one of these characters never matches.
                        subject = subject.Replace(':', '_');
                        subject = subject.Replace('*', '_');
                        subject = subject.Replace('?', '_');
                        subject = subject.Replace('>', '_');
                        subject = subject.Replace('<', '_');
                        subject = subject.Replace('|', '_');
                        subject = subject.Replace('\"', '_');
                        subject = subject.Replace('\\', '_');
                        subject = subject.Replace('/', '_');
                        subject = subject.Replace('\t', '_');
                        subject = subject.Replace('\n', '_');
                        subject = subject.Replace('\r', '_');
                        }
                    string keyword_subject = subjectTextBox.Text.ToString();

                    // The match is a case-insensitive substring test on lowercase copies. Both
                    // sides must be non-empty, so a ticked filter with an empty keyword box fails
                    // every message.
                    if (subject.Length > 0)
                        if (keyword_subject.Length > 0)
                            if (subject.ToLower().IndexOf(keyword_subject.ToLower(), 0) != -1)
                                iCriteriaMatch++;
                    }
                }
            catch
                {
                }
            try
                {
                if (SenderFilterCheckBox.Checked)       //Keyword Match in From ---->CHILKAT
                    {
                    // Same scheme as the subject filter, applied to the sender text.
                    iCriteria++;
                    if (FromDetails.Length > 0)
                        {
                        FromDetails.Trim();
                        FromDetails = FromDetails.Replace(':', '_');
                        FromDetails = FromDetails.Replace('*', '_');
                        FromDetails = FromDetails.Replace('?', '_');
                        FromDetails = FromDetails.Replace('>', '_');
                        FromDetails = FromDetails.Replace('<', '_');
                        FromDetails = FromDetails.Replace('|', '_');
                        FromDetails = FromDetails.Replace('\"', '_');
                        FromDetails = FromDetails.Replace('\\', '_');
                        FromDetails = FromDetails.Replace('/', '_');
                        FromDetails = FromDetails.Replace('\t', '_');
                        FromDetails = FromDetails.Replace('\n', '_');
                        }
                    // The sender keyword is SenderTextBox, not RecipientTextBox, which feeds the
                    // recipient filter below.
                    string keyword_from = SenderTextBox.Text.ToString();

                    if (FromDetails.Length > 0)
                        if (keyword_from.Length > 0)
                            if (FromDetails.ToLower().IndexOf(keyword_from.ToLower(), 0) != -1)
                                iCriteriaMatch++;
                    }
                }
            catch
                {
                }
            try
                {
                if (RecipientFilterCheckBox.Checked)       //Filter By Send To ----------> CHILKAT


                    {
                    // Searches the semicolon-joined recipient list, so a keyword can also match
                    // across the ";" between two entries.
                    iCriteria++;
                    if (strTo.Length > 0)
                        {
                        strTo.Trim();
                        strTo = strTo.Replace(':', '_');
                        strTo = strTo.Replace('*', '_');
                        strTo = strTo.Replace('?', '_');
                        strTo = strTo.Replace('>', '_');
                        strTo = strTo.Replace('<', '_');
                        strTo = strTo.Replace('|', '_');
                        strTo = strTo.Replace('\"', '_');
                        strTo = strTo.Replace('\\', '_');
                        strTo = strTo.Replace('/', '_');
                        strTo = strTo.Replace('\t', '_');
                        strTo = strTo.Replace('\n', '_');
                        }
                    // RecipientTextBox holds the recipient keyword.
                    string keyword_sentto = RecipientTextBox.Text.ToString();
                    if (strTo.Length > 0 && keyword_sentto.Length > 0)
                        {
                        if (strTo.ToLower().IndexOf(keyword_sentto.ToLower(), 0) != -1)
                            iCriteriaMatch++;
                        }
                    }
                }
            catch
                {
                }
            try
                {
                if (DateFilterCheckBox.Checked)     //Filter By Send Date --------->CHILKAT


                    {
                    // Compares calendar days only. The lower bound comes from EndDatePicker and is
                    // inclusive; the upper bound comes from StartDatePicker and is exclusive. With
                    // the first on day D and the second on D+3, messages from D, D+1 and D+2 pass
                    // and D+3 fails. Equal pickers pass nothing.
                    iCriteria++;
                    DateTime fromDate = EndDatePicker.Value;
                    DateTime toDate = StartDatePicker.Value;

                    // filter by sent from date here...
                    DateTime sFromDate = new DateTime(fromDate.Year, fromDate.Month, fromDate.Day);
                    // Dropping the time of day means a message sent late on day D still counts as
                    // day D.
                    DateTime emailDate = new DateTime(ReceivedDate.Year, ReceivedDate.Month, ReceivedDate.Day);

                    int result = DateTime.Compare(emailDate, sFromDate);

                    if (result >= 0)
                        {
                        // filter by sent to date here...
                        DateTime sToDate = new DateTime(toDate.Year, toDate.Month, toDate.Day);

                        result = DateTime.Compare(emailDate, sToDate);
                        if (result < 0)
                            iCriteriaMatch++;
                        }
                    }
                }
            catch
                {
                }
            // With no enabled filter, every message passes.
            if (iCriteria == 0)       // if not criteria specified then pass
                return true;
            // Every enabled criterion must have matched, which makes this an AND of the ticked
            // filters.
            if ((iCriteriaMatch > 0) && (iCriteria == iCriteriaMatch))       //if matches with all the filter then only pass
                return true;
            return false;
            }
        /// <summary>
        /// Applies the same four filters to a POP3 message. When the MailBee message is not null,
        /// its subject, sender, recipients and date are used; otherwise the values come from the
        /// Aspose message info. Every value read is wrapped in its own try, so a failed read leaves
        /// an empty string or the default date, and only the criterion that uses it fails.
        /// </summary>
        private Boolean MatchesPop3Filter(Aspose.Email.Clients.Pop3.Pop3MessageInfo sourceMessageInfo, MailBee.Mime.MailMessage msg)
            {
            String s_subj = String.Empty;
            try
                {
                if (msg != null)
                    s_subj = msg.Subject;
                else
                    s_subj = sourceMessageInfo.Subject;
                }
            catch { }


            String FromDetails = String.Empty;
            try
                {
                // A MailBee sender gives "name address". The info's sender list gives each entry's
                // ToString, each followed by ";".
                if (msg != null)
                    FromDetails = msg.From.DisplayName + " " + msg.From.Email;
                else
                    try
                        {
                        // The for header appends ";" after every entry, including the last.
                        for (int i = 0; i < sourceMessageInfo.From.Count; i++, FromDetails += ";")
                            FromDetails += sourceMessageInfo.From[i].ToString();
                        }
                    catch
                    {
                    }
                }
            catch { }

            String s_to = String.Empty;
            if (msg != null)
                {
                try
                    {
                    // Same "name address;" pattern per recipient as in MatchesEmailFilter.
                    for (int i = 0; i < msg.To.Count; i++, s_to += ";")
                        {
                        String displayName = msg.To[i].DisplayName;
                        string Email = msg.To[i].Email;
                        s_to += displayName + " " + Email;
                        }
                    }
                catch { }
                }
            else
                {
                try
                    {
                    for (int i = 0; i < sourceMessageInfo.To.Count; i++, s_to += ";")
                        s_to += sourceMessageInfo.To[i].ToString();
                    }
                catch { }
                }

            // If no date can be read, this stays DateTime.MinValue. That day lies before any
            // picker day, so an enabled date filter fails.
            DateTime sEmailDate = default(DateTime);
            try
                {
                if (msg != null)
                    sEmailDate = msg.Date;
                else
                    sEmailDate = sourceMessageInfo.Date;
                }
            catch { }


            int iCriteria = 0;
            int iCriteriaMatch = 0;


            // Each criterion has its own catch, so one failing test does not skip the ones after
            // it.
            try
                {
                try
                    {
                    if (SubjectFilterCheckBox.Checked)       //Keyword Match in Subject Line
                        {
                        // Subject, sender and recipient tests work as in MatchesEmailFilter:
                        // counted first, listed characters replaced with "_", then a
                        // case-insensitive substring test against the same text boxes.
                        iCriteria++;
                        if (s_subj.Length > 0)
                            {
                            s_subj.Trim();
                            s_subj = s_subj.Replace(':', '_');
                            s_subj = s_subj.Replace('*', '_');
                            s_subj = s_subj.Replace('?', '_');
                            s_subj = s_subj.Replace('>', '_');
                            s_subj = s_subj.Replace('<', '_');
                            s_subj = s_subj.Replace('|', '_');
                            s_subj = s_subj.Replace('\"', '_');
                            s_subj = s_subj.Replace('\\', '_');
                            s_subj = s_subj.Replace('/', '_');
                            s_subj = s_subj.Replace('\t', '_');
                            s_subj = s_subj.Replace('\n', '_');
                            s_subj = s_subj.Replace('\r', '_');
                            }
                        string keyword_subject = subjectTextBox.Text.ToString();

                        if (s_subj.Length > 0)
                            if (keyword_subject.Length > 0)
                                if (s_subj.ToLower().IndexOf(keyword_subject.ToLower(), 0) != -1)
                                    iCriteriaMatch++;
                        }
                    }
                catch { }
                try
                    {
                    if (SenderFilterCheckBox.Checked)     //Keyword Match in From
                        {
                        iCriteria++;
                        if (FromDetails.Length > 0)
                            {
                            FromDetails.Trim();
                            FromDetails = FromDetails.Replace(':', '_');
                            FromDetails = FromDetails.Replace('*', '_');
                            FromDetails = FromDetails.Replace('?', '_');
                            FromDetails = FromDetails.Replace('>', '_');
                            FromDetails = FromDetails.Replace('<', '_');
                            FromDetails = FromDetails.Replace('|', '_');
                            FromDetails = FromDetails.Replace('\"', '_');
                            FromDetails = FromDetails.Replace('\\', '_');
                            FromDetails = FromDetails.Replace('/', '_');
                            FromDetails = FromDetails.Replace('\t', '_');
                            FromDetails = FromDetails.Replace('\n', '_');
                            }
                        string keyword_from = SenderTextBox.Text.ToString();
                        if (FromDetails.Length > 0)
                            if (keyword_from.Length > 0)
                                if (FromDetails.ToLower().IndexOf(keyword_from.ToLower(), 0) != -1)
                                    iCriteriaMatch++;
                        }
                    }
                catch { }
                try
                    {
                    if (RecipientFilterCheckBox.Checked)       //Keyword Match in Sent To
                        {
                        iCriteria++;
                        if (s_to.Length > 0)
                            {
                            s_to.Trim();
                            s_to = s_to.Replace(':', '_');
                            s_to = s_to.Replace('*', '_');
                            s_to = s_to.Replace('?', '_');
                            s_to = s_to.Replace('>', '_');
                            s_to = s_to.Replace('<', '_');
                            s_to = s_to.Replace('|', '_');
                            s_to = s_to.Replace('\"', '_');
                            s_to = s_to.Replace('\\', '_');
                            s_to = s_to.Replace('/', '_');
                            s_to = s_to.Replace('\t', '_');
                            s_to = s_to.Replace('\n', '_');
                            }
                        string keyword_sentto = RecipientTextBox.Text.ToString();
                        if (s_to.Length > 0)
                            if (keyword_sentto.Length > 0)
                                if (s_to.ToLower().IndexOf(keyword_sentto.ToLower(), 0) != -1)
                                    iCriteriaMatch++;
                        }
                    }
                catch { }
                try
                    {
                    if (DateFilterCheckBox.Checked)     //Filter By Send Date
                        {
                        // Same day window as MatchesEmailFilter: the EndDatePicker day is
                        // inclusive and the StartDatePicker day is exclusive.
                        iCriteria++;
                        DateTime fromDate = EndDatePicker.Value;
                        DateTime toDate = StartDatePicker.Value;

                        // filter by sent from date here...
                        DateTime sFromDate = new DateTime(fromDate.Year, fromDate.Month, fromDate.Day);
                        DateTime emailDate = new DateTime(sEmailDate.Year, sEmailDate.Month, sEmailDate.Day);

                        int result = DateTime.Compare(emailDate, sFromDate);

                        if (result >= 0)
                            {
                            // filter by sent to date here...
                            DateTime sToDate = new DateTime(toDate.Year, toDate.Month, toDate.Day);

                            result = DateTime.Compare(emailDate, sToDate);
                            if (result < 0)
                                iCriteriaMatch++;
                            }
                        }
                    }
                catch { }
                }
            catch { }

            // Same AND rule as MatchesEmailFilter: no enabled filter passes, otherwise every
            // enabled filter must match.
            if (iCriteria == 0)       // if not criteria specified then pass
                return true;
            if ((iCriteriaMatch > 0) && (iCriteria == iCriteriaMatch))       //if matches with all the filter then only pass
                return true;

            return false;
            }
        /// <summary>
        /// IMAP version of the filter. Values come from the MailBee message when it is not null,
        /// and otherwise from the Aspose IMAP info, whose internal date is used as the message
        /// date. The whole body sits in a try whose catch returns true, so an exception that
        /// escapes lets the message pass. Failures inside single criteria still make it fail.
        /// </summary>
        private Boolean MatchesImapFilter(Aspose.Email.Clients.Imap.ImapMessageInfo sourceMessageInfo, MailBee.Mime.MailMessage msg)
            {

            try
                {
                String s_subj = String.Empty;
                try
                    {
                    if (msg != null)
                        s_subj = msg.Subject;
                    else
                        s_subj = sourceMessageInfo.Subject;
                    }
                catch { }


                String FromDetails = String.Empty;
                try
                    {
                    if (msg != null)
                        FromDetails = msg.From.DisplayName + " " + msg.From.Email;
                    else
                        try
                            {
                            for (int i = 0; i < sourceMessageInfo.From.Count; i++, FromDetails += ";")
                                FromDetails += sourceMessageInfo.From[i].ToString();
                            }
                        catch
                        {
                        }
                    }
                catch { }

                String s_to = String.Empty;
                if (msg != null)
                    {
                    try
                        {
                        for (int i = 0; i < msg.To.Count; i++, s_to += ";")
                            {
                            String displayName = msg.To[i].DisplayName;
                            string Email = msg.To[i].Email;
                            s_to += displayName + " " + Email;
                            }

                        }
                    catch { }
                    }
                else
                    {
                    try
                        {
                        // Builds the same ";"-terminated list as the POP3 version, with the
                        // separator added in the loop body.
                        for (int i = 0; i < sourceMessageInfo.To.Count; i++)
                            {
                            s_to += sourceMessageInfo.To[i].ToString();
                            s_to += ";";
                            }
                        }
                    catch { }
                    }

                DateTime sEmailDate = default(DateTime);
                try
                    {
                    if (msg != null)
                        {
                        // If the text of msg.Date contains the string-table entry, DateReceived
                        // replaces it. The test uses the date's ToString in the current culture.
                        sEmailDate = msg.Date;
                        if (sEmailDate.ToString().IndexOf(StringTable.GetString(28655)) != -1)
                            sEmailDate = msg.DateReceived;
                        }
                    else
                        sEmailDate = sourceMessageInfo.InternalDate;
                    }
                catch { }


                int iCriteria = 0;
                int iCriteriaMatch = 0;


                // The four criteria below repeat the POP3 tests: each is counted first, has its
                // own catch, and uses the same text boxes and day window.
                try
                    {
                    try
                        {
                        if (SubjectFilterCheckBox.Checked)       //Keyword Match in Subject Line
                            {
                            iCriteria++;
                            if (s_subj.Length > 0)
                                {
                                s_subj.Trim();
                                s_subj = s_subj.Replace(':', '_');
                                s_subj = s_subj.Replace('*', '_');
                                s_subj = s_subj.Replace('?', '_');
                                s_subj = s_subj.Replace('>', '_');
                                s_subj = s_subj.Replace('<', '_');
                                s_subj = s_subj.Replace('|', '_');
                                s_subj = s_subj.Replace('\"', '_');
                                s_subj = s_subj.Replace('\\', '_');
                                s_subj = s_subj.Replace('/', '_');
                                s_subj = s_subj.Replace('\t', '_');
                                s_subj = s_subj.Replace('\n', '_');
                                s_subj = s_subj.Replace('\r', '_');
                                }
                            string keyword_subject = subjectTextBox.Text.ToString();

                            if (s_subj.Length > 0)
                                if (keyword_subject.Length > 0)
                                    if (s_subj.ToLower().IndexOf(keyword_subject.ToLower(), 0) != -1)
                                        iCriteriaMatch++;
                            }
                        }
                    catch { }
                    try
                        {
                        if (SenderFilterCheckBox.Checked)     //Keyword Match in From
                            {
                            iCriteria++;
                            if (FromDetails.Length > 0)
                                {
                                FromDetails.Trim();
                                FromDetails = FromDetails.Replace(':', '_');
                                FromDetails = FromDetails.Replace('*', '_');
                                FromDetails = FromDetails.Replace('?', '_');
                                FromDetails = FromDetails.Replace('>', '_');
                                FromDetails = FromDetails.Replace('<', '_');
                                FromDetails = FromDetails.Replace('|', '_');
                                FromDetails = FromDetails.Replace('\"', '_');
                                FromDetails = FromDetails.Replace('\\', '_');
                                FromDetails = FromDetails.Replace('/', '_');
                                FromDetails = FromDetails.Replace('\t', '_');
                                FromDetails = FromDetails.Replace('\n', '_');
                                }
                            string keyword_from = SenderTextBox.Text.ToString();
                            if (FromDetails.Length > 0)
                                if (keyword_from.Length > 0)
                                    if (FromDetails.ToLower().IndexOf(keyword_from.ToLower(), 0) != -1)
                                        iCriteriaMatch++;
                            }
                        }
                    catch { }
                    try
                        {
                        if (RecipientFilterCheckBox.Checked)       //Keyword Match in Sent To
                            {
                            iCriteria++;
                            if (s_to.Length > 0)
                                {
                                s_to.Trim();
                                s_to = s_to.Replace(':', '_');
                                s_to = s_to.Replace('*', '_');
                                s_to = s_to.Replace('?', '_');
                                s_to = s_to.Replace('>', '_');
                                s_to = s_to.Replace('<', '_');
                                s_to = s_to.Replace('|', '_');
                                s_to = s_to.Replace('\"', '_');
                                s_to = s_to.Replace('\\', '_');
                                s_to = s_to.Replace('/', '_');
                                s_to = s_to.Replace('\t', '_');
                                s_to = s_to.Replace('\n', '_');
                                }
                            string keyword_sentto = RecipientTextBox.Text.ToString();
                            if (s_to.Length > 0)
                                if (keyword_sentto.Length > 0)
                                    if (s_to.ToLower().IndexOf(keyword_sentto.ToLower(), 0) != -1)
                                        iCriteriaMatch++;
                            }
                        }
                    catch { }
                    try
                        {
                        // Same window rule: the EndDatePicker day is inclusive and the
                        // StartDatePicker day is exclusive.
                        if (DateFilterCheckBox.Checked)     //Filter By Send Date
                            {
                            iCriteria++;
                            DateTime fromDate = EndDatePicker.Value;
                            DateTime toDate = StartDatePicker.Value;

                            // filter by sent from date here...
                            DateTime sFromDate = new DateTime(fromDate.Year, fromDate.Month, fromDate.Day);
                            DateTime emailDate = new DateTime(sEmailDate.Year, sEmailDate.Month, sEmailDate.Day);

                            int result = DateTime.Compare(emailDate, sFromDate);

                            if (result >= 0)
                                {
                                // filter by sent to date here...
                                DateTime sToDate = new DateTime(toDate.Year, toDate.Month, toDate.Day);

                                result = DateTime.Compare(emailDate, sToDate);
                                if (result < 0)
                                    iCriteriaMatch++;
                                }
                            }
                        }
                    catch { }
                    }
                catch { }

                // Same AND rule as the other filters.
                if (iCriteria == 0)       // if not criteria specified then pass
                    return true;
                if ((iCriteriaMatch > 0) && (iCriteria == iCriteriaMatch))       //if matches with all the filter then only pass
                    return true;

                return false;
                }
            catch
                {
                // Any exception not caught by the inner catches lets the message pass instead of
                // filtering it out.
                return true;
                }
            }
        #endregion
        #region FolderScanResult (using chilkat)

        /// <summary>
        /// Runs after a scan. It calls ReadFolderStructure with 9 and the path box text, zips the
        /// results, logs the archive location, resets the form, shows the result message and an
        /// optional second one, then opens the scan PDF and the result folder in Explorer. An
        /// exception outside the inner catches shows its message and still resets the form.
        /// </summary>
        private void CompressAndReport()
            {
            try
                {
                ReadFolderStructure(9, null, null, pathTextBox.Text, "", "", null, null, null);
                string resultPath = String.Empty;
                try
                    {
                    string outputPath = pathTextBox.Text;           //without zip path
                    String savepath = pathTextBox.Text;
                    // The per-folder branch needs all three: accounts chosen from the dialog, and
                    // the single-file option both checked and visible.
                    if (accountsChosenFromDialog && SingleFileOptionCheckBox.Checked && SingleFileOptionCheckBox.Visible)                       //a new folder is created which has scanresult in zip
                        {
                        // Only folders directly under the path whose names start with
                        // Scan_Results_at_ are archived. When there are none, no zip is made and
                        // this branch logs nothing.
                        string[] potentialDirectories = System.IO.Directory.GetDirectories(savepath, "Scan_Results_at_*", System.IO.SearchOption.TopDirectoryOnly);
                        for (int i = 0; i < potentialDirectories.Length; i++)
                            {
                            string zippath = String.Empty;
                            savepath = potentialDirectories[i];
                            outputPath = savepath;
                            string name = String.Empty;
                            // Splits each folder into parent and last segment. For example,
                            // "...\Out\Scan_Results_at_A.B" gives parent "...\Out" and name
                            // "Scan_Results_at_A.B".
                            int position = outputPath.LastIndexOf('\\');
                            if (position != -1)
                                {
                                savepath = savepath.Substring(0, position);
                                name = outputPath.Substring(position + 1);
                                }

                            UpdateProgressMessage(-1);
                            Chilkat.Zip zip = new Chilkat.Zip();
                            bool success = zip.UnlockComponent("CHILKAT_UNLOCK_CODE");
                            if (success)
                                {
                                // Text from the last dot onward is removed from the name, so the
                                // example becomes "...\Out\Scan_Results_at_A.zip". Two folders
                                // that differ only after their last dot therefore map to the same
                                // archive path.
                                int lastDot = name.LastIndexOf('.');
                                if (lastDot != -1)
                                    name = name.Remove(lastDot, (name.Length - lastDot));
                                zippath = savepath + "\\" + name + ".zip";
                                success = zip.NewZip(zippath);
                                if (success)
                                    {
                                    // Adds everything under the folder, recursively. The folder is
                                    // deleted only when the archive was written, and a failed delete
                                    // is ignored.
                                    success = zip.AppendFiles(outputPath + "\\*", true);
                                    if (success)
                                        {
                                        success = zip.WriteZipAndClose();
                                        UpdateProgressMessage(-2);

                                        try
                                            {
                                            if (success)
                                                System.IO.Directory.Delete(outputPath, true);
                                            }
                                        catch
                                            {
                                            }
                                        }
                                    }
                                }
                            // zippath is still empty when unlocking or creating the zip failed, so
                            // the log line then ends with an empty path.
                            resultPath = zippath;
                            try
                                {
                                string message = "Removed/Scaned result File Stored Path: " + resultPath;
                                AppendToLogFile(message);
                                }
                            catch
                                {
                                }
                            }
                        }
                    else
                        {
                        // Whole-folder branch: the chosen path itself becomes one archive next to
                        // it, e.g. "...\Out\Run" gives "...\Out\Run.zip". If the path has no
                        // backslash, savepath stays whole and the name is empty, giving
                        // "path\.zip".
                        string name = String.Empty;
                        int position = outputPath.LastIndexOf('\\');
                        if (position != -1)
                            {
                            savepath = savepath.Substring(0, position);
                            name = outputPath.Substring(position + 1);
                            }

                        UpdateProgressMessage(-1);
                        Chilkat.Zip zip1 = new Chilkat.Zip();
                        bool success1 = zip1.UnlockComponent("CHILKAT_UNLOCK_CODE");

                        String archivePath = savepath + "\\" + name + ".zip";

                        if (success1)
                            {
                            int lastDot = name.LastIndexOf('.');
                            if (lastDot != -1)
                                name = name.Remove(lastDot, (name.Length - lastDot));

                            success1 = zip1.NewZip(archivePath);
                            if (success1)
                                {
                                success1 = zip1.AppendFiles(outputPath + "\\*", true);
                                if (success1)
                                    {
                                    success1 = zip1.WriteZipAndClose();
                                    UpdateProgressMessage(-2);
                                    try
                                        {
                                        // Runs only after the archive was written.
                                        if (success1)
                                            System.IO.Directory.Delete(outputPath, true);
                                        }
                                    catch
                                        {
                                        }
                                    }
                                }
                            }
                        // Recorded even when unlocking or zipping failed, because the archive path
                        // was built beforehand.
                        resultPath = archivePath;
                        try
                            {
                            string message = "Removed/Scaned result File Stored Path: " + resultPath;
                            AppendToLogFile(message);
                            // A second log line picks one of two string-table texts by
                            // useAlternateText.
                            if (useAlternateText)
                                AppendToLogFile(StringTable.GetString(28779));
                            else
                                AppendToLogFile(StringTable.GetString(28834));
                            }
                        catch
                            {
                            }
                        }
                    }
                catch
                    {
                    // A failed listing or zipping goes to the outer catch, which reports it.
                    throw;
                    }

                // The result message starts with one of two string-table texts, then a joining
                // text plus the location: the chosen path in the per-folder case, or the archive
                // path otherwise.
                String rslt_msg = String.Empty;
                if (useAlternateText)
                    rslt_msg = StringTable.GetString(28919);
                else
                    rslt_msg = StringTable.GetString(28958);

                String resultFolder = String.Empty;
                if (accountsChosenFromDialog && SingleFileOptionCheckBox.Checked && SingleFileOptionCheckBox.Visible)
                    {
                    rslt_msg += StringTable.GetString(29027) + pathTextBox.Text.ToString();
                    resultFolder = pathTextBox.Text.ToString();
                    try
                        {
                        if (useAlternateText)
                            AppendToLogFile(StringTable.GetString(28779));
                        else
                            AppendToLogFile(StringTable.GetString(28834));
                        }
                    catch
                        {
                        }
                    }
                else
                    {
                    rslt_msg += StringTable.GetString(29027) + resultPath;
                    // The cut position is the last backslash in the path box text, so Remove
                    // keeps the folder that holds the archive. With no backslash, resultFolder
                    // stays empty.
                    int position = pathTextBox.Text.LastIndexOf('\\');
                    if (position != -1)
                        {
                        resultFolder = pathTextBox.Text.Substring(0);
                        resultFolder = resultFolder.Remove(position + 1);
                        }
                    }

                // The reset runs before the message boxes block, so it does not wait for the user
                // to close them.
                ResetFormState();
                Wizard.TopMostMessageBox.Show(rslt_msg, dialogTitle);

                // Optional second message, with its text chosen by hasSearchCompleted.
                if (showSecondMessage)
                    {
                    if (hasSearchCompleted)
                        rslt_msg = alternatePrefix + StringTable.GetString(29094);
                    else
                        rslt_msg = StringTable.GetString(29304);

                    Wizard.TopMostMessageBox.Show(rslt_msg, dialogTitle);
                    }


                // The verbatim string puts ".\" between outputFolder and the PDF name. Explorer
                // opens the file only when it exists.
                String scanfilePath = outputFolder + @".\Scanfiles_Email_Duplicates.pdf";
                if (System.IO.File.Exists(scanfilePath))
                    System.Diagnostics.Process.Start("explorer.exe", scanfilePath);
                // When resultFolder is empty or missing, nothing is opened.
                if (System.IO.Directory.Exists(resultFolder))
                    System.Diagnostics.Process.Start("explorer.exe", resultFolder);
                }
            catch (Exception ex)
                {
                // Errors not caught inside, such as from ReadFolderStructure or from the zipping
                // block, are shown as they are, and the form is still reset.
                MessageBox.Show(ex.Message);
                ResetFormState();
                }
            }
        #endregion
        }
    }
