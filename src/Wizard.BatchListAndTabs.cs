/*
 * Event handlers for a wizard form. They move the user between tab pages and show or hide input
 * controls based on checkbox states and the numeric authStage and ProviderType values. Pages are
 * opened through Process.Start with strings from StringTable. ImportPairsFromFile fills
 * updateListView and the parallel lists imageKeys and imageFileNames in the same order, and
 * SubmitCheckedItems reads those lists by row index, so all three must always be cleared and
 * filled together. ToggleBatchModeTab and ToggleAdvancedOptionsTab insert or remove tabs, and the
 * fixed tab indexes chosen in ResetFormLayout and ValidateGridRows assume those tabs are in place.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using App.Resources;
using BrightIdeasSoftware;

namespace QuadeRio
{
	public partial class Wizard : Form
	{
		private void HandleNoOpEvent(object sender, EventArgs e)
		{
		}

		private void HandleCellClick(object sender, CellClickEventArgs e)
		{
		}

		private void HandleKeyDown(object sender, KeyEventArgs e)
		{
		}

		private void HandleColumnClick(object sender, ColumnClickEventArgs e)
		{
		}

		private void SetControlCapture(object sender, EventArgs e)
		{
			// Mouse capture makes ItemList receive mouse messages even while the pointer is
			// outside it.
			ItemList.Capture = true;
		}

		private void RefreshModeVisibility(object sender, EventArgs e)
		{
			// For these four stages only the note label's text and visibility change. Any other
			// stage instead sets defaultStepIndex: 0 when the checkbox is checked, 1 when it is
			// not.
			if (authStage == 5 || authStage == 41 || authStage == 75 || authStage == 90)
			{
				if (authStage == 5)
				{
					// Stage 5 has its own note text, while stages 41, 75 and 90 share a different
					// one.
					filterNoteLabel.Text = StringTable.GetString(18255);
				}
				else
				{
					filterNoteLabel.Text = StringTable.GetString(57355);
				}
				if (groupExpandCheck.Checked)
				{
					filterNoteLabel.Visible = true;
					dateToLabel.Visible = true;
				}
				else
				{
					filterNoteLabel.Visible = false;
					dateToLabel.Visible = false;
				}
			}
			else
			{
				if (groupExpandCheck.Checked)
				{
					defaultStepIndex = 0;
				}
				else
				{
					defaultStepIndex = 1;
				}
			}
		}

		private void LaunchHelpPage(object sender, EventArgs e)
		{
			// The alternate page opens only when accounts came from the dialog and ProviderType is
			// 25, 26 or 27. Every other case opens the default page.
			if (accountsChosenFromDialog && (ProviderType == 25 || ProviderType == 26 || ProviderType == 27))
			{
				_ = Process.Start(new ProcessStartInfo(StringTable.GetString(66605)));
			}
			else
			{
				_ = Process.Start(new ProcessStartInfo(StringTable.GetString(69631)));
			}
		}

		private void LaunchExternalTool(object sender, EventArgs e)
		{
			// This branch needs both a completed search and a section equal to one of these two
			// strings.
			if (hasSearchCompleted && (currentSection == StringTable.GetString(9875) || currentSection == StringTable.GetString(9908)))
			{
				_ = Process.Start(new ProcessStartInfo(StringTable.GetString(69740)));
			}
			else if (hasSearchCompleted && (currentSection == StringTable.GetString(9976) || currentSection == StringTable.GetString(10253)))
			{
				_ = Process.Start(new ProcessStartInfo(StringTable.GetString(69853)));
			}
			else
			{
				_ = Process.Start(new ProcessStartInfo(StringTable.GetString(66605)));
			}
		}

		private void ShowGridContextMenu(object sender, DataGridViewCellEventArgs e)
		{
			// Header clicks have RowIndex -1 and are ignored, and only column 2 opens the menu.
			// The row index is stored in Tag so the menu's handlers can find the clicked row.
			if (e.RowIndex >= 0 && e.ColumnIndex == 2)
			{
				gridContextMenu.Tag = e.RowIndex;
				gridContextMenu.Show(Cursor.Position);
			}
		}

		private void ResetFormLayout(object sender, EventArgs e)
		{
			// Tab index is 1, or 2 in batch mode, because batch mode inserts a tab at index 1.
			// Advanced options add one more: for example, batch on and advanced on gives 3.
			if (BatchModeCheckBox.Checked)
			{
				MainTabs.SelectedIndex = 2;
			}
			else
			{
				MainTabs.SelectedIndex = 1;
			}
			if (AdvancedOptionsCheckBox.Checked)
			{
				if (BatchModeCheckBox.Checked)
				{
					MainTabs.SelectedIndex = 3;
				}
				else
				{
					MainTabs.SelectedIndex = 2;
				}
			}
			if (PreviewCheckBox.Checked)
			{
				if (PreviewCheckBox.Visible)
				{
					// The grid tab is removed only when the preview box is both checked and
					// visible.
					MainTabs.TabPages.Remove(gridTabPage);
				}
			}
			ProgressBar.Visible = false;
			tempPathLabel.Visible = false;
			tempPathLabel.Text = "";
			defaultExportName = StringTable.GetString(56866);
			FormatComboBox.Enabled = false;
			FormatComboBox.Visible = false;
			FormatLabel.Visible = false;
			useAlternateText = false;
			ItemComboBox.Enabled = true;
			IncludeHistoryCheckBox.Enabled = true;
			ExtraOptionsCheckBox.Enabled = true;
			if (ExtraOptionsCheckBox.Checked)
			{
				ExtraOptionACheckBox.Enabled = true;
				ArchiveCheckBox.Enabled = true;
			}
			else
			{
				ExtraOptionACheckBox.Enabled = false;
				ArchiveCheckBox.Enabled = false;
			}
			pathTextBox.Visible = false;
			BrowseButton.Visible = false;
			DetailLabel4.Visible = true;
			emailTextBox.Visible = true;
			// The password row is shown again except for provider 25. For 25 its visibility is
			// left as it was.
			if (ProviderType != 25)
			{
				DetailLabel3.Visible = true;
				passwordTextBox.Visible = true;
			}
			emailTextBox.Enabled = true;
			passwordTextBox.Enabled = true;
			serverTextBox.Enabled = true;
			portTextBox.Enabled = true;
			chilkatCheckBox.Enabled = true;
			// Preview mode hides the credential fields that were just shown above. Provider 28
			// also hides the server and port inputs and their labels.
			if (PreviewCheckBox.Checked)
			{
				if (PreviewCheckBox.Visible)
				{
					emailTextBox.Visible = false;
					passwordTextBox.Visible = false;
					DetailLabel4.Visible = false;
					DetailLabel3.Visible = false;
					if (ProviderType == 28)
					{
						serverTextBox.Visible = false;
						portTextBox.Visible = false;
						DetailLabel2.Visible = false;
						DetailLabel1.Visible = false;
						OutputPathLabel.Visible = false;
					}
				}
			}
			ActionButton.Text = StringTable.GetString(14905);
		}

		private void ValidateGridRows(object sender, EventArgs e)
		{
			// allRowsUnassigned stays true only if every row is unreadable or equals the
			// GetString(10869) value after trimming. A single other row clears it, and then the run
			// proceeds.
			bool allRowsUnassigned = true;
			messageSubjects.Clear();
			foreach (DataGridViewRow row in settingsGrid.Rows)
			{
				try
				{
					string cellValue = row.Cells[1].Value.ToString();
					try
					{
						// When the marker is found at index markerIndex, the first markerIndex + 1
						// characters are removed, so a marker at index 3 drops 4 characters. The
						// two strings are then deleted. If trimming throws, the untrimmed value is
						// kept.
						int markerIndex = cellValue.IndexOf(StringTable.GetString(10861));
						if (markerIndex != -1)
						{
							cellValue = cellValue.Remove(0, markerIndex + 1);
							cellValue = cellValue.Replace(StringTable.GetString(47505), "");
							cellValue = cellValue.Replace(StringTable.GetString(10866), "");
						}
					}
					catch
					{
					}
					// messageSubjects collects every readable row's value, including values that
					// match.
					messageSubjects.Add(cellValue);
					if (cellValue == StringTable.GetString(10869))
					{
						continue;
					}
				}
				catch
				{
					// A row whose cell value throws, for example a null value, skips
					// allRowsUnassigned = false and so counts like a matching row.
					continue;
				}
				allRowsUnassigned = false;
			}
			if (allRowsUnassigned)
			{
				_ = MessageBox.Show(StringTable.GetString(69970), dialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}
			saveButton.Enabled = false;
			if (BatchModeCheckBox.Checked)
			{
				MainTabs.SelectedIndex = 2;
			}
			else
			{
				MainTabs.SelectedIndex = 1;
			}
			if (AdvancedOptionsCheckBox.Checked)
			{
				if (BatchModeCheckBox.Checked)
				{
					MainTabs.SelectedIndex = 3;
				}
				else
				{
					MainTabs.SelectedIndex = 2;
				}
			}
			// ProviderType 25 calls StartBackgroundWork, and 26 or 27 call StartMailboxThread.
			// Other providers start only in visible, checked preview mode, where chilkatCheckBox
			// picks the worker. Otherwise nothing starts, although the tab has changed and
			// saveButton is disabled.
			if (ProviderType == 25)
			{
				StartBackgroundWork();
			}
			else if (ProviderType == 26 || ProviderType == 27)
			{
				StartMailboxThread();
			}
			else if (PreviewCheckBox.Checked && PreviewCheckBox.Visible)
			{
				if (chilkatCheckBox.Checked)
				{
					StartChilkatWorker();
				}
				else
				{
					StartImapWorker();
				}
			}
		}

		private void CaptureSelectedIndex(object sender, EventArgs e)
		{
			// This stores -1 when nothing is selected.
			totalCount = presetComboBox.SelectedIndex;
		}

		private void SetComboEnabled(object sender, EventArgs e)
		{
			if (autoSaveCheckBox.Checked)
			{
				presetComboBox.Enabled = true;
			}
			else
			{
				presetComboBox.Enabled = false;
			}
		}

		private void ToggleBatchModeTab(object sender, EventArgs e)
		{
			if (BatchModeCheckBox.Checked)
			{
				// For stages 16 and 91 the recipient fields are prefilled from the host and user
				// name boxes. SubmitCheckedItems copies them back after checking them.
				if (authStage == 16 || authStage == 91)
				{
					recipientGroupBox.Visible = true;
					ccTextBox.Text = hostTextBox.Text;
					recipientTextBox.Text = userNameTextBox.Text;
				}
				else
				{
					recipientGroupBox.Visible = false;
				}
				// The tab is inserted only if absent, so repeated toggles never duplicate it.
				// Turning batch mode off removes it and clears the list, both parallel lists and
				// the select-all box.
				if (!MainTabs.TabPages.Contains(aboutTabPage))
				{
					MainTabs.TabPages.Insert(1, aboutTabPage);
				}
				MainTabs.SelectedIndex = 1;
				return;
			}
			autoUpdateCheckBox.Checked = false;
			updateListView.Items.Clear();
			imageFileNames.Clear();
			imageKeys.Clear();
			MainTabs.TabPages.Remove(aboutTabPage);
		}

		private void ImportPairsFromFile(object sender, EventArgs e)
		{
			try
			{
				DialogResult dialogResult = settingsOpenDialog.ShowDialog();
				// Any result other than Cancel goes on to read the chosen file.
				if (dialogResult != DialogResult.Cancel)
				{
					licenseTextBox.Text = settingsOpenDialog.FileName;
					try
					{
						// The file is read before anything is cleared, so a read error leaves the
						// previous list intact and shows the message below.
						string[] lines = File.ReadAllLines(licenseTextBox.Text);
						updateListView.Items.Clear();
						imageFileNames.Clear();
						imageKeys.Clear();
						foreach (string line in lines)
						{
							ListViewItem listViewItem = new ListViewItem();
							// Only lines with exactly one comma are used. For "a,xyz" the item
							// text is "a", and the subitem holds three repetitions of one string,
							// showing the second part's length but not its content.
							string[] parts = line.Split(',');
							if (parts.Length == 2)
							{
								// Both lists are appended before the Contains check. The item is a
								// new instance, so Contains never finds it, and every accepted
								// line adds a row that keeps indexes aligned with the lists.
								imageKeys.Add(parts[0]);
								imageFileNames.Add(parts[1]);
								string maskedValue = string.Empty;
								for (int i = 0; i < parts[1].Length; i++)
								{
									maskedValue += StringTable.GetString(1129);
								}
								listViewItem.Text = parts[0];
								_ = listViewItem.SubItems.Add(maskedValue);
								if (!updateListView.Items.Contains(listViewItem))
								{
									_ = updateListView.Items.Add(listViewItem);
									updateListView.Items[updateListView.Items.Count - 1].ImageIndex = 2;
								}
							}
						}
					}
					catch (Exception ex)
					{
						_ = MessageBox.Show(ex.Message, dialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					}
				}
			}
			catch
			{
			}
			// This also runs after Cancel or a read error, so an empty list always ends with the
			// notice.
			if (updateListView.Items.Count == 0)
			{
				_ = MessageBox.Show(StringTable.GetString(1132), StringTable.GetString(1318), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
		}

		private void ConfirmAndClearForm(object sender, EventArgs e)
		{
			DialogResult dialogResult = MessageBox.Show(StringTable.GetString(63547), dialogTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
			if (dialogResult != DialogResult.Yes)
			{
				return;
			}
			FilterTextBox.Text = string.Empty;
			QueryTextBox.Text = string.Empty;
			// The product list is shown when no search has completed or the section is one of the
			// listed strings. Any other completed section hides the list and tree and shows the
			// logo.
			if (hasSearchCompleted && currentSection != StringTable.GetString(9976) && currentSection != StringTable.GetString(9875) && currentSection != StringTable.GetString(9908) && currentSection != StringTable.GetString(10013) && currentSection != StringTable.GetString(10046) && currentSection != StringTable.GetString(10071) && currentSection != StringTable.GetString(10098) && currentSection != StringTable.GetString(10133) && currentSection != StringTable.GetString(10172) && currentSection != StringTable.GetString(10201) && currentSection != StringTable.GetString(10222) && currentSection != StringTable.GetString(10253) && currentSection != StringTable.GetString(10276))
			{
				ProductList.Visible = false;
				folderTree.Visible = false;
				LogoPicture.Visible = true;
			}
			else
			{
				ProductList.Visible = true;
			}
			StatusLabel.Text = string.Empty;
			folderTree.Nodes.Clear();
			licenseTextBox.Text = string.Empty;
			autoUpdateCheckBox.Checked = false;
			updateListView.Items.Clear();
			imageFileNames.Clear();
			imageKeys.Clear();
		}

		private void SubmitCheckedItems(object sender, EventArgs e)
		{
			// helpButton is re-enabled on every return path, including both validation failures.
			helpButton.Enabled = false;
			messageIds.Clear();
			exportedNames.Clear();
			for (int i = 0; i < updateListView.Items.Count; i++)
			{
				if (updateListView.Items[i].Checked)
				{
					// Row index i selects the matching key and name because ImportPairsFromFile
					// filled the rows and lists in the same order.
					messageIds.Add(imageKeys[i]);
					exportedNames.Add(imageFileNames[i]);
				}
			}
			if (messageIds.Count == 0)
			{
				string message = StringTable.GetString(1533);
				_ = MessageBox.Show(message, dialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				helpButton.Enabled = true;
				return;
			}
			if (authStage == 16 || authStage == 91)
			{
				// Stages 16 and 91 require both recipient fields before the values are copied
				// back.
				if (ccTextBox.Text == string.Empty || recipientTextBox.Text == string.Empty)
				{
					string message = StringTable.GetString(1456);
					_ = MessageBox.Show(message, dialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					helpButton.Enabled = true;
					return;
				}
				hostTextBox.Text = ccTextBox.Text;
				userNameTextBox.Text = recipientTextBox.Text;
			}
			ProcessCheckedItems(sender, e);
			helpButton.Enabled = true;
		}

		private void ToggleAllItems(object sender, EventArgs e)
		{
			for (int i = 0; i < updateListView.Items.Count; i++)
			{
				// Every row follows the select-all box, whether checking or unchecking.
				updateListView.Items[i].Checked = autoUpdateCheckBox.Checked;
			}
		}

		private void OpenUserGuide(object sender, EventArgs e)
		{
			_ = Process.Start(new ProcessStartInfo(StringTable.GetString(70256)));
		}

		private void ToggleAdvancedOptionsTab(object sender, EventArgs e)
		{
			if (AdvancedOptionsCheckBox.Checked)
			{
				// The date tab goes after the about tab when that exists (index 2), otherwise at
				// index 1. It is inserted only if absent.
				if (MainTabs.TabPages.Contains(aboutTabPage))
				{
					if (!MainTabs.TabPages.Contains(dateTabPage))
					{
						MainTabs.TabPages.Insert(2, dateTabPage);
					}
					MainTabs.SelectedIndex = 2;
					return;
				}
				if (!MainTabs.TabPages.Contains(dateTabPage))
				{
					MainTabs.TabPages.Insert(1, dateTabPage);
				}
				MainTabs.SelectedIndex = 1;
			}
			else
			{
				// Unchecking discards the stored values and both text boxes along with the tab.
				proxyHost2 = string.Empty;
				proxyPort = string.Empty;
				endDateTextBox.Text = string.Empty;
				startDateTextBox.Text = string.Empty;
				MainTabs.TabPages.Remove(dateTabPage);
			}
		}

		private void SaveTextInputs(object sender, EventArgs e)
		{
			// Both boxes are required. On success the first tab is shown, endDateTextBox is stored
			// in proxyHost2 and startDateTextBox in proxyPort, which ToggleAdvancedOptionsTab clears
			// again when advanced options are turned off.
			if (endDateTextBox.Text == string.Empty || startDateTextBox.Text == string.Empty)
			{
				string message = StringTable.GetString(62576);
				_ = MessageBox.Show(message, dialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}
			MainTabs.SelectedIndex = 0;
			proxyHost2 = endDateTextBox.Text;
			proxyPort = startDateTextBox.Text;
		}

		private void ShowFirstTab(object sender, EventArgs e)
		{
			MainTabs.SelectedIndex = 0;
		}

		private void OpenSupportPage(object sender, EventArgs e)
		{
			_ = Process.Start(new ProcessStartInfo(StringTable.GetString(70361)));
		}
	}
}
