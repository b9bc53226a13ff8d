/*
 * Both methods replace the caller's Exchange Web Services client through a ref parameter: they
 * dispose the current client, pick credentials, and assign a new client for ewsUrl. They read the
 * shared form state authStage, msalClient, credential, userName3 and password2. When authStage is
 * 5, a freshly refreshed token overwrites the credential field. The second method can also act as
 * another mailbox. Exceptions are rethrown to the caller, whose variable may then still hold the
 * already disposed client.
 */
using Aspose.Email.Clients.Exchange.WebService;
using System.Windows.Forms;
using System;
using System.Linq;
using App.Resources;
namespace QuadeRio
{
    /// <summary>
    /// EmailDuplicatesWizard UI class
    /// </summary>
    public partial class Wizard : Form
    {
        #region private

        /// <summary>
        /// Recreates the Exchange Web Service client
        /// </summary>
        private void CreateClient(ref IEWSClient ewsClient)
        {
            // The outer catch rethrows, so token or connection failures reach the caller.
            try
            {
                //Clear client credentials before setting again
                try
                {
                    // The old client is disposed before the new one is assigned, because the ref
                    // variable is overwritten below. A failed Dispose is ignored, so creation
                    // still goes ahead.
                    ewsClient.Dispose();
                }
                catch { }
                //Check if MFA O365 is chosen and also use the relevant method to generate credentials.
                if (authStage == 5)
                {
                    var scopes = new string[] { StringTable.GetString(40147) };
                    // Result blocks this thread until the cached accounts are returned.
                    var accounts =
                        msalClient.GetAccountsAsync().Result;
                    // With no cached account, FirstOrDefault passes null. WithForceRefresh skips
                    // any cached access token, so every recreation asks for a new one.
                    var authenticationResult = msalClient.AcquireTokenSilent(scopes, accounts.FirstOrDefault())
                                              .WithForceRefresh(true)
                                              .ExecuteAsync().Result;
                    var accessToken = authenticationResult.AccessToken;
                    // The credential field is overwritten here, so later calls in any auth stage
                    // take the credential branch.
                    credential = new Aspose.Email.Clients.OAuthNetworkCredential(accessToken);
                }

                //Check if credentials are null, if not use them
                if (credential != null)
                {
                    // A non-null credential always takes precedence over the stored user name and
                    // password.
                    ewsClient = EWSClient.GetEWSClient(ewsUrl, credential);
                }
                else
                {
                    //If credentials are null then use the plain credentials ie Username and Password
                    ewsClient = EWSClient.GetEWSClient(ewsUrl, userName3, password2);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Recreates the Exchange Web Service client, impersonating the given user if required
        /// </summary>
        private void CreateImpersonatedClient(ref IEWSClient ewsClient, string loginUserName)
        {
            // This follows the same steps as CreateClient and then optionally impersonates.
            try
            {
                //Clear client credentials before setting again
                try
                {
                    ewsClient.Dispose();
                }
                catch { }
                //Check if MFA O365 is chosen and also use the relevant method to generate credentials.
                if (authStage == 5)
                {
                    var scopes = new string[] { StringTable.GetString(40147) };
                    var accounts =
                        msalClient.GetAccountsAsync().Result;
                    var authenticationResult = msalClient.AcquireTokenSilent(scopes, accounts.FirstOrDefault())
                                              .WithForceRefresh(true)
                                              .ExecuteAsync().Result;
                    var accessToken = authenticationResult.AccessToken;
                    credential = new Aspose.Email.Clients.OAuthNetworkCredential(accessToken);
                }

                //Check if credentials are null, if not use them
                if (credential != null)
                {
                    ewsClient = EWSClient.GetEWSClient(ewsUrl, credential);
                }
                else
                {
                    //If credentials are null then use the plain credentials ie Username and Password
                    ewsClient = EWSClient.GetEWSClient(ewsUrl, userName3, password2);
                }
                //Check if we need to impersonate the user.
                if (groupExpandCheck.Checked)
                {
                    // loginUserName is passed as an SMTP address. If impersonation fails, the
                    // error is rethrown rather than acting as the signed-in user.
                    try
                    {
                        //Use ewsClient impersonation to perform for the user.
                        ewsClient.ImpersonateUser(ItemChoice.SmtpAddress, loginUserName);
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }
            }
            catch
            {
                throw;
            }
        }
        #endregion
    }
}
