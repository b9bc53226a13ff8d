/*
 * Handles the Wizard form's action button, which both starts a job and, while one runs, asks a
 * yes/no question. On start it checks that each ticked option has its paired text box filled. It
 * then copies the checked folder-tree paths and tags into the shared srcMboxFiles,
 * ListSelectedPath and ListSelectedTags, writes a start banner to the log, and picks the job from
 * ProviderType and defaultExportName. Some job types run on exportWorker, the others on a new
 * scanThread. Before any job starts, the input controls are disabled and the button text is
 * changed, so the next click takes the question path instead of starting again.
 */
using App.Resources;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace QuadeRio
{
    public partial class Wizard : Form
    {
        /// <summary>
        /// Every user-facing text is looked up in StringTable by numeric id, so changing a message
        /// means changing the table entry rather than this code.
        /// </summary>
        private void OnStartButtonClick(object sender, EventArgs e)
        {
			try
			{
                // The button text doubles as the job state: it is set to string 20941 whenever a
                // job is launched below, so a match here means a job is running and the click only
                // asks the question.
                if (ActionButton.Text == StringTable.GetString(20941))
                {
					// The scan thread is held while the modal question is open and resumed
					// afterwards, both under the same null check; a job running on exportWorker is
					// not paused here.
					if (scanThread != null)
						scanThread.Suspend();
                    DialogResult dialogResult = MessageBox.Show(StringTable.GetString(53367), dialogTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    // Yes sets useAlternateText and No clears it, so answering No after an earlier
                    // Yes undoes the earlier answer.
                    if (dialogResult == DialogResult.Yes)
                        useAlternateText = true;
                    else
                        useAlternateText = false;
                    if (scanThread != null)
						scanThread.Resume();
                }
                else
                {
					// The five checks inside this block apply only when this box is ticked. The
					// first ticked option whose text box is empty shows its own warning and
					// returns before any state changes. Only Length is tested, so a field holding
					// just spaces passes.
					if (IncludeHistoryCheckBox.Checked == true)
					{
						if (SubjectFilterCheckBox.Checked == true)
						{
							// The subject text is required only when both this box and the outer
							// history box are ticked.
							if (subjectTextBox.Text.Length == 0)
							{
								DialogResult dialogResult = MessageBox.Show(StringTable.GetString(63652), dialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
								return;
							}
						}

						if (SenderFilterCheckBox.Checked == true)
						{
							if (SenderTextBox.Text.Length == 0)
							{
								DialogResult dialogResult = MessageBox.Show(StringTable.GetString(63729), dialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
								return;
							}
						}
						if (RecipientFilterCheckBox.Checked == true)
						{
							if (RecipientTextBox.Text.Length == 0)
							{
								DialogResult dialogResult = MessageBox.Show(StringTable.GetString(63800), dialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
								return;
							}
						}
						if (insertCheckBox.Checked == true)
						{
							if (insertTextBox.Text.Length == 0)
							{
								DialogResult dialogResult = MessageBox.Show(StringTable.GetString(63867), dialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
								return;
							}
						}
						if (IncludeRedirectsCheckBox.Checked == true)
						{
							if (MaxResultsTextBox.Text.Length == 0)
							{
								DialogResult dialogResult = MessageBox.Show(StringTable.GetString(63960), dialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
								return;
							}
						}
					}

					// Checked regardless of the history box above.
					if (encryptCheckBox.Checked == true)
					{
						if (priorityTextBox.Text.Length == 0)
						{
							DialogResult dialogResult = MessageBox.Show(StringTable.GetString(64043), dialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
							return;

						}
					}

					// GetCheckedNodePaths returns the checked paths and fills checkedTagStrings
					// through the ref parameter; both lists are stored below for the job to read.
					List<string> checkedTagStrings = new List<string>();
					List<string> checkedNodes = GetCheckedNodePaths(folderTree.Nodes, ref checkedTagStrings);
					// With nothing checked the start aborts before any shared list is touched;
					// ProviderType 24 only changes which warning text is shown.
					if (checkedNodes.Count == 0)
					{
						string str_description = StringTable.GetString(64164);
						if (ProviderType == 24)
							str_description = StringTable.GetString(64306);
						DialogResult dialogResult = MessageBox.Show(str_description, dialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
						return;
					}
					// Clearing first keeps paths from an earlier run from carrying over, e.g.
					// three checked folders give three entries and a progress bar maximum of 3.
					srcMboxFiles.Clear();
					ListSelectedTags = checkedTagStrings;
					ListSelectedPath = checkedNodes;
					for (int i = 0; i < checkedNodes.Count; i++)
					{
						srcMboxFiles.Add(checkedNodes[i].ToString());
					}
					calendarFolder = strSourceDirectory;

					ProgressBar.Maximum = srcMboxFiles.Count;
					if (srcMboxFiles.Count == 0)
					{
						DialogResult dialogResult = MessageBox.Show(StringTable.GetString(64468), dialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
						return;
					}
					// ProviderType 24 needs a Yes to continue; a No returns here, after the
					// selection lists and progress maximum have already been replaced.
					if (ProviderType == 24)
					{
						DialogResult dialogResult = MessageBox.Show(StringTable.GetString(64499), dialogTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
						if (dialogResult == DialogResult.No)
							return;
					}
					UpdateProgressStatus(-1);

					// Writing the start banner is best-effort: any exception in this block is
					// swallowed and the job still launches.
					try
					{
						string LogPath = outputFolder + StringTable.GetString(29552);
						// When a log file already exists, two blank lines separate this run from
						// the previous one.
						if (File.Exists(LogPath)==true)
                        {
							AppendToLogFile("");
							AppendToLogFile("");
						}
						var datetime = DateTime.Now;
						// The formatted start time is also kept in lastStatusText, which the
						// ProviderType 15 branch below uses to name its file and folder.
						string str_date = datetime.ToString(StringTable.GetString(9757));
						lastStatusText = str_date;
						string str_startLine = StringTable.GetString(64735) + str_date;
						AppendToLogFile(StringTable.GetString(64776));
						AppendToLogFile(str_startLine);
						AppendToLogFile(StringTable.GetString(64776));

						// One log line id per ProviderType, indexed by its value: 0 logs string
						// 64934 and 33 logs 66449. The bounds check makes any value outside 0 to
						// 33 log nothing instead of throwing.
						int[] taskLogIds =
						{
							64934, 64969, 65004, 65039, 65076, 65113, 65148, 65185, 65220, 65255,
							65290, 65325, 65388, 65423, 65474, 65515, 65566, 65601, 65636, 65675,
							65726, 65765, 65814, 65885, 65964, 66025, 66074, 66133, 66206, 66257,
							66300, 66347, 66406, 66449
						};
						if ((ProviderType >= 0) && (ProviderType < taskLogIds.Length))
							AppendToLogFile(StringTable.GetString(taskLogIds[ProviderType]));

					}
					catch
					{
						;
					}

					// These job types skip the output path check below and run on exportWorker
					// instead of scanThread. pathTextBox is overwritten with a time-stamp title,
					// replacing whatever the user typed.
					if ((ProviderType == 18) ||
						(ProviderType == 19) ||
						(ProviderType == 20) ||
						(ProviderType == 21) ||
						(ProviderType == 25) ||
						(ProviderType == 26) ||
						(ProviderType == 27) ||
						(ProviderType == 29) ||
						(ProviderType == 30) ||
						(ProviderType == 31) ||
						(ProviderType == 32) ||
						(ProviderType == 28))
					{
						string str_MergedFileTitle = string.Empty;
						// ProviderType 21 formats the title with string 66492; the others use
						// 9757, the same format as the logged start time.
						if (ProviderType == 21)
						{
							var datetime = DateTime.Now;
							str_MergedFileTitle = datetime.ToString(StringTable.GetString(66492));
						}
						else
						{
							var datetime = DateTime.Now;
							str_MergedFileTitle = datetime.ToString(StringTable.GetString(9757));
						}

						pathTextBox.Text = str_MergedFileTitle;
						// Setting this text is what routes the next click to the question branch
						// at the top of the method.
						ActionButton.Text = StringTable.GetString(20941);
						emailTextBox.Enabled = false;
						passwordTextBox.Enabled = false;
						hostTextBox.Enabled = false;
						userNameTextBox.Enabled = false;
						ItemComboBox.Enabled = false;
						IncludeHistoryCheckBox.Enabled = false;
						ExtraOptionsCheckBox.Enabled = false;
						ExtraOptionACheckBox.Enabled = false;
						ArchiveCheckBox.Enabled = false;
						chilkatCheckBox.Enabled = false;
						advancedGroupBox.Enabled = false;
						authGroupBox.Enabled = false;
						CancelButton.Enabled = false;
						browseButton.Enabled = false;

						// RunWorkerAsync throws if the worker is still busy; the outer catch then
						// shows the exception.
						exportWorker.RunWorkerAsync();
					}
					else if (ProviderType == 24)
					{
						// ProviderType 24 always runs ScanFoldersClearing from here, without the
						// output path check or directory creation below.
						scanThread = new Thread(new ThreadStart(ScanFoldersClearing));
						if (scanThread != null)
						{
							ActionButton.Text = StringTable.GetString(20941);
							BrowseButton.Enabled = false;
							FormatComboBox.Enabled = false;
							FormatLabel.Enabled = false;
							ItemComboBox.Enabled = false;
							IncludeHistoryCheckBox.Enabled = false;
							ExtraOptionsCheckBox.Enabled = false;
							ExtraOptionACheckBox.Enabled = false;
							ArchiveCheckBox.Enabled = false;
							DateFilterCheckBox.Enabled = false;
							SenderFilterCheckBox.Enabled = false;
							SubjectFilterCheckBox.Enabled = false;
							IncludeRedirectsCheckBox.Enabled = false;
							RecipientFilterCheckBox.Enabled = false;
							EndDatePicker.Enabled = false;
							StartDatePicker.Enabled = false;
							SenderTextBox.Enabled = false;
							subjectTextBox.Enabled = false;
							MaxResultsTextBox.Enabled = false;
							RecipientTextBox.Enabled = false;
							ItemComboBox.Enabled = false;
							chilkatCheckBox.Enabled = false;
							advancedGroupBox.Enabled = false;
							authGroupBox.Enabled = false;
							CancelButton.Enabled = false;
							browseButton.Enabled = false;
						}
						scanThread.Start();
					}
					else if ((pathTextBox.Text.Trim() != string.Empty) ||
							 ((pathTextBox.Text.Trim() == string.Empty) && ((keepFolderStructureCheckBox.Checked == false) && (ProviderType == 24))))
					{
						// defaultExportName selects one of two job families, matched against
						// strings 56866 and 57207. If it matches neither, no job is launched and
						// the controls stay enabled.
						if (defaultExportName == StringTable.GetString(56866))
						{
							// A missing output directory is created, except for ProviderType 15,
							// which builds its own folder below.
							if ((Directory.Exists(pathTextBox.Text) == false) && (ProviderType != 15))
							{
								if (ProviderType == 24)
								{
									if (keepFolderStructureCheckBox.Checked == true)
									{
										DirectoryInfo di = Directory.CreateDirectory(pathTextBox.Text);
									}
								}
								else
								{
									DirectoryInfo di = Directory.CreateDirectory(pathTextBox.Text);
								}
							}
							// Each remaining ProviderType maps to one thread entry method. A value
							// with no entry leaves scanThread unchanged, and only a null
							// scanThread skips the launch block below.
							if ((ProviderType == 2) || (ProviderType == 3))
								scanThread = new Thread(new ThreadStart(ScanFoldersFull));

							else if (ProviderType == 1)
								scanThread = new Thread(new ThreadStart(ScanFoldersOpenDir));

							else if (ProviderType == 4)
								scanThread = new Thread(new ThreadStart(ExportFoldersToMbox));

							else if (ProviderType == 5)
								scanThread = new Thread(new ThreadStart(ScanFoldersPlain));
							else if ((ProviderType == 6) || (ProviderType == 7))
								scanThread = new Thread(new ThreadStart(ExportFoldersToHtml));
							else if (ProviderType == 8)
								scanThread = new Thread(new ThreadStart(ExportFoldersWithMailPrinter));
							else if (ProviderType == 9)
								scanThread = new Thread(new ThreadStart(ExportFoldersToRtf));
							else if (ProviderType == 10)
								scanThread = new Thread(new ThreadStart(ExportFoldersToDoc));

							else if (ProviderType == 11)
								scanThread = new Thread(new ThreadStart(ScanFoldersFull));

							else if (ProviderType == 12)
								scanThread = new Thread(new ThreadStart(ScanFoldersSingle));

							else if (ProviderType == 14)
							{
								// certificatePath keeps the path as typed. logPath becomes that
								// path plus string 9754, a time stamp in format 66503 and suffix
								// 29666. pathTextBox then gets suffix 41831, and that folder is
								// created before BuildArchives runs.
								var datetime = DateTime.Now;
								string currentTime = datetime.ToString(StringTable.GetString(66503));
								certificatePath = pathTextBox.Text;
								logPath = pathTextBox.Text;
								logPath = logPath + StringTable.GetString(9754) + currentTime + StringTable.GetString(29666);
								pathTextBox.Text = pathTextBox.Text + StringTable.GetString(41831);
								DirectoryInfo di = Directory.CreateDirectory(pathTextBox.Text);
								scanThread = new Thread(new ThreadStart(BuildArchives));
							}
							else if (ProviderType == 15)
							{
								// This branch builds names from lastStatusText, the start time
								// logged above. It first creates a file named stagingPath + 9754 +
								// 66524 + that time, then a directory at the same name plus 41672,
								// and points pathTextBox at that directory.
								FormatComboBox.Enabled = false;
								FormatLabel.Enabled = false;
								pstFilePath = stagingPath + StringTable.GetString(9754) + StringTable.GetString(66524) + lastStatusText;
								FileStream tempFileStream = File.Create(pstFilePath);
								tempFileStream.Close();
								pstFilePath = stagingPath + StringTable.GetString(9754) + StringTable.GetString(66524) + lastStatusText + StringTable.GetString(41672);
								DirectoryInfo di = Directory.CreateDirectory(pstFilePath);
								pathTextBox.Text = pstFilePath;
								scanThread = new Thread(new ThreadStart(ExportFoldersToProfileMbox));
							}
							else if (ProviderType == 16)
							{
								// Follows the same steps as ProviderType 14, but the time-stamped
								// name goes to stagingFolder with suffix 28726, and the created
								// folder is pathTextBox plus 66543.
								var datetime = DateTime.Now;
								string currentTime = datetime.ToString(StringTable.GetString(66503));
								certificatePath = pathTextBox.Text;
								stagingFolder = pathTextBox.Text;
								stagingFolder = stagingFolder + StringTable.GetString(9754) + currentTime + StringTable.GetString(28726);
								pathTextBox.Text = pathTextBox.Text + StringTable.GetString(66543);
								DirectoryInfo di = Directory.CreateDirectory(pathTextBox.Text);
								scanThread = new Thread(new ThreadStart(CompressAndReport));
							}
							else if (ProviderType == 17)
								scanThread = new Thread(new ThreadStart(ArchiveSubfolders));
							else if (ProviderType == 22)
								scanThread = new Thread(new ThreadStart(ScanFoldersBasic));
							else if (ProviderType == 23)
								scanThread = new Thread(new ThreadStart(ScanFoldersAlt));
							else if (ProviderType == 24)
								scanThread = new Thread(new ThreadStart(ScanFoldersClearing));
							else if (ProviderType == 33)
								scanThread = new Thread(new ThreadStart(ShowResultAndOpen));

							// The disabled set here matches the ProviderType 24 launch above.
							if (scanThread != null)
							{
								ActionButton.Text = StringTable.GetString(20941);
								BrowseButton.Enabled = false;
								FormatComboBox.Enabled = false;
								FormatLabel.Enabled = false;
								ItemComboBox.Enabled = false;
								IncludeHistoryCheckBox.Enabled = false;
								ExtraOptionsCheckBox.Enabled = false;
								ExtraOptionACheckBox.Enabled = false;
								ArchiveCheckBox.Enabled = false;
								DateFilterCheckBox.Enabled = false;
								SenderFilterCheckBox.Enabled = false;
								SubjectFilterCheckBox.Enabled = false;
								IncludeRedirectsCheckBox.Enabled = false;
								RecipientFilterCheckBox.Enabled = false;
								EndDatePicker.Enabled = false;
								StartDatePicker.Enabled = false;
								SenderTextBox.Enabled = false;
								subjectTextBox.Enabled = false;
								MaxResultsTextBox.Enabled = false;
								RecipientTextBox.Enabled = false;
								ItemComboBox.Enabled = false;
								chilkatCheckBox.Enabled = false;
								advancedGroupBox.Enabled = false;
								authGroupBox.Enabled = false;
								CancelButton.Enabled = false;
								browseButton.Enabled = false;

								scanThread.Start();
							}
						}
						else if (defaultExportName == StringTable.GetString(57207))
						{
							// In this family only ProviderType 0 and 13 have an entry. Unlike the
							// other launch blocks, BrowseButton stays enabled here.
							if (ProviderType == 0)
								scanThread = new Thread(new ThreadStart(ExportPstFile));
							else if (ProviderType == 13)
								scanThread = new Thread(new ThreadStart(CreateNotesDatabase));

							if (scanThread != null)
							{
								ActionButton.Text = StringTable.GetString(20941);
								FormatComboBox.Enabled = false;
								FormatLabel.Enabled = false;
								ItemComboBox.Enabled = false;
								IncludeHistoryCheckBox.Enabled = false;
								ExtraOptionsCheckBox.Enabled = false;
								ExtraOptionACheckBox.Enabled = false;
								ArchiveCheckBox.Enabled = false;
								DateFilterCheckBox.Enabled = false;
								SenderFilterCheckBox.Enabled = false;
								SubjectFilterCheckBox.Enabled = false;
								IncludeRedirectsCheckBox.Enabled = false;
								RecipientFilterCheckBox.Enabled = false;
								EndDatePicker.Enabled = false;
								StartDatePicker.Enabled = false;
								SenderTextBox.Enabled = false;
								subjectTextBox.Enabled = false;
								MaxResultsTextBox.Enabled = false;
								RecipientTextBox.Enabled = false;
								ItemComboBox.Enabled = false;
								chilkatCheckBox.Enabled = false;
								advancedGroupBox.Enabled = false;
								authGroupBox.Enabled = false;
								CancelButton.Enabled = false;
								browseButton.Enabled = false;

								scanThread.Start();
							}
						}
					}
					else
					{
						// ResetFormState runs before returning, so the form goes back to its idle
						// state after the warning.
						DialogResult dialogResult = MessageBox.Show(StringTable.GetString(66552), dialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
						ResetFormState();
						return;
					}
				}
			}
			catch (Exception ex)
			{
				// Any exception from checks, file or directory creation, or starting the job is
				// shown as its full ToString text. Controls disabled before the failure stay
				// disabled.
				DialogResult dialogResult = MessageBox.Show(ex.ToString());
			}
		}
	}
}
