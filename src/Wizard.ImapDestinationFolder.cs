/*
 * Checks the e-mail and password fields, picks an IMAP host and port from ProviderType, signs in
 * and makes sure the folder named in pathTextBox exists on the server. It returns true when that
 * works. A failure in the first attempt sets failed, which starts a second connection, to a
 * replacement host for some providers. Provider 31 can also get a third connection. Each attempt
 * creates its own Imap object and reuses the shared serverHost, serverPort, userName and password
 * fields. When the plain name can't be created, each attempt falls back to the same name with a
 * StringTable prefix. Success reaches the form through SetFolderText and FolderCreated.
 */
using System;
using System.Windows.Forms;
using App.Resources;

namespace QuadeRio
{
	public partial class Wizard : Form
	{
		/// <summary>
		/// Returns false when a required field is empty, which also calls ResetFormState, or when
		/// every attempt still has failed set at the end.
		/// </summary>
		private bool CreateMailFolder()
		{
			int atIndex;
			MailBee.ImapMail.Imap imap = null;
			// failed is the failure marker shared by all attempts. True means the folder could not
			// be confirmed or created, so the next fallback should run.
			var failed = false;
			if (emailTextBox.Text.Trim() == string.Empty ||
				passwordTextBox.Text.Trim() == string.Empty)
			{
				var warning = string.Empty;
				// The warning text depends on ProviderType. For an unlisted type the message stays
				// empty, but the dialog still shows and the method still returns false.
				if (ProviderType == 18)
				{
					warning = StringTable.Get(53830);
				}
				else if (ProviderType == 29)
				{
					warning = StringTable.Get(53925);
				}
				else if (ProviderType == 20)
				{
					warning = StringTable.Get(54024);
				}
				else if (ProviderType == 21)
				{
					warning = StringTable.Get(54119);
				}
				else if (ProviderType == 30)
				{
					warning = StringTable.Get(54224);
				}
				else if (ProviderType == 31)
				{
					warning = StringTable.Get(54327);
				}
				else if (ProviderType == 32)
				{
					warning = StringTable.Get(54442);
				}
				else if (ProviderType == 28)
				{
					warning = StringTable.Get(54541);
				}
				var buttons = MessageBoxButtons.OK;
				var dr = MessageBox.Show(warning, dialogTitle, buttons,
					MessageBoxIcon.Exclamation);
				ResetFormState();
				return false;
			}
			var text = pathTextBox.Text;

			// For provider 21, two substrings of the path are replaced by the same string. Folder
			// creation is skipped for this provider later, so the rewritten path only reaches the
			// exception handler.
			if (ProviderType == 21)
			{
				text = pathTextBox.Text;
				text = text.Replace(StringTable.Get(25759),
					StringTable.Get(9819));
				text = text.Replace(StringTable.Get(7097), StringTable.Get(9819));
			}
			try
			{
				UpdateProgressStatus(-1);
				var loginSuffix = string.Empty;
				// loginSuffix is a suffix added to the login name when the typed address lacks it.
				// Providers 30, 31, 32 and 28 use an empty suffix. Every preset provider uses port
				// 993.
				if (ProviderType == 18 || ProviderType == 29)
				{
					loginSuffix = StringTable.Get(56546);
					serverHost = StringTable.Get(54636);
					serverPort = 993;
				}
				else if (ProviderType == 20)
				{
					loginSuffix = StringTable.Get(56567);
					serverHost = StringTable.Get(54665);
					serverPort = 993;
				}
				else if (ProviderType == 21)
				{
					loginSuffix = StringTable.Get(56588);
					serverHost = StringTable.Get(54718);
					serverPort = 993;
				}
				else if (ProviderType == 30)
				{
					loginSuffix = "";
					serverHost = StringTable.Get(54763);
					serverPort = 993;
				}
				else if (ProviderType == 31)
				{
					loginSuffix = "";
					serverHost = StringTable.Get(54820);
					serverPort = 993;
				}
				else if (ProviderType == 32)
				{
					loginSuffix = "";
					atIndex = emailTextBox.Text.IndexOf('@');
					if (atIndex != -1)
					{
						serverHost = emailTextBox.Text.Substring(atIndex + 1);
					}
					serverPort = 993;
				}
				else if (ProviderType == 28)
				{
					if (serverTextBox.Text.Trim() == string.Empty ||
						portTextBox.Text.Trim() == string.Empty)
					{
						var missingFieldWarning = string.Empty;
						if (serverTextBox.Text.Trim() == string.Empty)
						{
							missingFieldWarning = StringTable.Get(54883);
						}
						else
						{
							missingFieldWarning = StringTable.Get(54940);
						}
						var buttons2 = MessageBoxButtons.OK;
						MessageBox.Show(missingFieldWarning, dialogTitle, buttons2,
							MessageBoxIcon.Exclamation);
                        ResetFormState();
						return false;
					}
					loginSuffix = "";
					serverHost = serverTextBox.Text;
					// A port field reading 993 gives 993, while non-numeric text makes TryParse
					// store 0.
					int.TryParse(portTextBox.Text, out serverPort);
				}
				userName = emailTextBox.Text;
				password = passwordTextBox.Text;
				var loginName = userName; //email
				imap = new MailBee.ImapMail.Imap();
				if (imap.Connect(serverHost, serverPort))
				{
					var login = false;
					// An address that already contains the suffix is used as typed. Otherwise the
					// suffix is appended and loginName keeps that longer form. An empty suffix always
					// matches, because Contains("") is true.
					if (userName.ToLower().Trim().Contains(loginSuffix))
					{
						login = imap.Login(loginName, password);
					}
					else
					{
						login = imap.Login(loginName + loginSuffix, password);
						loginName += loginSuffix;
					}
					if (login)
					{
						// download list folders thuc của server
						var delimiter = string.Empty;
						try
						{
							// The delimiter is taken from the last folder listed. Listing errors
							// are swallowed and leave delimiter empty.
							var serverFolders = imap.DownloadFolders(false, null, StringTable.Get(53549));
							foreach (MailBee.ImapMail.Folder serverFolder
							         in serverFolders)
							{
								delimiter = serverFolder.Delimiter;
							}
						}
						catch
						{
						}
						var flag2 = imap.SelectFolder(StringTable.Get(53549));
						if (ProviderType != 21)
						{
							var folders = imap.DownloadFolders(false, null, text);
							// Creation runs only when the server lists no folder that matches the
							// path.
							if (folders.Count == 0)
							{
								// When the delimiter equals this StringTable value, the plain name
								// is not tried and the prefixed name is created straight away.
								if (delimiter == StringTable.Get(2218))
								{
									failed = true;
								}
								else if (!imap.CreateFolder(text)) // tao nguyen text
								{
									failed = true;
								}
								if (failed)
								{
									text = StringTable.Get(41032) + text;
									if (imap.CreateFolder(text))
									{
										failed = false;
										SetFolderText(text);
										FolderCreated = true;
									}
								}
								// The listing is repeated for whatever name text now holds, plain
								// or prefixed.
								folders = imap.DownloadFolders(false, null,
									text); // load lai list folders de check xem co tao duoc chua

								if (folders.Count == 0)
								{
									// This prefix goes in front of the current name, so after a
									// failed first prefix the name carries both prefixes.
									text = StringTable.Get(49177) + text;//tu dong rename truoc khi create folder
									if (imap.CreateFolder(text))
									{
										folders = imap.DownloadFolders(false, null, text); // load lai de check
										if (folders.Count > 0)
										{
											failed = false;
											SetFolderText(text);
											// A child name is created as a probe. If it then
											// appears in the listing it is deleted again.
											// FolderCreated is set only when creation succeeded
											// but the listing finds nothing.
											text += StringTable.Get(56625);
											if (imap.CreateFolder(text))
											{
												folders = imap.DownloadFolders(false, null, text);
												if (folders.Count > 0)
												{
													imap.DeleteFolder(text);
												}
												else
												{
													FolderCreated = true;
												}
											}
										}
									}
								}
							}
						}
						// Only a successful run stores the suffixed login name back into userName,
						// which the later attempts reuse.
						if (!failed)
						{
							userName = loginName;
						}
					}
					else
					{
						failed = true;
					}
					var flag3 = imap.Disconnect();
				}
				else
				{
					failed = true;
				}
			}
			catch (Exception ex)
			{
				failed = true;
				// When the exception message contains this text, the prefixed name is created on
				// the same connection. Otherwise failed stays true and the fallbacks run.
				if (ex.Message.IndexOf(StringTable.Get(41045), 0) != -1) {
					text = StringTable.Get(41032) + text;
					if (imap.CreateFolder(text))
					{
						failed = false;
						SetFolderText(text);
						FolderCreated = true;
					}
				}
				try { imap?.Disconnect(); } catch { }
			}
			if (failed)
			{
				// Providers 30 and 31 switch to a replacement host. All others retry with the same
				// serverHost and serverPort.
				if (ProviderType == 30)
				{
					serverHost = StringTable.Get(56636);
					serverPort = 993;
				}
				else if (ProviderType == 31)
				{
					serverHost = StringTable.Get(55005);
					serverPort = 993;
				}
				failed = false;
				try
				{
					UpdateStatus(0);
					// The path is read again, which drops any prefix or provider-21 replacement
					// added above.
					text = pathTextBox.Text;
					var loginName = userName; // email
					imap = new MailBee.ImapMail.Imap();
					if (imap.Connect(serverHost, serverPort))
					{
						var loggedIn = false;
						// No suffix is appended here, so the address is used as typed unless the
						// first attempt stored the suffixed form.
						loggedIn = imap.Login(loginName, password);
						if (loggedIn)
						{
							var flag5 = imap.SelectFolder(StringTable.Get(53549));
							if (ProviderType != 21)
							{
								var folderList = imap.DownloadFolders(false, null, text);
								if (folderList.Count == 0)
								{
									if (!imap.CreateFolder(text))
									{
										failed = true;
									}
									if (failed)
									{
										text = StringTable.Get(41032) + text;
										if (imap.CreateFolder(text))
										{
											failed = false;
											SetFolderText(text);
											FolderCreated = true;
										}
									}
								}
							}
						}
						else
						{
							failed = true;
						}
						var flag6 = imap.Disconnect();
					}
					else
					{
						failed = true;
					}
				}
				catch
				{
					failed = true;
					try { imap?.Disconnect(); } catch { }
				}
			}
			// Provider 31 gets a third attempt on another host. The path is read again, as in the
			// second attempt, so a prefix added there is dropped.
			if (failed && ProviderType == 31)
			{
				if (ProviderType == 31)
				{
					serverHost = StringTable.Get(55068);
					serverPort = 993;
				}
				failed = false;
				try
				{
					UpdateStatus(0);
					text = pathTextBox.Text;
					var loginName = userName; // email
					imap = new MailBee.ImapMail.Imap();
					if (imap.Connect(serverHost, serverPort))
					{
						var loggedIn = false;
						loggedIn = imap.Login(loginName, password);
						if (loggedIn)
						{
							var flag5 = imap.SelectFolder(StringTable.Get(53549));
							if (ProviderType != 21)
							{
								var folderList = imap.DownloadFolders(false, null, text);
								if (folderList.Count == 0)
								{
									if (!imap.CreateFolder(text))
									{
										failed = true;
									}
									if (failed)
									{
										text = StringTable.Get(41032) + text;
										if (imap.CreateFolder(text))
										{
											failed = false;
											SetFolderText(text);
											FolderCreated = true;
										}
									}
								}
							}
						}
						else
						{
							failed = true;
						}
						var flag6 = imap.Disconnect();
					}
					else
					{
						failed = true;
					}
				}
				catch
				{
					failed = true;
					try { imap?.Disconnect(); } catch { }
				}
			}
			if (failed)
			{
				return false;
			}
			return true;
		}
	}
}
