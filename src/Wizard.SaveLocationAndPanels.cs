/*
 * Windows Forms event handlers on the partial Wizard form that read shared form state and set
 * control visibility, button enablement and output paths from it. That state is the checkboxes,
 * MainTabs' selected index, ProviderType, authStage, hasSearchCompleted and currentSection.
 * BrowseSaveLocation is the one handler that writes values kept for later use: pathTextBox,
 * defaultExportName and, for one provider type, stagingPath. UpdatePanelVisibility and
 * ResetSelectionState share one long test on hasSearchCompleted and currentSection.
 * ResetSelectionState repeats the tab-0 layout of UpdatePanelVisibility and then forces MainTabs
 * back to the first tab.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using App.Resources;

namespace QuadeRio
{
	public partial class Wizard : Form
	{
		/// <summary>
		/// Both branches set the same eighteen controls, so after any call the whole filter group
		/// matches IncludeHistoryCheckBox. A control added to one branch must be added to the
		/// other, or it keeps whatever visibility it had before.
		/// </summary>
		private void SetDetailVisibility(object sender, EventArgs e)
		{
			if (this.IncludeHistoryCheckBox.Checked)
			{
				this.filtersPanel.Visible = true;
				this.DateFilterCheckBox.Visible = true;
				this.SenderFilterCheckBox.Visible = true;
				this.SubjectFilterCheckBox.Visible = true;
				this.insertCheckBox.Visible = true;
				this.IncludeRedirectsCheckBox.Visible = true;
				this.RecipientFilterCheckBox.Visible = true;
				this.filterSubjectLabel.Visible = true;
				this.EndDatePicker.Visible = true;
				this.StartDatePicker.Visible = true;
				this.filterFromLabel.Visible = true;
				this.SenderTextBox.Visible = true;
				this.RecipientTextBox.Visible = true;
				this.subjectTextBox.Visible = true;
				this.MaxResultsTextBox.Visible = true;
				this.insertTextBox.Visible = true;
				this.insertButton.Visible = true;
				this.headerNoteLabel.Visible = true;
				// The early return keeps the hide block below from undoing the show.
				return;
			}
			this.filtersPanel.Visible = false;
			this.DateFilterCheckBox.Visible = false;
			this.SenderFilterCheckBox.Visible = false;
			this.SubjectFilterCheckBox.Visible = false;
			this.IncludeRedirectsCheckBox.Visible = false;
			this.RecipientFilterCheckBox.Visible = false;
			this.filterSubjectLabel.Visible = false;
			this.EndDatePicker.Visible = false;
			this.StartDatePicker.Visible = false;
			this.filterFromLabel.Visible = false;
			this.SenderTextBox.Visible = false;
			this.RecipientTextBox.Visible = false;
			this.subjectTextBox.Visible = false;
			this.MaxResultsTextBox.Visible = false;
			this.insertCheckBox.Visible = false;
			this.insertTextBox.Visible = false;
			this.insertButton.Visible = false;
			this.headerNoteLabel.Visible = false;
		}

		private void LaunchHelpProcess(object sender, EventArgs e)
		{
			// The checks run top to bottom, so authStage 34 opens entry 63076 whatever
			// groupExpandCheck says. For example, authStage 75 with groupExpandCheck checked opens
			// entry 66605, while 75 unchecked, or a stage such as 10, falls through to entry 1699.
			if (this.authStage == 34)
			{
				// A ProcessStartInfo built from a single string uses the shell on .NET Framework,
				// so the string is opened by whatever handler the system associates with it.
				Process.Start(new ProcessStartInfo(StringTable.GetString(63076)));
				return;
			}
			if ((this.authStage == 41 || this.authStage == 75 || this.authStage == 90) && this.groupExpandCheck.Checked)
			{
				Process.Start(new ProcessStartInfo(StringTable.GetString(66605)));
				return;
			}
			Process.Start(new ProcessStartInfo(StringTable.GetString(1699)));
		}

		private void PlaceholderHandlerA(object sender, EventArgs e)
		{
		}

		private void PlaceholderHandlerB(object sender, EventArgs e)
		{
		}

		private void SelectStartPageItem(object sender, EventArgs e)
		{
			// Selecting index 0 first gives SelectedItems an entry for the focus step at the end,
			// which needs at least one selected item and so a non-empty list.
			this.ItemList.Visible = true;
			this.ItemList.SelectedIndex = 0;
			this.footerLabel.Visible = false;
			this.headerLabel.Visible = false;
			// The first item is overridden only after a completed search, and only for four
			// sections; entries 10172 and 10276 both map to index 24. For example, with
			// hasSearchCompleted true and currentSection equal to entry 10133, index 23 is
			// selected; with hasSearchCompleted false the selection stays at 0 whatever the
			// section.
			if (this.hasSearchCompleted && this.currentSection == StringTable.GetString(10098))
			{
				this.ItemList.SelectedIndex = 22;
			}
			else if (this.hasSearchCompleted && this.currentSection == StringTable.GetString(10133))
			{
				this.ItemList.SelectedIndex = 23;
			}
			else if (this.hasSearchCompleted && this.currentSection == StringTable.GetString(10172))
			{
				this.ItemList.SelectedIndex = 24;
			}
			else if (this.hasSearchCompleted && this.currentSection == StringTable.GetString(10276))
			{
				this.ItemList.SelectedIndex = 24;
			}
			this.ItemList.Focus();
			// FocusedItem is taken from the selection just made, so focus and selection land on
			// the same row.
			this.ItemList.FocusedItem = this.ItemList.SelectedItems[0];
		}

		private void PlaceholderHandlerC(object sender, EventArgs e)
		{
		}

		private void BrowseSaveLocation(object sender, EventArgs e)
		{
			// The method routes by ProviderType: types other than 0 and 13 always pick a folder,
			// while 0 and 13 pick a folder only in batch mode and otherwise a file through
			// SaveDialog. A cancelled dialog returns before pathTextBox or defaultExportName are
			// written.
			if (this.ProviderType != 0 && this.ProviderType != 13)
			{
				if (archiveFolderDialog.ShowDialog() != DialogResult.OK)
				{
					return;
				}
				// The timestamp is read once, so every part of the name built from it shares the
				// same instant.
				string date = DateTime.Now.ToString(StringTable.GetString(9757));
				string path = archiveFolderDialog.SelectedPath;
				// After a completed search the name is SelectedPath, entry 9754, baseFileName,
				// entry 9819 and then the timestamp; before one, entry 42619 and the timestamp
				// follow SelectedPath. Both batch branches below build names the same way.
				if (this.hasSearchCompleted)
				{
					path += StringTable.GetString(9754) + this.baseFileName + StringTable.GetString(9819) + date;
				}
				else
				{
					path += StringTable.GetString(42619) + date;
				}
				if (this.ProviderType != 15)
				{
					// Directory.CreateDirectory creates any missing parent folders, returns the
					// existing folder if it is already there, and throws on an invalid or
					// inaccessible path. Nothing here catches that, so pathTextBox is set only
					// once the folder exists.
					Directory.CreateDirectory(path);
					this.pathTextBox.Text = path;
					this.defaultExportName = StringTable.GetString(56866);
					return;
				}
				// For type 15 the time-stamped path built above is replaced. The plain selected
				// folder goes into both pathTextBox and stagingPath, no folder is created, and
				// defaultExportName is left unchanged.
				path = archiveFolderDialog.SelectedPath;
				this.pathTextBox.Text = path;
				this.stagingPath = path;
				return;
			}
			else
			{
				if (this.ProviderType == 0)
				{
					// Batch mode for type 0 builds the folder the same way as above but sets
					// defaultExportName from entry 57207 rather than 56866.
					if (this.BatchModeCheckBox.Checked)
					{
						if (archiveFolderDialog.ShowDialog() != DialogResult.OK)
						{
							return;
						}
						DateTime now = DateTime.Now;
						string date = now.ToString(StringTable.GetString(9757));
						string folder = archiveFolderDialog.SelectedPath;
						if (this.hasSearchCompleted)
						{
							folder += StringTable.GetString(9754) + this.baseFileName + StringTable.GetString(9819) + date;
						}
						else
						{
							folder += StringTable.GetString(42619) + date;
						}
						Directory.CreateDirectory(folder);
						this.pathTextBox.Text = folder;
						this.defaultExportName = StringTable.GetString(57207);
						return;
					}
					// When accounts came from a dialog, the suggested file name is the bare
					// timestamp, with no baseFileName prefix.
					if (this.accountsChosenFromDialog)
					{
						string stampName = DateTime.Now.ToString(StringTable.GetString(9757));
						SaveDialog.FileName = stampName;
						if (SaveDialog.ShowDialog() != DialogResult.OK)
						{
							return;
						}
						this.pathTextBox.Text = SaveDialog.FileName;
						// Putting the suggestion back into FileName means the chosen full path
						// lives only in pathTextBox, and the next ShowDialog starts from the
						// suggestion again.
						SaveDialog.FileName = stampName;
						this.defaultExportName = StringTable.GetString(57207);
						return;
					}
					string stamp = DateTime.Now.ToString(StringTable.GetString(9757));
					string fileName = string.Empty;
					// Otherwise the suggestion is baseFileName, entry 9819 and the timestamp after
					// a completed search, or entry 57220 and the timestamp before one.
					if (this.hasSearchCompleted)
					{
						fileName = this.baseFileName + StringTable.GetString(9819) + stamp;
					}
					else
					{
						fileName = StringTable.GetString(57220) + stamp;
					}
					SaveDialog.FileName = fileName;
					if (SaveDialog.ShowDialog() != DialogResult.OK)
					{
						return;
					}
					this.pathTextBox.Text = SaveDialog.FileName;
					SaveDialog.FileName = fileName;
					this.defaultExportName = StringTable.GetString(57207);
					return;
				}
				else
				{
					if (this.ProviderType == 13)
					{
						if (this.BatchModeCheckBox.Checked)
						{
							if (archiveFolderDialog.ShowDialog() != DialogResult.OK)
							{
								return;
							}
							string date = DateTime.Now.ToString(StringTable.GetString(9757));
							string folder = archiveFolderDialog.SelectedPath;
							if (this.hasSearchCompleted)
							{
								folder += StringTable.GetString(9754) + this.baseFileName + StringTable.GetString(9819) + date;
							}
							else
							{
								folder += StringTable.GetString(42619) + date;
							}
							Directory.CreateDirectory(folder);
							this.pathTextBox.Text = folder;
							this.defaultExportName = StringTable.GetString(57207);
							return;
						}
						else
						{
							DateTime now = DateTime.Now;
							// Type 13 single-file saves format the timestamp with entry 48622
							// rather than 9757 and set SaveDialog.Filter before showing it. Unlike
							// the type 0 paths, FileName and Filter keep these values after the
							// dialog closes.
							string stamp = now.ToString(StringTable.GetString(48622));
							string fileName = string.Empty;
							if (this.hasSearchCompleted)
							{
								fileName = this.baseFileName + StringTable.GetString(9819) + stamp;
							}
							else
							{
								fileName = StringTable.GetString(57220) + stamp;
							}
							SaveDialog.FileName = fileName;
							SaveDialog.Filter = StringTable.GetString(66724);
							if (SaveDialog.ShowDialog() == DialogResult.OK)
							{
								this.pathTextBox.Text = SaveDialog.FileName;
								this.defaultExportName = StringTable.GetString(57207);
							}
						}
					}
					return;
				}
			}
		}

		/// <summary>
		/// When attached to KeyDown, setting SuppressKeyPress keeps the key from reaching the
		/// control and stops the KeyPress event that would follow, so the control ignores typed
		/// input.
		/// </summary>
		private void SuppressKeyPress(object sender, KeyEventArgs e)
		{
			e.Handled = true;
			e.SuppressKeyPress = true;
		}

		private void UpdatePanelVisibility(object sender, EventArgs e)
		{
			// Layout depends on BatchModeCheckBox and MainTabs.SelectedIndex. In batch mode the
			// second tab handled is index 2, otherwise index 1, and any other index changes
			// nothing. For example, batch mode off with SelectedIndex 2 reaches the final return
			// without touching a control. On tab 0 Next is disabled and Back enabled; on the other
			// handled tab this is reversed.
			if (this.BatchModeCheckBox.Checked)
			{
				if (this.MainTabs.SelectedIndex == 0)
				{
					// The test is true only when a search has completed and currentSection matches
					// none of the thirteen listed entries. Then the logo replaces the product list
					// and folder tree; otherwise only ProductList is shown and folderTree and
					// LogoPicture keep their state. The same test appears five times in this
					// class, so a change to the section list must be made in every copy.
					if (this.hasSearchCompleted && this.currentSection != StringTable.GetString(9976) && this.currentSection != StringTable.GetString(9875) && this.currentSection != StringTable.GetString(9908) && this.currentSection != StringTable.GetString(10013) && this.currentSection != StringTable.GetString(10046) && this.currentSection != StringTable.GetString(10071) && this.currentSection != StringTable.GetString(10098) && this.currentSection != StringTable.GetString(10133) && this.currentSection != StringTable.GetString(10172) && this.currentSection != StringTable.GetString(10201) && this.currentSection != StringTable.GetString(10222) && this.currentSection != StringTable.GetString(10253) && this.currentSection != StringTable.GetString(10276))
					{
						this.ProductList.Visible = false;
						this.folderTree.Visible = false;
						this.LogoPicture.Visible = true;
					}
					else
					{
						this.ProductList.Visible = true;
					}
					this.NextButton.Enabled = false;
					this.BackButton.Enabled = true;
					return;
				}
				if (this.MainTabs.SelectedIndex != 2)
				{
					return;
				}
				this.BackButton.Enabled = false;
				this.NextButton.Enabled = true;
				// On the second tab the same test swaps the logo for the folder tree instead; when
				// it fails, ProductList is hidden and folderTree is left as it was.
				if (this.hasSearchCompleted && this.currentSection != StringTable.GetString(9976) && this.currentSection != StringTable.GetString(9875) && this.currentSection != StringTable.GetString(9908) && this.currentSection != StringTable.GetString(10013) && this.currentSection != StringTable.GetString(10046) && this.currentSection != StringTable.GetString(10071) && this.currentSection != StringTable.GetString(10098) && this.currentSection != StringTable.GetString(10133) && this.currentSection != StringTable.GetString(10172) && this.currentSection != StringTable.GetString(10201) && this.currentSection != StringTable.GetString(10222) && this.currentSection != StringTable.GetString(10253) && this.currentSection != StringTable.GetString(10276))
				{
					this.LogoPicture.Visible = false;
					this.folderTree.Visible = true;
				}
				else
				{
					this.ProductList.Visible = false;
				}
				// Only ProviderType 0 touches the format controls; for other types they keep their
				// visibility. FormatComboBox and FormatLabel are hidden in both outcomes, and
				// accountsChosenFromDialog decides only whether SingleFileOptionCheckBox shows.
				if (this.ProviderType != 0)
				{
					return;
				}
				if (this.accountsChosenFromDialog)
				{
					this.SingleFileOptionCheckBox.Visible = true;
					this.FormatComboBox.Visible = false;
					this.FormatLabel.Visible = false;
					return;
				}
				this.SingleFileOptionCheckBox.Visible = false;
				this.FormatComboBox.Visible = false;
				this.FormatLabel.Visible = false;
				return;
			}
			else
			{
				if (this.MainTabs.SelectedIndex == 0)
				{
					if (this.hasSearchCompleted && this.currentSection != StringTable.GetString(9976) && this.currentSection != StringTable.GetString(9875) && this.currentSection != StringTable.GetString(9908) && this.currentSection != StringTable.GetString(10013) && this.currentSection != StringTable.GetString(10046) && this.currentSection != StringTable.GetString(10071) && this.currentSection != StringTable.GetString(10098) && this.currentSection != StringTable.GetString(10133) && this.currentSection != StringTable.GetString(10172) && this.currentSection != StringTable.GetString(10201) && this.currentSection != StringTable.GetString(10222) && this.currentSection != StringTable.GetString(10253) && this.currentSection != StringTable.GetString(10276))
					{
						this.ProductList.Visible = false;
						this.folderTree.Visible = false;
						this.LogoPicture.Visible = true;
					}
					else
					{
						this.ProductList.Visible = true;
					}
					this.NextButton.Enabled = false;
					this.BackButton.Enabled = true;
					return;
				}
				if (this.MainTabs.SelectedIndex == 1)
				{
					this.BackButton.Enabled = false;
					this.NextButton.Enabled = true;
					if (this.hasSearchCompleted && this.currentSection != StringTable.GetString(9976) && this.currentSection != StringTable.GetString(9875) && this.currentSection != StringTable.GetString(9908) && this.currentSection != StringTable.GetString(10013) && this.currentSection != StringTable.GetString(10046) && this.currentSection != StringTable.GetString(10071) && this.currentSection != StringTable.GetString(10098) && this.currentSection != StringTable.GetString(10133) && this.currentSection != StringTable.GetString(10172) && this.currentSection != StringTable.GetString(10201) && this.currentSection != StringTable.GetString(10222) && this.currentSection != StringTable.GetString(10253) && this.currentSection != StringTable.GetString(10276))
					{
						this.LogoPicture.Visible = false;
						this.folderTree.Visible = true;
					}
					else
					{
						this.ProductList.Visible = false;
					}
					// The non-batch branch applies the same ProviderType 0 rule, but without an
					// early return it falls through to the shared return at the end.
					if (this.ProviderType == 0)
					{
						if (this.accountsChosenFromDialog)
						{
							this.SingleFileOptionCheckBox.Visible = true;
							this.FormatComboBox.Visible = false;
							this.FormatLabel.Visible = false;
							return;
						}
						this.SingleFileOptionCheckBox.Visible = false;
						this.FormatComboBox.Visible = false;
						this.FormatLabel.Visible = false;
					}
				}
				return;
			}
		}

		/// <summary>
		/// Restores the first-tab layout: it runs the same section test and control changes as the
		/// tab-0 branches of UpdatePanelVisibility, then selects tab 0 and sets Next off and Back
		/// on regardless of batch mode.
		/// </summary>
		private void ResetSelectionState(object sender, EventArgs e)
		{
			if (this.hasSearchCompleted && this.currentSection != StringTable.GetString(9976) && this.currentSection != StringTable.GetString(9875) && this.currentSection != StringTable.GetString(9908) && this.currentSection != StringTable.GetString(10013) && this.currentSection != StringTable.GetString(10046) && this.currentSection != StringTable.GetString(10071) && this.currentSection != StringTable.GetString(10098) && this.currentSection != StringTable.GetString(10133) && this.currentSection != StringTable.GetString(10172) && this.currentSection != StringTable.GetString(10201) && this.currentSection != StringTable.GetString(10222) && this.currentSection != StringTable.GetString(10253) && this.currentSection != StringTable.GetString(10276))
			{
				this.ProductList.Visible = false;
				this.folderTree.Visible = false;
				this.LogoPicture.Visible = true;
			}
			else
			{
				this.ProductList.Visible = true;
			}
			this.MainTabs.SelectedIndex = 0;
			this.NextButton.Enabled = false;
			this.BackButton.Enabled = true;
		}
	}
}
