/*
 * Lists mailbox contacts in a checklist and, on OK, turns the ticked rows back into contacts by
 * row index. Rows are added in array order, so a checked row's index is also its contact's index.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Aspose.Email.PersonalInfo;

namespace QuadeRio
{
    /// <summary>
    /// Modal picker of the mailboxes an admin account can reach: the user ticks mailboxes and
    /// presses OK, which sets iButtonPressed to 2 and fills strUserName (display names) and
    /// strAccountsSelected (addresses) in the same order.
    /// </summary>
    public class SearchMails : Form
    {
        public string strMessageBoxCaption;
        public int iListViewSelectedIndex;
        public int iButtonPressed;
        public List<string> strUserName = new List<string>();
        public List<string> strAccountsSelected = new List<string>();

        readonly Contact[] mailboxes;
        readonly CheckedListBox mailboxList = new CheckedListBox();

        public SearchMails(Contact[] mailboxes, int index, bool flag)
        {
            // A null array becomes empty, so the list and OnOkClick both work with zero rows.
            this.mailboxes = mailboxes ?? new Contact[0];
            iListViewSelectedIndex = index;
            ClientSize = new Size(420, 360);
            StartPosition = FormStartPosition.CenterParent;
            mailboxList.SetBounds(10, 10, 400, 300);
            mailboxList.CheckOnClick = true;
            foreach (Contact contact in this.mailboxes)
                mailboxList.Items.Add(contact.DisplayName + " <" + AddressOf(contact) + ">");
            Button okButton = new Button { Text = "OK" };
            okButton.SetBounds(250, 320, 75, 28);
            okButton.Click += OnOkClick;
            Button cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            cancelButton.SetBounds(335, 320, 75, 28);
            Controls.AddRange(new Control[] { mailboxList, okButton, cancelButton });
            AcceptButton = okButton;
            CancelButton = cancelButton;
            // The caption is read when the form is shown, so callers may set strMessageBoxCaption
            // after construction.
            Shown += (sender, e) => Text = strMessageBoxCaption;
        }

        static string AddressOf(Contact contact)
        {
            // Only the first address counts. A contact with none yields an empty string and a row
            // like "Name <>".
            return contact.EmailAddresses.Count > 0 ? ((Aspose.Email.MailAddress)contact.EmailAddresses[0]).Address : string.Empty;
        }

        void OnOkClick(object sender, EventArgs e)
        {
            foreach (int index in mailboxList.CheckedIndices)
            {
                strUserName.Add(mailboxes[index].DisplayName);
                strAccountsSelected.Add(AddressOf(mailboxes[index]));
            }
            // Cancel closes without this handler, leaving both lists empty and iButtonPressed at 0
            // unless a caller set it.
            iButtonPressed = 2;
            // Setting DialogResult closes the modal form with OK.
            DialogResult = DialogResult.OK;
        }
    }
}
