/*
 * Validates the sign-in fields, builds either a password credential or an OAuth token credential,
 * and tries a fixed list of Exchange Web Services endpoints until one yields a client. The client
 * and the endpoint that worked are kept in form fields for the steps that follow. If the
 * single-file option is checked and visible, the mailbox list is fetched and handed to the results
 * view instead of starting the scan. Otherwise the background work starts. Each failure path shows
 * a message box and calls ResetFormState so the user can try again.
 */
namespace QuadeRio
{
    public partial class Wizard : System.Windows.Forms.Form
    {
        /// <summary>
        /// Being async void, the method returns to the caller at the first await. The continuation
        /// resumes here, so exceptions thrown after the await still reach the catch blocks below.
        /// </summary>
        private async void Office365Option()
        {
            try
            {
                // Provider type 25 signs in interactively, so only the email is required; every
                // other type needs both email and password. Because of Trim, whitespace-only input
                // counts as empty.
                if (ProviderType == 25 && emailTextBox.Text.Trim() == string.Empty)
                {
                    System.Windows.Forms.MessageBox.Show(App.Resources.StringTable.Get(74761), dialogTitle, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                    ResetFormState();
                    return;
                }
                if (ProviderType != 25 && (emailTextBox.Text.Trim() == string.Empty || passwordTextBox.Text.Trim() == string.Empty))
                {
                    System.Windows.Forms.MessageBox.Show(App.Resources.StringTable.Get(74836), dialogTitle, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                    ResetFormState();
                    return;
                }
                try
                {
                    // The same checked-and-visible test is applied again after connecting to
                    // choose between listing mailboxes and starting the scan.
                    if (SingleFileOptionCheckBox.Checked && SingleFileOptionCheckBox.Visible)
                    {
                        UpdateSearchResults(0);
                    }
                    else
                    {
                        UpdateProgressStatus(-1);
                    }
                    // The setting is process-wide. Any nonzero value is replaced with TLS 1.2
                    // alone; a zero value is left unchanged.
                    int previousSecurityProtocol = (int) System.Net.ServicePointManager.SecurityProtocol;
                    if (previousSecurityProtocol != 0)
                    {
                        System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
                    }
                    System.Net.NetworkCredential passwordCredential = null;
                    Aspose.Email.Clients.OAuthNetworkCredential tokenCredential = null;
                    if (ProviderType == 25)
                    {
                        // selectedFileName is passed as the MSAL client ID. The authority is the
                        // Azure public cloud with a tenant from the string table, and authority
                        // validation is enabled.
                        Microsoft.Identity.Client.IPublicClientApplication application = Microsoft.Identity.Client.PublicClientApplicationBuilder.Create(selectedFileName)
                            .WithRedirectUri(App.Resources.StringTable.Get(74911))
                            .WithAuthority(Microsoft.Identity.Client.AzureCloudInstance.AzurePublic, App.Resources.StringTable.Get(74950), true)
                            .Build();
                        string[] scopes = new string[1];
                        scopes[0] = App.Resources.StringTable.Get(40147);
                        // This opens the interactive sign-in window. If it is cancelled or fails,
                        // the exception goes to the inner catch, which shows the message.
                        Microsoft.Identity.Client.AuthenticationResult authResult = await application.AcquireTokenInteractive(scopes).ExecuteAsync();
                        string accessToken = authResult.AccessToken;
                        tokenCredential = new Aspose.Email.Clients.OAuthNetworkCredential(accessToken);
                        clientApplication = application;
                    }
                    else
                    {
                        // The domain is left empty, so the user name is sent as typed.
                        passwordCredential = new System.Net.NetworkCredential(emailTextBox.Text, passwordTextBox.Text, "");
                    }
                    System.Collections.Generic.List<string> endpoints = new System.Collections.Generic.List<string>();
                    endpoints.Add(App.Resources.StringTable.Get(70523));
                    endpoints.Add(App.Resources.StringTable.Get(74963));
                    endpoints.Add(App.Resources.StringTable.Get(75050));
                    endpoints.Add(App.Resources.StringTable.Get(75139));
                    endpoints.Add(App.Resources.StringTable.Get(75240));
                    endpoints.Add(App.Resources.StringTable.Get(75333));
                    // Endpoints are tried in list order. A throwing GetEWSClient is ignored, and
                    // the first success stops the loop.
                    for (int index = 0; index < endpoints.Count; index++)
                    {
                        try
                        {
                            if (ProviderType == 25)
                            {
                                Client = Aspose.Email.Clients.Exchange.WebService.EWSClient.GetEWSClient(endpoints[index], tokenCredential);
                            }
                            else
                            {
                                Client = Aspose.Email.Clients.Exchange.WebService.EWSClient.GetEWSClient(endpoints[index], passwordCredential);
                            }
                            // The endpoint that connected is recorded in secondaryImageKey.
                            secondaryImageKey = endpoints[index];
                            break;
                        }
                        catch
                        {
                        }
                    }
                    Client.UseSlashAsFolderSeparator = true;
                    // The typed address is looked up. Any exception here or on the line above goes
                    // to the inner catch.
                    mailboxInfo = Client.GetMailboxInfo(emailTextBox.Text);
                    if (Client == null)
                    {
                        System.Windows.Forms.MessageBox.Show(App.Resources.StringTable.Get(75418), dialogTitle, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                        ResetFormState();
                        return;
                    }
                    if (SingleFileOptionCheckBox.Checked && SingleFileOptionCheckBox.Visible)
                    {
                        try
                        {
                            // On success, the mailboxes are stored in archivedContacts and the
                            // method returns without calling StartBackgroundWork. If listing
                            // throws, control falls through and the scan starts anyway.
                            archivedContacts = Client.GetMailboxes();
                            accountsChosenFromDialog = true;
                            UpdateSearchResults(1);
                            return;
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        accountsChosenFromDialog = false;
                    }
                }
                catch
                {
                    // Even when Client is non-null, the sign-in did not complete, so the message
                    // is shown and StartBackgroundWork does not run.
                    System.Windows.Forms.MessageBox.Show(App.Resources.StringTable.Get(75418), dialogTitle, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                    ResetFormState();
                    return;
                }
                StartBackgroundWork();
            }
            catch (System.Exception)
            {
                // This catches failures outside the connection block, including any from
                // StartBackgroundWork.
                System.Windows.Forms.MessageBox.Show(App.Resources.StringTable.Get(56473), dialogTitle, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                ResetFormState();
            }
        }
    }
}
