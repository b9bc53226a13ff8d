/*
 * Wizard form handlers that run a numbered folder scan on the path typed in pathTextBox, then
 * report, log and open the result. Each ExportFolders method passes its own mode number to
 * ReadFolderStructure, builds a summary from string-table entries and the trimmed path, resets the
 * form and shows one or two top-most messages. It then starts the program named by entry 29581 on
 * the report file under outputFolder and on the scanned folder. The link handlers pick a target
 * from a fixed priority of state flags, and LaunchInstaller runs an external tool and waits for it
 * before reloading settings. GetCheckedNodePaths walks the folder tree collecting checked paths
 * with a matching tag list, and RefreshOptionPanel picks the wizard tab from two check boxes.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using App.Resources;

#endregion

namespace QuadeRio
{
    
    public partial class Wizard : Form
    {
        /// <summary>
        /// Runs ReadFolderStructure in mode 6 on the untrimmed path text. An exception from the
        /// scan, the messages or the process starts lands in the outer catch, which shows only
        /// ex.Message and resets the form, so nothing is opened after a failure.
        /// </summary>
        void ExportFoldersWithMailPrinter() {
            try {
                ReadFolderStructure(6, null, null, pathTextBox.Text, "", "", null, null, null);
                string message;
                // useAlternateText picks the first part of the summary, and the same flag later
                // picks which line is logged, so the message and the log stay in step.
                if (useAlternateText) {
                    message = StringTable.GetString(28919);
                } else {
                    message = StringTable.GetString(28958);
                }
                message = message + StringTable.GetString(29027) + pathTextBox.Text.Trim();
                // Logging is best-effort: the empty catch drops any error from AppendToLogFile, so
                // a log failure never stops the messages or the report from opening.
                try {
                    string logLine = StringTable.GetString(28740) + pathTextBox.Text.Trim();
                    AppendToLogFile(logLine);
                    if (useAlternateText) {
                        AppendToLogFile(StringTable.GetString(28779));
                    } else {
                        AppendToLogFile(StringTable.GetString(28834));
                    }
                } catch {
                }
                // The path is read before ResetFormState runs, so the folder opened at the end is
                // the one just scanned even if the reset changes the text box.
                string scannedFolder = pathTextBox.Text;
                ResetFormState();
                TopMostMessageBox.Show(message, dialogTitle);
                // A second message is shown only when showSecondMessage is set. hasSearchCompleted
                // then chooses between alternatePrefix followed by entry 29094, and entry 29304 on
                // its own.
                if (showSecondMessage) {
                    if (hasSearchCompleted) {
                        message = alternatePrefix + StringTable.GetString(29094);
                    } else {
                        message = StringTable.GetString(29304);
                    }
                    TopMostMessageBox.Show(message, dialogTitle);
                }
                // The report path is outputFolder with entry 29552 appended directly, with no
                // separator added here. The report is opened only if that file exists, and the
                // scanned folder is opened after it, again only if it exists.
                string reportPath = outputFolder + StringTable.GetString(29552);
                if (File.Exists(reportPath)) {
                    Process.Start(StringTable.GetString(29581), reportPath);
                }
                if (Directory.Exists(scannedFolder)) {
                    Process.Start(StringTable.GetString(29581), scannedFolder);
                }
            } catch (Exception ex) {
                MessageBox.Show(ex.Message);
                ResetFormState();
            }
        }
        /// <summary>
        /// Same sequence as ExportFoldersWithMailPrinter, with mode 7 passed to ReadFolderStructure.
        /// </summary>
        void ExportFoldersToRtf() {
            try {
                ReadFolderStructure(7, null, null, pathTextBox.Text, "", "", null, null, null);
                string message;
                if (useAlternateText) {
                    message = StringTable.GetString(28919);
                } else {
                    message = StringTable.GetString(28958);
                }
                message = message + StringTable.GetString(29027) + pathTextBox.Text.Trim();
                try {
                    string logLine = StringTable.GetString(28740) + pathTextBox.Text.Trim();
                    AppendToLogFile(logLine);
                    if (useAlternateText) {
                        AppendToLogFile(StringTable.GetString(28779));
                    } else {
                        AppendToLogFile(StringTable.GetString(28834));
                    }
                } catch {
                }
                string scannedFolder = pathTextBox.Text;
                ResetFormState();
                TopMostMessageBox.Show(message, dialogTitle);
                if (showSecondMessage) {
                    if (hasSearchCompleted) {
                        message = alternatePrefix + StringTable.GetString(29094);
                    } else {
                        message = StringTable.GetString(29304);
                    }
                    TopMostMessageBox.Show(message, dialogTitle);
                }
                string reportPath = outputFolder + StringTable.GetString(29552);
                if (File.Exists(reportPath)) {
                    Process.Start(StringTable.GetString(29581), reportPath);
                }
                if (Directory.Exists(scannedFolder)) {
                    Process.Start(StringTable.GetString(29581), scannedFolder);
                }
            } catch (Exception ex) {
                MessageBox.Show(ex.Message);
                ResetFormState();
            }
        }
        /// <summary>
        /// Same sequence as ExportFoldersWithMailPrinter, with mode 8 passed to ReadFolderStructure.
        /// </summary>
        void ExportFoldersToDoc() {
            try {
                ReadFolderStructure(8, null, null, pathTextBox.Text, "", "", null, null, null);
                string message;
                if (useAlternateText) {
                    message = StringTable.GetString(28919);
                } else {
                    message = StringTable.GetString(28958);
                }
                message = message + StringTable.GetString(29027) + pathTextBox.Text.Trim();
                try {
                    string logLine = StringTable.GetString(28740) + pathTextBox.Text.Trim();
                    AppendToLogFile(logLine);
                    if (useAlternateText) {
                        AppendToLogFile(StringTable.GetString(28779));
                    } else {
                        AppendToLogFile(StringTable.GetString(28834));
                    }
                } catch {
                }
                string scannedFolder = pathTextBox.Text;
                ResetFormState();
                TopMostMessageBox.Show(message, dialogTitle);
                if (showSecondMessage) {
                    if (hasSearchCompleted) {
                        message = alternatePrefix + StringTable.GetString(29094);
                    } else {
                        message = StringTable.GetString(29304);
                    }
                    TopMostMessageBox.Show(message, dialogTitle);
                }
                string reportPath = outputFolder + StringTable.GetString(29552);
                if (File.Exists(reportPath)) {
                    Process.Start(StringTable.GetString(29581), reportPath);
                }
                if (Directory.Exists(scannedFolder)) {
                    Process.Start(StringTable.GetString(29581), scannedFolder);
                }
            } catch (Exception ex) {
                MessageBox.Show(ex.Message);
                ResetFormState();
            }
        }
        /// <summary>
        /// Differs from the other ExportFolders methods in two ways: it passes mode 12, and
        /// its summary puts entry 52973 before the path instead of 29027. It also writes no log
        /// lines, so no error-swallowing inner try is needed.
        /// </summary>
        void ExportFoldersToProfileMbox() {
            try {
                ReadFolderStructure(12, null, null, pathTextBox.Text, "", "", null, null, null);
                string message;
                if (useAlternateText) {
                    message = StringTable.GetString(28919);
                } else {
                    message = StringTable.GetString(28958);
                }
                string trimmedPath = pathTextBox.Text.Trim();
                message = message + StringTable.GetString(52973) + trimmedPath;
                string scannedFolder = pathTextBox.Text;
                ResetFormState();
                TopMostMessageBox.Show(message, dialogTitle);
                if (showSecondMessage) {
                    if (hasSearchCompleted) {
                        message = alternatePrefix + StringTable.GetString(29094);
                    } else {
                        message = StringTable.GetString(29304);
                    }
                    TopMostMessageBox.Show(message, dialogTitle);
                }
                string reportPath = outputFolder + StringTable.GetString(29552);
                if (File.Exists(reportPath)) {
                    Process.Start(StringTable.GetString(29581), reportPath);
                }
                if (Directory.Exists(scannedFolder)) {
                    Process.Start(StringTable.GetString(29581), scannedFolder);
                }
            } catch (Exception ex) {
                MessageBox.Show(ex.Message);
                ResetFormState();
            }
        }
        /// <summary>
        /// Same sequence as ExportFoldersWithMailPrinter, with mode 4 passed to ReadFolderStructure.
        /// </summary>
        void ExportFoldersToMbox() {
            try {
                ReadFolderStructure(4, null, null, pathTextBox.Text, "", "", null, null, null);
                string message;
                if (useAlternateText) {
                    message = StringTable.GetString(28919);
                } else {
                    message = StringTable.GetString(28958);
                }
                message = message + StringTable.GetString(29027) + pathTextBox.Text.Trim();
                try {
                    string logLine = StringTable.GetString(28740) + pathTextBox.Text.Trim();
                    AppendToLogFile(logLine);
                    if (useAlternateText) {
                        AppendToLogFile(StringTable.GetString(28779));
                    } else {
                        AppendToLogFile(StringTable.GetString(28834));
                    }
                } catch {
                }
                string scannedFolder = pathTextBox.Text;
                ResetFormState();
                TopMostMessageBox.Show(message, dialogTitle);
                if (showSecondMessage) {
                    if (hasSearchCompleted) {
                        message = alternatePrefix + StringTable.GetString(29094);
                    } else {
                        message = StringTable.GetString(29304);
                    }
                    TopMostMessageBox.Show(message, dialogTitle);
                }
                string reportPath = outputFolder + StringTable.GetString(29552);
                if (File.Exists(reportPath)) {
                    Process.Start(StringTable.GetString(29581), reportPath);
                }
                if (Directory.Exists(scannedFolder)) {
                    Process.Start(StringTable.GetString(29581), scannedFolder);
                }
            } catch (Exception ex) {
                MessageBox.Show(ex.Message);
                ResetFormState();
            }
        }
        /// <summary>
        /// Same sequence as ExportFoldersWithMailPrinter, with mode 3 passed to ReadFolderStructure.
        /// </summary>
        void ExportFoldersToHtml() {
            try {
                ReadFolderStructure(3, null, null, pathTextBox.Text, "", "", null, null, null);
                string message;
                if (useAlternateText) {
                    message = StringTable.GetString(28919);
                } else {
                    message = StringTable.GetString(28958);
                }
                message = message + StringTable.GetString(29027) + pathTextBox.Text.Trim();
                try {
                    string logLine = StringTable.GetString(28740) + pathTextBox.Text.Trim();
                    AppendToLogFile(logLine);
                    if (useAlternateText) {
                        AppendToLogFile(StringTable.GetString(28779));
                    } else {
                        AppendToLogFile(StringTable.GetString(28834));
                    }
                } catch {
                }
                string scannedFolder = pathTextBox.Text;
                ResetFormState();
                TopMostMessageBox.Show(message, dialogTitle);
                if (showSecondMessage) {
                    if (hasSearchCompleted) {
                        message = alternatePrefix + StringTable.GetString(29094);
                    } else {
                        message = StringTable.GetString(29304);
                    }
                    TopMostMessageBox.Show(message, dialogTitle);
                }
                string reportPath = outputFolder + StringTable.GetString(29552);
                if (File.Exists(reportPath)) {
                    Process.Start(StringTable.GetString(29581), reportPath);
                }
                if (Directory.Exists(scannedFolder)) {
                    Process.Start(StringTable.GetString(29581), scannedFolder);
                }
            } catch (Exception ex) {
                MessageBox.Show(ex.Message);
                ResetFormState();
            }
        }
        /// <summary>
        /// Returns everything before the last occurrence of entry 9754. For example, if the last
        /// match starts at index 7, the first 7 characters come back. If there is no match, the
        /// input is returned unchanged. A null PathName throws.
        /// </summary>
        private string GetParentPath(string PathName) {
            int separatorIndex = PathName.LastIndexOf(StringTable.GetString(9754));
            if (separatorIndex != -1) {
                return PathName.Substring(0, separatorIndex);
            }
            return PathName;
        }
        /// <summary>
        /// The first true flag wins, in this order: hasSearchCompleted opens thirdKeyPath, then
        /// isLocalInstall, isRetryPending, isExportRunning and isSearchActive each open their own
        /// entry, and entry 5285 is the fallback. There is no try/catch, so a failing Process.Start
        /// reaches the event caller.
        /// </summary>
        void OpenDefaultLink(object sender, EventArgs e) {
            if (hasSearchCompleted) {
                Process.Start(thirdKeyPath);
            } else if (isLocalInstall) {
                Process.Start(StringTable.GetString(4828));
            } else if (isRetryPending) {
                Process.Start(StringTable.GetString(4915));
            } else if (isExportRunning) {
                Process.Start(StringTable.GetString(4998));
            } else if (isSearchActive) {
                Process.Start(StringTable.GetString(5085));
            } else {
                Process.Start(StringTable.GetString(5285));
            }
        }
        /// <summary>
        /// Same flag order and same targets as OpenDefaultLink.
        /// </summary>
        void OpenBuyLink(object sender, EventArgs e) {
            if (hasSearchCompleted) {
                Process.Start(thirdKeyPath);
            } else if (isLocalInstall) {
                Process.Start(StringTable.GetString(4828));
            } else if (isRetryPending) {
                Process.Start(StringTable.GetString(4915));
            } else if (isExportRunning) {
                Process.Start(StringTable.GetString(4998));
            } else if (isSearchActive) {
                Process.Start(StringTable.GetString(5085));
            } else {
                Process.Start(StringTable.GetString(5285));
            }
        }
        /// <summary>
        /// Same flag order as OpenDefaultLink, but isExportRunning opens entry 53098 instead of
        /// 4998, and the fallback is entry 53201 instead of 5285.
        /// </summary>
        void OpenUpdateLink(object sender, EventArgs e) {
            if (hasSearchCompleted) {
                Process.Start(thirdKeyPath);
            } else if (isLocalInstall) {
                Process.Start(StringTable.GetString(4828));
            } else if (isRetryPending) {
                Process.Start(StringTable.GetString(4915));
            } else if (isExportRunning) {
                Process.Start(StringTable.GetString(53098));
            } else if (isSearchActive) {
                Process.Start(StringTable.GetString(5085));
            } else {
                Process.Start(StringTable.GetString(53201));
            }
        }
        /// <summary>
        /// Looks for the tool in two places and runs the first one found, passing registryKeyName
        /// as its only argument. If neither file exists, nothing happens, and every exception is
        /// silently dropped.
        /// </summary>
        void LaunchInstaller(object sender, EventArgs e) {
            try {
                string installedToolPath = outputFolder + StringTable.GetString(9754) + StringTable.GetString(53278);
                // A bare file name given to File.Exists is resolved against the current working
                // directory, so this copy is preferred over the one under outputFolder.
                if (File.Exists(StringTable.GetString(53278))) {
                    // isSyncing is set before the tool starts and is not cleared in this method.
                    isSyncing = true;
                    Process process = Process.Start(StringTable.GetString(53278), registryKeyName);
                    // WaitForExit blocks the UI thread until the tool closes, so the form does not
                    // respond during that time.
                    process.WaitForExit();
                    // Settings are reloaded only after the tool has exited, so they pick up
                    // whatever it wrote to the registry.
                    ConfigureFromRegistry();
                    InitializeOptions();
                } else if (File.Exists(installedToolPath)) {
                    isSyncing = true;
                    Process process = Process.Start(installedToolPath, registryKeyName);
                    process.WaitForExit();
                    ConfigureFromRegistry();
                    InitializeOptions();
                }
            } catch {
            }
        }
        /// <summary>
        /// Depth-first, pre-order walk that returns the checked node paths relative to the machine
        /// root. For each path it adds, it appends one entry to folderTags at the same position.
        /// Children are always visited, so a checked child under an unchecked parent is still
        /// collected.
        /// </summary>
        private List<string> GetCheckedNodePaths(TreeNodeCollection nodes, ref List<string> folderTags) {
            List<string> paths = new List<string>();
            if (nodes != null) {
                IEnumerator enumerator = nodes.GetEnumerator();
                while (enumerator.MoveNext()) {
                    TreeNode treeNode = (TreeNode)enumerator.Current;
                    // include starts true for every node and is only turned off by a matching
                    // exclusion term, so one node's exclusion never carries over to the next.
                    bool include = true;
                    if (treeNode.Checked) {
                        try {
                            // Every occurrence of the machine name followed by entry 9754 is
                            // removed, not only the leading one. The machine-name node itself is
                            // handled by the else branch and adds an empty path.
                            string machinePrefix = Environment.MachineName + StringTable.GetString(9754);
                            if (treeNode.FullPath != Environment.MachineName) {
                                string relativePath = treeNode.FullPath.Replace(machinePrefix, "");
                                // Exclusion applies only when both IncludeHistoryCheckBox and
                                // insertCheckBox are checked. insertTextBox.Text is split on
                                // commas and the terms are not trimmed.
                                if (IncludeHistoryCheckBox.Checked && insertCheckBox.Checked) {
                                    try {
                                        string exclusionText = insertTextBox.Text;
                                        IEnumerator termEnumerator = exclusionText.Split(',').GetEnumerator();
                                        while (termEnumerator.MoveNext()) {
                                            string term = (string)termEnumerator.Current;
                                            // Empty terms are skipped, and a match is a
                                            // case-insensitive substring test. For example, the
                                            // text "Archive, Junk" gives "Archive" and " Junk", so
                                            // "Old Junk Mail" is excluded but "OldJunk" is kept
                                            // because of the leading space.
                                            if (relativePath.Length > 0 && term.Length > 0 && relativePath.IndexOf(term, 0, StringComparison.OrdinalIgnoreCase) != -1) {
                                                include = false;
                                            }
                                        }
                                    } catch {
                                    }
                                }
                                if (include) {
                                    paths.Add(relativePath);
                                }
                            } else if (include) {
                                paths.Add("");
                            }
                            // A null Tag makes ToString throw. The catch then adds an empty tag
                            // instead, so each added path still gets exactly one tag entry.
                            try {
                                if (include) {
                                    folderTags.Add(treeNode.Tag.ToString());
                                }
                            } catch {
                                if (include) {
                                    folderTags.Add("");
                                }
                            }
                        } catch {
                        }
                    }
                    // Runs for every node, checked or not. Child results are appended after the
                    // parent's own entry, which keeps pre-order.
                    paths.AddRange(GetCheckedNodePaths(treeNode.Nodes, ref folderTags));
                }
            }
            return paths;
        }
        /// <summary>
        /// Tab index is 1, plus 1 if BatchModeCheckBox is checked, plus 1 if
        /// AdvancedOptionsCheckBox is checked. So neither gives 1, one of them gives 2, and both
        /// give 3.
        /// </summary>
        void RefreshOptionPanel(object sender, EventArgs e) {
            if (BatchModeCheckBox.Checked) {
                MainTabs.SelectedIndex = 2;
            } else {
                MainTabs.SelectedIndex = 1;
            }
            if (AdvancedOptionsCheckBox.Checked) {
                if (BatchModeCheckBox.Checked) {
                    MainTabs.SelectedIndex = 3;
                } else {
                    MainTabs.SelectedIndex = 2;
                }
            }
            // When the search has completed and currentSection matches none of these thirteen
            // entries, the tree replaces the logo. Otherwise only ProductList is hidden, and
            // LogoPicture and folderTree keep their current visibility.
            if (hasSearchCompleted
                && currentSection != StringTable.GetString(9976)
                && currentSection != StringTable.GetString(9875)
                && currentSection != StringTable.GetString(9908)
                && currentSection != StringTable.GetString(10013)
                && currentSection != StringTable.GetString(10046)
                && currentSection != StringTable.GetString(10071)
                && currentSection != StringTable.GetString(10098)
                && currentSection != StringTable.GetString(10133)
                && currentSection != StringTable.GetString(10172)
                && currentSection != StringTable.GetString(10201)
                && currentSection != StringTable.GetString(10222)
                && currentSection != StringTable.GetString(10253)
                && currentSection != StringTable.GetString(10276)) {
                LogoPicture.Visible = false;
                folderTree.Visible = true;
            } else {
                ProductList.Visible = false;
            }
            // This step always runs whichever tab was chosen, leaving Back disabled and Next
            // enabled.
            BackButton.Enabled = false;
            NextButton.Enabled = true;
        }
    }
}
