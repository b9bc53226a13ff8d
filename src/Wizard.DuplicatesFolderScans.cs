/*
 * Duplicate scans run against an IMAP or Exchange mailbox through three paths that share the same
 * shape. Each path first works out the folder that will receive duplicates, then creates, reuses
 * or deletes it. It then calls ReadFolderStructure with a mode number and the connected client,
 * writes two log lines, and builds a summary chosen by ProviderType and the delete option. Finally
 * it resets the form, shows the summary and opens the report in outputFolder if it exists. The
 * IMAP path uses Chilkat, Aspose ImapClient or MailBee, while the Exchange paths use the shared
 * Client and record the folder in currentFolderPath and createdFolder before scanning.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Aspose.Email.Clients.Exchange.WebService;
using Microsoft.Identity.Client;
using Aspose.Email.Clients.Exchange;
using Aspose.Email.Clients;
using Aspose.Email.Clients.Imap;
using Aspose.Email.Clients.Pop3;
using System.IO;
using System.Diagnostics;
using System.Threading;
using Aspose.Email;
using MailBee;
using NReco.PdfGenerator;
using App.Resources;

namespace QuadeRio
{
    public partial class Wizard : Form
	{
		/// <summary>
		/// Prepares the duplicates folder on the IMAP server, scans the mailbox and reports the result
		/// </summary>
        private void RunImapOperation()
		{
			// The outer try covers the logging, summary and report steps. Any exception here shows
			// its message and resets the form.
			try
			{
				// The inner try covers connecting, preparing the folder and scanning. An exception
				// here shows its message, resets the form and returns before anything is logged or
				// summarised.
				try
				{
					// The Chilkat checkbox selects Chilkat. Otherwise Stage picks the library: 0
					// means Aspose ImapClient, any other value means MailBee.
					if (this.chilkatCheckBox.Checked)
					{
						Chilkat.Imap chilkatImap;
						try
						{
							chilkatImap = new Chilkat.Imap();
							// If construction or unlocking throws, an error box is shown and the
							// method returns at once, before any scan or summary.
							chilkatImap.UnlockComponent(StringTable.GetString(32335));
						}
						catch
						{
							MessageBox.Show(StringTable.GetString(32392), this.dialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
							return;
						}
						// Chilkat always connects with SSL on serverPort. If Connect or Login
						// returns false, no scan runs and the else below throws to the catch
						// that shows the message and resets the form.
						chilkatImap.Ssl = true;
						chilkatImap.Port = this.serverPort;
						if (chilkatImap.Connect(this.serverHost) && chilkatImap.Login(this.userName, this.password))
						{
							// folderName starts as the typed path and becomes the destination folder name
							// passed to the scan.
							string folderName = this.pathTextBox.Text;
							// Folders are prepared only when neither batch nor preview mode is on.
							// When preview is checked and visible, the folder at the plain typed
							// path is deleted instead.
							if (!this.BatchModeCheckBox.Checked && !this.PreviewCheckBox.Checked)
							{
								try
								{
									// Without delete, the name is path + separator + userName3.
									// When FolderCreated is set, a different separator is used and
									// the dots in userName3 become underscores, so "a.b" turns
									// into "a_b".
									if (!this.deleteCheckBox.Checked)
									{
										string accountFolderName = this.userName3;
										if (this.FolderCreated)
										{
											accountFolderName = accountFolderName.Replace('.', '_');
											folderName = string.Concat(folderName, StringTable.GetString(2218), accountFolderName);
										}
										else
										{
											folderName = string.Concat(folderName, StringTable.GetString(29675), this.userName3);
										}
									}
									// ProviderType 21, 30 and 28 never get a new folder. They
									// either keep the plain typed path or, in delete mode, delete
									// that folder and scan with an empty name.
									if (this.ProviderType == 21 || this.ProviderType == 30 || this.ProviderType == 28)
									{
										if (!this.deleteCheckBox.Checked)
										{
											folderName = this.pathTextBox.Text;
										}
										else
										{
											try
											{
												chilkatImap.DeleteMailbox(folderName);
											}
											catch
											{
											}
											// An empty folder name is what the scan receives in
											// delete mode.
											folderName = string.Empty;
										}
									}
									else if (!this.deleteCheckBox.Checked)
									{
										// Chilkat creates the folder without checking whether it
										// exists. Any exception in this preparation block is
										// caught, so the scan still runs with the computed name.
										chilkatImap.CreateMailbox(folderName);
									}
									else
									{
										try
										{
											chilkatImap.DeleteMailbox(folderName);
										}
										catch
										{
										}
										folderName = string.Empty;
									}
								}
								catch
								{
								}
							}
							else if (this.PreviewCheckBox.Checked && this.PreviewCheckBox.Visible)
							{
								// Deletion errors are ignored so that the preview scan still
								// happens.
								try
								{
									chilkatImap.DeleteMailbox(folderName);
								}
								catch
								{
								}
							}
							// Mode 13 passes the Chilkat client in the eighth argument and leaves
							// the Aspose and MailBee slots null.
							this.ReadFolderStructure(13, null, null, folderName, "", "", null, chilkatImap, null);
							try
							{
								// Disconnect errors are ignored so that the summary is still
								// shown.
								chilkatImap.Disconnect();
							}
							catch
							{
							}
						}
						else
						{
							throw new System.Exception(StringTable.GetString(47792));
						}
					}
					else
					{
						string folderName = this.pathTextBox.Text;
						ImapClient imapClient = null;
						// The MailBee object is always constructed, so it is non-null at the scan
						// call even when Stage is 0.
						MailBee.ImapMail.Imap imap = new MailBee.ImapMail.Imap();
						if (this.Stage == 0)
						{
							// The Aspose client gets a 400000 ms timeout and automatic security
							// negotiation.
							imapClient = new ImapClient(this.serverHost, this.serverPort, this.userName, this.password);
							((EmailClient)imapClient).Timeout = 400000;
							((EmailClient)imapClient).SecurityOptions = SecurityOptions.Auto;
							if (!this.BatchModeCheckBox.Checked && !this.PreviewCheckBox.Checked)
							{
								try
								{
									if (!this.deleteCheckBox.Checked)
									{
										string accountFolderName = this.userName3;
										if (this.FolderCreated)
										{
											accountFolderName = accountFolderName.Replace('.', '_');
											folderName = string.Concat(folderName, StringTable.GetString(2218), accountFolderName);
										}
										else
										{
											folderName = string.Concat(folderName, StringTable.GetString(29675), this.userName3);
										}
									}
									if (this.ProviderType == 21 || this.ProviderType == 30 || this.ProviderType == 28)
									{
										if (!this.deleteCheckBox.Checked)
										{
											folderName = this.pathTextBox.Text;
										}
										else
										{
											try
											{
												imapClient.DeleteFolder(folderName);
											}
											catch
											{
											}
											folderName = string.Empty;
										}
									}
									else if (!this.deleteCheckBox.Checked)
									{
										// The folder is created only when ExistFolder reports it
										// missing, so a rerun reuses an existing folder.
										if (!imapClient.ExistFolder(folderName))
										{
											imapClient.CreateFolder(folderName);
										}
									}
									else
									{
										try
										{
											imapClient.DeleteFolder(folderName);
										}
										catch
										{
										}
										folderName = string.Empty;
									}
								}
								catch
								{
								}
							}
							else if (this.PreviewCheckBox.Checked && this.PreviewCheckBox.Visible)
							{
								try
								{
									imapClient.DeleteFolder(folderName);
								}
								catch
								{
								}
							}
						}
						else
						{
							try
							{
								// This replaces the MailBee object from above. If connect or login
								// fails, preparation is skipped but the scan below still runs.
								imap = new MailBee.ImapMail.Imap();
								if (imap.Connect(this.serverHost, this.serverPort) && imap.Login(this.userName, this.password))
								{
									if (!this.BatchModeCheckBox.Checked && !this.PreviewCheckBox.Checked)
									{
										if (!this.deleteCheckBox.Checked)
										{
											string accountFolderName = this.userName3;
											if (this.FolderCreated)
											{
												accountFolderName = accountFolderName.Replace('.', '_');
												folderName = string.Concat(folderName, StringTable.GetString(2218), accountFolderName);
											}
											else
											{
												folderName = string.Concat(folderName, StringTable.GetString(29675), this.userName3);
											}
										}
										if (this.ProviderType == 21 || this.ProviderType == 30 || this.ProviderType == 28)
										{
											if (!this.deleteCheckBox.Checked)
											{
												folderName = this.pathTextBox.Text;
											}
											else
											{
												try
												{
													imap.DeleteFolder(folderName);
												}
												catch
												{
												}
												folderName = string.Empty;
											}
										}
										else if (!this.deleteCheckBox.Checked)
										{
											// DownloadFolders uses the folder name as the match
											// pattern, and a count of zero means the folder must
											// be created.
											MailBee.ImapMail.FolderCollection folders = imap.DownloadFolders(false, null, folderName);
											if (folders.Count == 0)
											{
												imap.CreateFolder(folderName);
											}
										}
										else
										{
											try
											{
												imap.DeleteFolder(folderName);
											}
											catch
											{
											}
											folderName = string.Empty;
										}
									}
									else if (this.PreviewCheckBox.Checked && this.PreviewCheckBox.Visible)
									{
										try
										{
											imap.DeleteFolder(folderName);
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
						}
						// Both client references are passed. With Stage 0 the MailBee object is
						// unconnected; otherwise imapClient is null.
						this.ReadFolderStructure(13, null, null, folderName, "", "", imapClient, null, imap);
						try
						{
							// Cleanup follows the same Stage test: the Aspose client is disposed,
							// or MailBee is disconnected.
							if (this.Stage == 0)
							{
								imapClient.Dispose();
							}
							else
							{
								imap.Disconnect();
							}
						}
						catch
						{
						}
					}
				}
				catch (System.Exception exception)
				{
					MessageBox.Show(exception.Message);
					this.ResetFormState();
					return;
				}
				string summary;
				// useAlternateText picks the base summary text here and the second log line below.
				if (this.useAlternateText)
				{
					summary = StringTable.GetString(28919);
				}
				else
				{
					summary = StringTable.GetString(28958);
				}
				// The summary shows the trimmed typed path, not the folder name extended with
				// userName3.
				string typedPath = this.pathTextBox.Text.Trim();
				try
				{
					string logLine = string.Empty;
					// Delete mode logs a fixed line. Otherwise the log line is a prefix followed
					// by the trimmed path.
					if (!this.deleteCheckBox.Checked)
					{
						logLine = string.Concat(StringTable.GetString(28740), this.pathTextBox.Text.Trim());
					}
					else
					{
						logLine = StringTable.GetString(32479);
					}
					this.AppendToLogFile(logLine);
					if (this.useAlternateText)
					{
						this.AppendToLogFile(StringTable.GetString(28779));
					}
					else
					{
						this.AppendToLogFile(StringTable.GetString(28834));
					}
				}
				catch
				{
				}
				// Each listed ProviderType adds its own suffix. In delete mode no path is
				// appended; otherwise the path is appended. Any other type leaves only the base
				// text.
				if (this.deleteCheckBox.Checked)
				{
					if (this.ProviderType == 18)
					{
						summary = string.Concat(summary, StringTable.GetString(32516));
					}
					else if (this.ProviderType == 29)
					{
						summary = string.Concat(summary, StringTable.GetString(32678));
					}
					else if (this.ProviderType == 20)
					{
						summary = string.Concat(summary, StringTable.GetString(32844));
					}
					else if (this.ProviderType == 21)
					{
						summary = string.Concat(summary, StringTable.GetString(33006));
					}
					else if (this.ProviderType == 30)
					{
						summary = string.Concat(summary, StringTable.GetString(33178));
					}
					else if (this.ProviderType == 31)
					{
						summary = string.Concat(summary, StringTable.GetString(33348));
					}
					else if (this.ProviderType == 32)
					{
						summary = string.Concat(summary, StringTable.GetString(33530));
					}
					else if (this.ProviderType == 28)
					{
						summary = string.Concat(summary, StringTable.GetString(33696));
					}
				}
				else if (this.ProviderType == 18)
				{
					summary = string.Concat(summary, StringTable.GetString(33846), typedPath);
				}
				else if (this.ProviderType == 29)
				{
					summary = string.Concat(summary, StringTable.GetString(33978), typedPath);
				}
				else if (this.ProviderType == 20)
				{
					summary = string.Concat(summary, StringTable.GetString(34114), typedPath);
				}
				else if (this.ProviderType == 21)
				{
					summary = string.Concat(summary, StringTable.GetString(34246), typedPath);
				}
				else if (this.ProviderType == 30)
				{
					summary = string.Concat(summary, StringTable.GetString(34388), typedPath);
				}
				else if (this.ProviderType == 31)
				{
					summary = string.Concat(summary, StringTable.GetString(34528), typedPath);
				}
				else if (this.ProviderType == 32)
				{
					summary = string.Concat(summary, StringTable.GetString(34680), typedPath);
				}
				else if (this.ProviderType == 28)
				{
					summary = string.Concat(summary, StringTable.GetString(34816), typedPath);
				}
				// The form is reset before any message. On this path the report opens before the
				// summary box, whereas the Exchange paths open it afterwards.
				this.ResetFormState();
				string reportPath = this.outputFolder + StringTable.GetString(29552);
				if (File.Exists(reportPath))
				{
					// The report is opened through a program named in StringTable, and only if the
					// file already exists.
					Process.Start(StringTable.GetString(29581), reportPath);
				}
				Wizard.TopMostMessageBox.Show(summary, this.dialogTitle);
				// A second box follows only when showSecondMessage is set. hasSearchCompleted
				// chooses between alternatePrefix plus a text and a fixed text.
				if (this.showSecondMessage)
				{
					if (this.hasSearchCompleted)
					{
						summary = this.alternatePrefix + StringTable.GetString(29094);
					}
					else
					{
						summary = StringTable.GetString(29304);
					}
					Wizard.TopMostMessageBox.Show(summary, this.dialogTitle);
				}
			}
			catch (System.Exception exception1)
			{
				MessageBox.Show(exception1.Message);
				this.ResetFormState();
			}
		}

		/// <summary>
		/// Prepares the duplicates folder in the Exchange mailbox, scans it and reports the result
		/// </summary>
		private void RunExchangeOperation()
		{
			try
			{
				// Batch mode skips folder creation, leaving currentFolderPath and createdFolder as
				// they were.
				if (!this.BatchModeCheckBox.Checked)
				{
					string folderName = string.Empty;
					if (!this.deleteCheckBox.Checked)
					{
						// Unlike IMAP, userName3 is appended without replacing its dots.
						folderName = string.Concat(this.pathTextBox.Text, StringTable.GetString(29675), this.userName3);
					}
					else
					{
						folderName = string.Empty;
					}
					this.currentFolderPath = folderName;
					IEWSClient client = this.Client;
					string parentFolderUri = string.Empty;
					// The parent is RootUri when the public-folder box is hidden, or visible and
					// checked. It is a fixed StringTable value only when the box is visible and
					// unchecked.
					if (!this.publicFolderCheckBox.Visible)
					{
						parentFolderUri = this.mailboxInfo.RootUri;
					}
					else if (this.publicFolderCheckBox.Checked)
					{
						parentFolderUri = this.mailboxInfo.RootUri;
					}
					else
					{
						parentFolderUri = StringTable.GetString(34935);
					}
					if (!this.deleteCheckBox.Checked)
					{
						// CreateFolder is called without an existence check, and its result is
						// kept in createdFolder.
						this.createdFolder = client.CreateFolder(parentFolderUri, folderName);
					}
				}
				// Mode 11 passes no client or folder arguments. The fields set above are assigned
				// before this call.
				this.ReadFolderStructure(11, null, null, "", "", "", null, null, null);
				string summary;
				if (this.useAlternateText)
				{
					summary = StringTable.GetString(28919);
				}
				else
				{
					summary = StringTable.GetString(28958);
				}
				try
				{
					string logLine = string.Empty;
					if (this.deleteCheckBox.Checked)
					{
						// In delete mode the same fixed line as the IMAP path is logged.
						logLine = StringTable.GetString(32479);
					}
					else
					{
						logLine = string.Concat(StringTable.GetString(28740), this.pathTextBox.Text.Trim());
					}
					this.AppendToLogFile(logLine);
					if (this.useAlternateText)
					{
						this.AppendToLogFile(StringTable.GetString(28779));
					}
					else
					{
						this.AppendToLogFile(StringTable.GetString(28834));
					}
				}
				catch
				{
				}
				string typedPath = this.pathTextBox.Text.Trim();
				// The summary distinguishes only ProviderType 25 from every other type.
				if (this.deleteCheckBox.Checked)
				{
					if (this.ProviderType == 25)
					{
						summary = string.Concat(summary, StringTable.GetString(34976));
					}
					else
					{
						summary = string.Concat(summary, StringTable.GetString(35148));
					}
				}
				else if (this.ProviderType == 25)
				{
					summary = string.Concat(summary, StringTable.GetString(35322), typedPath);
				}
				else
				{
					summary = string.Concat(summary, StringTable.GetString(35464), typedPath);
				}
				this.ResetFormState();
				Wizard.TopMostMessageBox.Show(summary, this.dialogTitle);
				if (this.showSecondMessage)
				{
					if (this.hasSearchCompleted)
					{
						summary = this.alternatePrefix + StringTable.GetString(29094);
					}
					else
					{
						summary = StringTable.GetString(29304);
					}
					Wizard.TopMostMessageBox.Show(summary, this.dialogTitle);
				}
				// The report opens after the message boxes have been shown.
				string reportPath = this.outputFolder + StringTable.GetString(29552);
				if (File.Exists(reportPath))
				{
					Process.Start(StringTable.GetString(29581), reportPath);
				}
			}
			catch (System.Exception exception)
			{
				MessageBox.Show(exception.Message);
				this.ResetFormState();
			}
		}

		/// <summary>
		/// Prepares the duplicates folder in the Exchange mailbox without batch mode, scans it and reports the result
		/// </summary>
		private void RunExchangeSimpleOperation()
		{
			try
			{
				// This variant has no batch check, so folder creation runs every time unless
				// delete is checked.
				string folderName = string.Empty;
				if (!this.deleteCheckBox.Checked)
				{
					folderName = string.Concat(this.pathTextBox.Text, StringTable.GetString(29675), this.userName3);
				}
				else
				{
					folderName = string.Empty;
				}
				this.currentFolderPath = folderName;
				IEWSClient client = this.Client;
				string parentFolderUri = string.Empty;
				if (!this.publicFolderCheckBox.Visible)
				{
					parentFolderUri = this.mailboxInfo.RootUri;
				}
				else if (this.publicFolderCheckBox.Checked)
				{
					parentFolderUri = this.mailboxInfo.RootUri;
				}
				else
				{
					parentFolderUri = StringTable.GetString(34935);
				}
				if (!this.deleteCheckBox.Checked)
				{
					this.createdFolder = client.CreateFolder(parentFolderUri, folderName);
				}
				// The scan runs in mode 23 rather than the mode 11 used by the batch-aware
				// Exchange path.
				this.ReadFolderStructure(23, null, null, "", "", "", null, null, null);
				string summary;
				if (this.useAlternateText)
				{
					summary = StringTable.GetString(28919);
				}
				else
				{
					summary = StringTable.GetString(28958);
				}
				try
				{
					string logLine = string.Empty;
					if (this.deleteCheckBox.Checked)
					{
						logLine = StringTable.GetString(32479);
					}
					else
					{
						logLine = string.Concat(StringTable.GetString(28740), this.pathTextBox.Text.Trim());
					}
					this.AppendToLogFile(logLine);
					if (this.useAlternateText)
					{
						this.AppendToLogFile(StringTable.GetString(28779));
					}
					else
					{
						this.AppendToLogFile(StringTable.GetString(28834));
					}
				}
				catch
				{
				}
				string typedPath = this.pathTextBox.Text.Trim();
				// The summary text does not depend on ProviderType here.
				if (this.deleteCheckBox.Checked)
				{
					summary = string.Concat(summary, StringTable.GetString(35608));
				}
				else
				{
					summary = string.Concat(summary, StringTable.GetString(35774), typedPath);
				}
				this.ResetFormState();
				Wizard.TopMostMessageBox.Show(summary, this.dialogTitle);
				if (this.showSecondMessage)
				{
					if (this.hasSearchCompleted)
					{
						summary = this.alternatePrefix + StringTable.GetString(29094);
					}
					else
					{
						summary = StringTable.GetString(29304);
					}
					Wizard.TopMostMessageBox.Show(summary, this.dialogTitle);
				}
				string reportPath = this.outputFolder + StringTable.GetString(29552);
				if (File.Exists(reportPath))
				{
					Process.Start(StringTable.GetString(29581), reportPath);
				}
			}
			catch (System.Exception exception)
			{
				// Any exception, including one from CreateFolder, shows its message and resets the
				// form without writing a log or summary.
				MessageBox.Show(exception.Message);
				this.ResetFormState();
			}
		}
    }
}
