/*
 * The source sign-in. It copies the account boxes into the fields that the folder tree and the
 * export engine read, signs in the way the chosen authStage is read later (Exchange Web Services
 * for the Exchange stages, POP3 where FillTree reads the source over POP3, IMAP over SSL for the
 * others), and reports the outcome through UpdateStatus: 1 signed in (which starts loading the folder
 * tree), -1 refused, -2 no server.
 */
using System;
using System.Net.Sockets;
using System.Windows.Forms;
using Aspose.Email.Clients.Exchange.WebService;
using Aspose.Email.Clients.Pop3;
using App.Resources;

namespace QuadeRio
{
    public partial class Wizard : Form
    {
        private void ProcessCheckedItems(object sender, EventArgs e)
        {
            UpdateStatus(0);
            tempFolder = hostTextBox.Text.Trim();
            lastServer = tempFolder;
            userName3 = FilterTextBox.Text;
            password2 = QueryTextBox.Text;
            // In batch mode the accounts come from the checked rows of the imported list.
            if (BatchModeCheckBox.Checked && messageIds.Count > 0)
            {
                userName3 = messageIds[0];
                password2 = exportedNames[0];
            }
            msalClient = clientApplication;
            ewsUrl = secondaryImageKey;
            int status = 1;
            try
            {
                if (authStage == 41 || authStage == 75 || authStage == 90)
                {
                    // As in ExchangeServerOption: the server box gives the endpoint and a
                    // DOMAIN\user name is split into the domain and the user.
                    proxyHost = "https://" + tempFolder + "/ews/Exchange.asmx";
                    exchangeServer = string.Empty;
                    int backslashIndex = userName3.IndexOf(@"\");
                    if (backslashIndex != -1)
                    {
                        exchangeServer = userName3.Substring(0, backslashIndex);
                        userName3 = userName3.Substring(backslashIndex + 1);
                    }
                    IEWSClient client = EWSClient.GetEWSClient(proxyHost, userName3, password2, exchangeServer);
                    // Signed in as an admin, the picker in UpdateStatus offers the server's mailboxes.
                    if (groupExpandCheck.Checked)
                        contactList = client.GetMailboxes();
                    client.Dispose();
                }
                else if (authStage == 5 || authStage == 6 || authStage == 74)
                {
                    IEWSClient client = credential != null ? EWSClient.GetEWSClient(ewsUrl, credential) : EWSClient.GetEWSClient(ewsUrl, userName3, password2);
                    if (groupExpandCheck.Checked)
                        contactList = client.GetMailboxes();
                    client.Dispose();
                }
                else if (authStage != 19 && hasSearchCompleted && currentSection == "DEFAULT")
                {
                    // FillTree reads this source over POP3: MailBee when defaultStepIndex is 1, Aspose otherwise.
                    if (defaultStepIndex == 1)
                    {
                        MailBee.Pop3Mail.Pop3 pop3 = new MailBee.Pop3Mail.Pop3();
                        if (!pop3.Connect(lastServer, serverPort2))
                            status = -2;
                        else if (!pop3.Login(userName3, password2))
                            status = -1;
                        pop3.Disconnect();
                    }
                    else
                    {
                        using (Pop3Client pop3 = new Pop3Client(lastServer, serverPort2, userName3, password2))
                        {
                            try
                            {
                                pop3.GetMailboxInfo();
                            }
                            catch (SocketException)
                            {
                                status = -2;
                            }
                        }
                    }
                }
                else
                {
                    // The same client and settings the export engine signs in with.
                    imapClient = new Chilkat.Imap();
                    imapClient.UnlockComponent(StringTable.GetString(32335));
                    imapClient.Ssl = true;
                    imapClient.Port = serverPort2;
                    if (!imapClient.Connect(tempFolder))
                        status = -2;
                    else if (!imapClient.Login(userName3, password2))
                        status = -1;
                    imapClient.Disconnect();
                }
            }
            catch
            {
                status = -1;
            }
            UpdateStatus(status);
        }
    }
}
