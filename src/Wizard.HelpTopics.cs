/*
 * Event handlers for the wizard form that open external pages through the shell and return the
 * view to the first tab. The help handler picks a page from authStage, and isLocalInstall decides
 * between two pages for stage 3 and for any unlisted stage. The reset handler reads
 * hasSearchCompleted and currentSection to choose which controls to show.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using BrightIdeasSoftware;
using App.Resources;

namespace QuadeRio
{
    public partial class Wizard : System.Windows.Forms.Form
    {
        private bool isLocalInstall;
        private ToolStripButton BackButton;
        private TreeView folderTree;
        private ToolStripButton NextButton;
        private TabControl MainTabs;
        private ObjectListView ProductList;
        private PictureBox LogoPicture;
        private string currentSection;
        /// <summary>
        /// OpenHelpTopic uses this value to choose a help page. Any value other than 0, 1, 3, 13,
        /// 14, 19 or 91 falls through to the default that depends on the install type.
        /// </summary>
        private int authStage;
        private void OpenHelpTopic(System.Object sender, System.EventArgs e)
        {
            // The checks run in order, so stage 3 is the only listed stage that also depends on
            // isLocalInstall. For example, stage 5 with isLocalInstall true opens entry 67555.
            if (authStage == 3)
            {
                if (isLocalInstall)
                {
                    // Both forms launch through the shell, because UseShellExecute defaults to
                    // true on .NET Framework.
                    Process.Start(StringTable.Get(66755));
                }
                else
                {
                    Process.Start(new ProcessStartInfo(StringTable.Get(66846)));
                }
            }
            else if (authStage == 13)
            {
                Process.Start(StringTable.Get(66967));
            }
            else if (authStage == 14)
            {
                Process.Start(new ProcessStartInfo(StringTable.Get(67094)));
            }
            else if (authStage == 19)
            {
                Process.Start(new ProcessStartInfo(StringTable.Get(67242)));
            }
            else if (authStage == 91)
            {
                Process.Start(new ProcessStartInfo(StringTable.Get(67369)));
            }
            else if (authStage == 0 || authStage == 1)
            {
                Process.Start(new ProcessStartInfo(StringTable.Get(67456)));
            }
            else if (isLocalInstall)
            {
                Process.Start(new ProcessStartInfo(StringTable.Get(67555)));
            }
            else
            {
                Process.Start(new ProcessStartInfo(StringTable.Get(67646)));
            }
        }
        private void OpenSupportSite(System.Object sender, System.EventArgs e)
        {
            Process.Start(new ProcessStartInfo(StringTable.Get(1699)));
        }
        private void ResetToResults(System.Object sender, System.EventArgs e)
        {
            // The waiting picture appears only after a completed search whose section matches none
            // of the thirteen listed names. Every other case, including before any search has run,
            // shows the list.
            if (hasSearchCompleted
            && currentSection != StringTable.Get(9976)
            && currentSection != StringTable.Get(9875)
            && currentSection != StringTable.Get(9908)
            && currentSection != StringTable.Get(10013)
            && currentSection != StringTable.Get(10046)
            && currentSection != StringTable.Get(10071)
            && currentSection != StringTable.Get(10098)
            && currentSection != StringTable.Get(10133)
            && currentSection != StringTable.Get(10172)
            && currentSection != StringTable.Get(10201)
            && currentSection != StringTable.Get(10222)
            && currentSection != StringTable.Get(10253)
            && currentSection != StringTable.Get(10276))
            {
                ProductList.Visible = false;
                folderTree.Visible = false;
                LogoPicture.Visible = true;
            }
            else
            {
                // Only the list is made visible here, and folderTree and LogoPicture keep their
                // current visibility.
                ProductList.Visible = true;
            }
            // These steps run in both branches, so the handler always ends on tab 0 with Next
            // disabled and Back enabled.
            MainTabs.SelectedIndex = 0;
            NextButton.Enabled = false;
            BackButton.Enabled = true;
        }
        private void OpenProjectWebsite(object sender, EventArgs e)
        {
            Process.Start(new ProcessStartInfo(StringTable.Get(67731)));
        }
        private void OnFormShown(object sender, EventArgs e)
        {
        }
        private void OnListMouseDown(object sender, MouseEventArgs e)
        {
        }
        private void OnListMouseUp(object sender, MouseEventArgs e)
        {
        }
    }
}
