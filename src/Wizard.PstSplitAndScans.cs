/*
 * Runs the duplicate scans started from the wizard form and splits the output mailbox file by
 * size. Each ScanFolders method passes its own mode number and the path from pathTextBox to
 * ReadFolderStructure, then logs the run, resets the form, shows one or two top-most dialogs, and
 * opens the report file and, in most variants, the scanned folder. CheckPstSize takes the current
 * write folders by reference. Once the file at currentPstPath passes the selected limit, it
 * replaces pstStorage with a new numbered file and rebuilds the same folder path inside it. The
 * fields are state shared by all these calls: the open storage, the split counter and the flags
 * that pick message texts.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Aspose.Email.Storage.Pst;
using App.Resources;


namespace QuadeRio
{
    public partial class Wizard : Form
    {
		/// <summary>
		/// Selects the split limit in CheckPstSize: 0 gives 2 GiB, 1 gives 5 GiB, 2 gives 10 GiB
		/// and 3 gives 20 GiB; any other value keeps the 2 GiB default.
		/// </summary>
		private int   sizeLimitIndex =  0;
		/// <summary>
		/// Set to true by CheckPstSize whenever it starts a new output file.
		/// </summary>
		private bool  isPstSplit = false;
		/// <summary>
		/// Path of the first output file; every split file name is built from it by dropping its
		/// last four characters.
		/// </summary>
		private string basePstPath = null;
		/// <summary>
		/// File whose size CheckPstSize measures; it is moved to the newest split file after each
		/// split.
		/// </summary>
		private string currentPstPath = null;
		private string baseDisplayName = null;
		/// <summary>
		/// Counts splits and gives each new file and display name its suffix; it is incremented
		/// before use, so the first split gets 1, and nothing shown resets it.
		/// </summary>
		private int   pstSplitCount = 0;
		/// <summary>
		/// Output storage currently being written; CheckPstSize disposes it and assigns a new one
		/// on every split.
		/// </summary>
		private PersonalStorage pstStorage = null;
		private CheckBox keepFolderStructureCheckBox = null;
		private List<string> collectedAddresses = new List<string>();

		/// <summary>
		/// FileInfo.Length is read from disk on every call, so the limit is compared against what
		/// has actually been written so far. strTreePath is not read here. An exception from the
		/// size check or from creating the new file reaches the caller, which logs the message as
		/// failed; one from finding the folders in the new file leaves the writing at its root.
		/// </summary>
		public void CheckPstSize(ref FolderInfo folderInfo_Write, string strTreePath, string strCurrentFolder, ref FolderInfo folderInfo_WriteBkp)
		{
			try
			{
				long lngTmp = new FileInfo(currentPstPath).Length;
				sizeLimitIndex = signatureComboBox.SelectedIndex;
				long sizeLimit = 2147483648;
				if (sizeLimitIndex == 0)
				{
					sizeLimit = 2147483648;
				}
				else if (sizeLimitIndex == 1)
				{    //5 GB
					sizeLimit = 5368709120;
				}
				else if (sizeLimitIndex == 2)
				{
					sizeLimit = 10737418240;
				}
				else if (sizeLimitIndex == 3)
				{
					sizeLimit = 21474836480;
				}

				// Strictly greater: a file of exactly the limit size does not trigger a split.
				// Example: with sizeLimitIndex 1, a file of 5368709121 bytes splits and one of
				// 5368709120 does not.
				if (lngTmp > sizeLimit)
				{
					isPstSplit = true;
					pstSplitCount++;
					// The old storage is disposed before the new file is created, so from here on
					// the only writable store is the new one.
					pstStorage.Dispose();
					string newPath = basePstPath;
					// Example: with pstSplitCount now 2, the name becomes basePstPath without its
					// last four characters, then table string 9819, then "2", then table string
					// 40476.
					newPath = newPath.Remove(newPath.Length - 4, 4);
					newPath = newPath + StringTable.Get(9819) + pstSplitCount.ToString() + StringTable.Get(40476);
					
					currentPstPath = newPath;

					pstStorage = PersonalStorage.Create(newPath, FileFormatVersion.Unicode);

					string displayName = baseDisplayName + StringTable.Get(9819) + pstSplitCount.ToString();
					
					pstStorage.Store.ChangeDisplayName(displayName);
					// Both ref arguments point at the new root first, so folderInfo_WriteBkp is
					// left at the root while folderInfo_Write descends below.
					folderInfo_Write = pstStorage.RootFolder;
					folderInfo_WriteBkp = folderInfo_Write;
					try
					{
						// Walks strCurrentFolder one backslash-separated segment at a time and
						// finds or creates each folder under the new root, so writing resumes at
						// the same path. Example: "A\B" first resolves "A" under the root, then
						// "B" under "A", and the loop ends there.
						string folderPath = strCurrentFolder.Substring(0, strCurrentFolder.Length);
						int intTmp = 1;
						while (intTmp != -1)
						{
							intTmp = folderPath.IndexOf('\\');
							if (intTmp != -1)
							{
								string folderName = folderPath.Substring(0, intTmp);
								try
								{
									// Cuts the segment at the last occurrence of table string
									// 10861. When the marker is absent, LastIndexOf returns -1,
									// Substring throws, and the empty catch leaves the segment
									// unchanged.
									folderName = folderName.Substring(0, folderName.LastIndexOf(StringTable.Get(10861)));
								}
								catch
								{ }

								// GetSubFolder is tried before AddSubFolder so that a folder
								// already created in this file is reused rather than added a
								// second time.
								FolderInfo subFolder = folderInfo_Write.GetSubFolder(folderName);
								if (subFolder == null)
									folderInfo_Write = folderInfo_Write.AddSubFolder(folderName);
								else
									folderInfo_Write = subFolder;

								// Drops the segment just handled together with its backslash; the
								// remaining text is processed on the next pass.
								folderPath = folderPath.Remove(0, intTmp + 1);
							}
							else
							{
								// The last segment, or the whole path if it has no backslash, is
								// resolved in the same way, and then the loop exits through the
								// break.
								try
								{
									folderPath = folderPath.Substring(0, folderPath.LastIndexOf(StringTable.Get(10861)));
								}
								catch
								{ }

								FolderInfo subFolder = folderInfo_Write.GetSubFolder(folderPath);
								if (subFolder == null)
								{
									FolderInfo tmpFol = folderInfo_Write.AddSubFolder(folderPath);
									folderInfo_Write = tmpFol;
								}
								else
								{
									folderInfo_Write = subFolder;
								}

								break;
							}

						}


					}
					catch
					{ }
				}
			}
			catch
			{ throw; }
		}

		/// <summary>
		/// Runs mode 2. The message and log texts are the same as in ScanFoldersSingle,
		/// ScanFoldersOpenDir and ScanFoldersPlain; only the mode number differs. Any exception in
		/// the scan or afterwards is shown in a plain message box and the form is reset.
		/// </summary>
		private void ScanFoldersFull()
		{
			try
			{
				ReadFolderStructure(2, null, null, pathTextBox.Text, "", "", null, null, null);

				string message;
				if (useAlternateText == true)
				{
					message = StringTable.Get(28919);
				}
				else
				{
					message = StringTable.Get(28958);
				}
				message += StringTable.Get(29027) + pathTextBox.Text.Trim();

				// Logging has its own empty catch, so a failed log write does not skip the dialogs
				// or the opening of the report and folder.
				try
				{
					string logLine = StringTable.Get(28740) + pathTextBox.Text.Trim();
					AppendToLogFile(logLine);
					if (useAlternateText == true)
					{
						AppendToLogFile(StringTable.Get(28779));
					}
					else
					{
						AppendToLogFile(StringTable.Get(28834));
					}
				}
				catch
				{
				}

				// The path is captured before ResetFormState, so the folder opened later is the
				// one that was scanned even if the reset changes the text box.
				var scannedPath = pathTextBox.Text;
				ResetFormState();
				
				DialogResult result = TopMostMessageBox.Show(message, dialogTitle);

				// The second dialog uses alternatePrefix plus a table string when
				// hasSearchCompleted is true, and a fixed table string otherwise.
				if (showSecondMessage == true)
				{
					if (hasSearchCompleted == true)
						message = alternatePrefix + StringTable.Get(29094);
					else
						message = StringTable.Get(29304);
					TopMostMessageBox.Show(message, dialogTitle);
				}

				string logFilePath = outputFolder + StringTable.Get(29552);
				if (System.IO.File.Exists(logFilePath))
				{
					// The report is opened only if the file exists, by starting the program named
					// in table string 29581 with the report path as its argument.
					Process fileProcess = Process.Start(StringTable.Get(29581), logFilePath);
				}

				if (Directory.Exists(scannedPath))
				{
					Process folderProcess = Process.Start(StringTable.Get(29581), scannedPath);
				}

			}
			catch (Exception ex)
			{
				DialogResult open = MessageBox.Show(ex.Message);
				ResetFormState();
			}

		}

		/// <summary>
		/// Runs mode 29. Unlike the other variants, the path is not added to the message, no path
		/// line is logged, and only the report is opened, never the scanned folder.
		/// </summary>
		private void ScanFoldersClearing()
		{
			try
			{
				// Clear requires collectedAddresses to have been assigned; otherwise the exception
				// lands in the catch below and no scan runs.
				collectedAddresses.Clear();

				ReadFolderStructure(29, null, null, pathTextBox.Text, "", "", null, null, null);
				// The scan keeps one fingerprint per message read, so the repeats are the
				// fingerprints beyond the distinct ones.
				string found = StringTable.GetString(11041) + (collectedAddresses.Count - new HashSet<string>(collectedAddresses).Count);
				string message;
				if (useAlternateText == true)
				{
					message = StringTable.Get(49475) + found;
				}
				else
					message = StringTable.Get(49542) + found;

				string logLine;
				try
				{
					if (useAlternateText == true)
					{
						logLine = StringTable.Get(49639) + found;
						AppendToLogFile(logLine);
					}
					else
					{
						logLine = StringTable.Get(49722) + found;
						AppendToLogFile(logLine);
					}
				}
				catch
				{ }
				// The form is reset here before the dialogs, as in the other variants, so it is
				// already reset while the dialogs are shown.
				ResetFormState();
				DialogResult result = TopMostMessageBox.Show(message, dialogTitle);

				if (showSecondMessage == true)
				{
					if (hasSearchCompleted == true)
						message = alternatePrefix + StringTable.Get(49835);
					else
						message = StringTable.Get(50113);
					DialogResult secondResult = TopMostMessageBox.Show(message, dialogTitle);
				}

				string logFilePath = outputFolder + StringTable.Get(29552);
				if (System.IO.File.Exists(logFilePath))
				{
					Process fileProcess = Process.Start(StringTable.Get(29581), logFilePath);
				}
			}
			catch (Exception ex)
			{
				DialogResult next = MessageBox.Show(ex.Message);
				ResetFormState();
			}
		}

		/// <summary>
		/// Runs mode 28. Adding the path to the message, logging the path line and opening the
		/// scanned folder all happen only when keepFolderStructureCheckBox is checked.
		/// </summary>
		private void ScanFoldersSubfolders()
		{
			try
			{
				collectedAddresses.Clear();
				
				ReadFolderStructure(28, null, null, pathTextBox.Text, "", "", null, null, null);

				string message;
				if (useAlternateText == true)
				{
					message = StringTable.Get(50399);
				}
				else
				{
					message = StringTable.Get(50468);
				}

				if (keepFolderStructureCheckBox.Checked == true)	message += StringTable.Get(50567) + pathTextBox.Text.Trim();

				string logLine;
				try
				{
					if (keepFolderStructureCheckBox.Checked == true)
					{
						logLine = StringTable.Get(50658) + pathTextBox.Text.Trim();
						AppendToLogFile(logLine);
					}

					// This log line is written whether or not the checkbox is checked.
					if (useAlternateText == true)
					{
						logLine = StringTable.Get(50709);
						AppendToLogFile(logLine);
					}
					else
					{
						logLine = StringTable.Get(50794);
						AppendToLogFile(logLine);
					}
				}
				catch
				{ }

				var scannedPath = pathTextBox.Text;
				ResetFormState();
				DialogResult next = TopMostMessageBox.Show(message, dialogTitle);

				if (showSecondMessage == true)
				{
					if (hasSearchCompleted == true)
						message = alternatePrefix + StringTable.Get(50909);
					else
						message = StringTable.Get(50113);
					DialogResult next1 = TopMostMessageBox.Show(message, dialogTitle);
				}

				string logFilePath = outputFolder + StringTable.Get(29552);
				if (System.IO.File.Exists(logFilePath))
				{
					Process fileProcess = Process.Start(StringTable.Get(29581), logFilePath);
				}

				// Both conditions must hold: the checkbox is checked and the captured path exists
				// as a directory.
				if (keepFolderStructureCheckBox.Checked == true)
				if (Directory.Exists(scannedPath))
				{
					Process folderProcess = Process.Start(StringTable.Get(29581), scannedPath);
				}


			}
			catch (Exception ex)
			{ 
				MessageBox.Show(ex.Message);
				ResetFormState();
			}
		}

		/// <summary>
		/// Runs mode 25 after clearing collectedAddresses. The flow is the same as in
		/// ScanFoldersFull, but the message, log and second-dialog texts come from their own table
		/// entries.
		/// </summary>
		private void ScanFoldersAlt()
		{
			try
			{
				collectedAddresses.Clear();
				
				ReadFolderStructure(25, null, null, pathTextBox.Text, "", "", null, null, null);

				string message;
				if (useAlternateText == true)
				{
					message = StringTable.Get(51157);
				}
				else
				{
					message = StringTable.Get(51230);
				}
				
				message += StringTable.Get(29027) + pathTextBox.Text.Trim();

				
				try
				{
					string logLine = StringTable.Get(28740) + pathTextBox.Text.Trim();
					AppendToLogFile(logLine);
					
					if (useAlternateText == true)
					{
						logLine = StringTable.Get(51333);
						AppendToLogFile(logLine);
					}
					else
					{
						logLine = StringTable.Get(51422);
						AppendToLogFile(logLine);
					}
				}
				catch
				{ }

				var scannedPath = pathTextBox.Text;
				ResetFormState();
				
				DialogResult next = TopMostMessageBox.Show(message, dialogTitle);

				if (showSecondMessage == true)
				{
					if (hasSearchCompleted == true)
						message = alternatePrefix + StringTable.Get(51541);
					else
						message = StringTable.Get(51781);
					TopMostMessageBox.Show(message, dialogTitle);
				}

				string logFilePath = outputFolder + StringTable.Get(29552);
				if (System.IO.File.Exists(logFilePath))
				{
					Process fileProcess = Process.Start(StringTable.Get(29581), logFilePath);
				}

				if (Directory.Exists(scannedPath))
				{
					Process folderProcess = Process.Start(StringTable.Get(29581), scannedPath);
				}

			}
			catch (Exception ex)
			{
				DialogResult open = MessageBox.Show(ex.Message);
				ResetFormState();
			}

		}

		/// <summary>
		/// Runs mode 24 after clearing collectedAddresses. It follows the ScanFoldersAlt flow with
		/// its own message, log and second-dialog texts.
		/// </summary>
		private void ScanFoldersBasic()
		{
			try
			{
				collectedAddresses.Clear();

				ReadFolderStructure(24, null, null, pathTextBox.Text, "", "", null, null, null);

				string message;
				if (useAlternateText == true)
				{
					message = StringTable.Get(52059);
				}
				else
					message = StringTable.Get(52126);

				message += StringTable.Get(29027) + pathTextBox.Text.Trim();

				string logLine;
				try
				{
					logLine = StringTable.Get(28740) + pathTextBox.Text.Trim();

					AppendToLogFile(logLine);


					if (useAlternateText == true)
					{
						logLine = StringTable.Get(52223);
						AppendToLogFile(logLine);
					}
					else
					{
						logLine = StringTable.Get(52306);
						AppendToLogFile(logLine);
					}

				}
				catch
				{ }

				var scannedPath = pathTextBox.Text;
				ResetFormState();

				DialogResult next = TopMostMessageBox.Show(message, dialogTitle);

				if (showSecondMessage == true)
				{
					if (hasSearchCompleted == true)
					{
						message = alternatePrefix + StringTable.Get(52419);
					}
					else
					{
						message = StringTable.Get(52677);
					}
					DialogResult next1 = TopMostMessageBox.Show(message, dialogTitle);
				}

				string logFilePath = outputFolder + StringTable.Get(29552);
				if (System.IO.File.Exists(logFilePath))
				{
					Process fileProcess = Process.Start(StringTable.Get(29581), logFilePath);
				}

				if (Directory.Exists(scannedPath))
				{
					Process folderProcess = Process.Start(StringTable.Get(29581), scannedPath);
				}

			}
			catch (Exception ex)
			{
				DialogResult result = MessageBox.Show(ex.Message);
				ResetFormState();
			}

		}

		/// <summary>
		/// Runs mode 19. It does not clear collectedAddresses first, unlike modes 24, 25, 28 and
		/// 29.
		/// </summary>
		private void ScanFoldersSingle()
		{
			try
			{
				ReadFolderStructure(19, null, null, pathTextBox.Text, "", "", null, null, null);

				string message;
				if (useAlternateText == true)
				{
					message = StringTable.Get(28919);

				}
				else
				{
					message = StringTable.Get(28958);
				}

				message += StringTable.Get(29027) + pathTextBox.Text.Trim();

				try
				{
					string logLine = StringTable.Get(28740) + pathTextBox.Text.Trim();
					AppendToLogFile(logLine);
					if (useAlternateText == true)
					{
						AppendToLogFile(StringTable.Get(28779));
					}
					else
					{
						AppendToLogFile(StringTable.Get(28834));
					}
				}
				catch
				{
				}

				var scannedPath = pathTextBox.Text;
				ResetFormState();
				
				DialogResult result = TopMostMessageBox.Show(message, dialogTitle);

				if (showSecondMessage == true)
				{
					if (hasSearchCompleted == true)
					{
						message = alternatePrefix + StringTable.Get(29094);
					}
					else
						message = StringTable.Get(29304);
					DialogResult secondResult = TopMostMessageBox.Show(message, dialogTitle);
				}


				string logFilePath = outputFolder + StringTable.Get(29552);

				if (System.IO.File.Exists(logFilePath))
				{
					Process fileProcess = Process.Start(StringTable.Get(29581), logFilePath);
				}

				if (Directory.Exists(scannedPath))
					Process.Start(StringTable.Get(29581), scannedPath);
			}
			catch (Exception ex)
			{
				DialogResult open = MessageBox.Show(ex.Message);
				ResetFormState();
			}

		}
		
		/// <summary>
		/// Runs mode 1, with the same texts as modes 2, 5 and 19, and does not clear
		/// collectedAddresses.
		/// </summary>
		private void ScanFoldersOpenDir()
		{
			try
			{
				ReadFolderStructure(1, null, null, pathTextBox.Text, "", "", null, null, null);

				string message;
				if (useAlternateText == true)
				{
					message = StringTable.Get(28919);
				}
				else
				{
					message = StringTable.Get(28958);
				}

				message += StringTable.Get(29027) + pathTextBox.Text.Trim();

				try
				{
					string logLine = StringTable.Get(28740) + pathTextBox.Text.Trim();
					AppendToLogFile(logLine);
					if (useAlternateText == true)
					{
						AppendToLogFile(StringTable.Get(28779));
					}
					else
					{
						AppendToLogFile(StringTable.Get(28834));
					}
				}
				catch
				{ }

				var scannedPath = pathTextBox.Text;
				ResetFormState();
				
				DialogResult result = TopMostMessageBox.Show(message, dialogTitle);
				
				if (showSecondMessage == true)
				{
					if (hasSearchCompleted == true)
					{
						message = alternatePrefix + StringTable.Get(29094);
					}
					else
						message = StringTable.Get(29304);
					TopMostMessageBox.Show(message, dialogTitle);
				}

				string logFilePath = outputFolder + StringTable.Get(29552);
				if (System.IO.File.Exists(logFilePath))
				{
					Process fileProcess = Process.Start(StringTable.Get(29581), logFilePath);
				}

				if (Directory.Exists(scannedPath))
				{
					Process folderProcess = Process.Start(StringTable.Get(29581), scannedPath);
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
				ResetFormState();
			}

		}

		/// <summary>
		/// Runs mode 5, with the same flow and texts as modes 1, 2 and 19.
		/// </summary>
		private void ScanFoldersPlain()
		{
			try
			{
				ReadFolderStructure(5, null, null, pathTextBox.Text, "", "", null, null, null);

				string message;
				if (useAlternateText == true)
				{
					message = StringTable.Get(28919);
				}
				else
				{
					message = StringTable.Get(28958);
				}

				message += StringTable.Get(29027) + pathTextBox.Text.Trim();

				try
				{
					string logLine = StringTable.Get(28740) + pathTextBox.Text.Trim();
					AppendToLogFile(logLine);
					if (useAlternateText == true)
					{
						AppendToLogFile(StringTable.Get(28779));
					}
					else
					{
						AppendToLogFile(StringTable.Get(28834));
					}
				}
				catch
				{ }

				var scannedPath = pathTextBox.Text;
				ResetFormState();
				
				DialogResult result = TopMostMessageBox.Show(message, dialogTitle);

				if (showSecondMessage == true)
				{
					if (hasSearchCompleted == true)
					{
						message = alternatePrefix + StringTable.Get(29094);
					}
					else
						message = StringTable.Get(29304);
					DialogResult secondResult = TopMostMessageBox.Show(message, dialogTitle);
				}

				string logFilePath = outputFolder + StringTable.Get(29552);
				if (System.IO.File.Exists(logFilePath))
				{
					Process fileProcess = Process.Start(StringTable.Get(29581), logFilePath);
				}

				// The folder is opened only if the captured path is an existing directory; a file
				// path or a missing path opens nothing.
				if (Directory.Exists(scannedPath))
					Process.Start(StringTable.Get(29581), scannedPath);
			}
			catch (Exception ex)
			{
				DialogResult open = MessageBox.Show(ex.Message);
				ResetFormState();
			}
		}

	}
}
