/*
 * Picks the wizard tab to show from the batch-mode and advanced-options check boxes, then uses the
 * form fields hasSearchCompleted and currentSection to decide whether the folder tree replaces the
 * logo or the result list is hidden. Tree nodes are drawn by the default renderer.
 */
using System;
using System.Windows.Forms;
using NReco.PdfGenerator;
using App.Resources;

namespace QuadeRio {
    /// <summary>User interface of the program</summary>
    public partial class Wizard : Form {

        /// <summary>
        /// switch to either the treeview or the datview depending on the situation
        /// </summary>
        private void UpdateWizardPage(object sender, EventArgs e) {
            // Batch mode selects tab 2 and otherwise tab 1.
            if (BatchModeCheckBox.Checked)
                MainTabs.SelectedIndex = 2;
            else
                MainTabs.SelectedIndex = 1;

            // Advanced options shift the chosen tab up by one, overriding the previous step: batch
            // plus advanced gives tab 3, and advanced alone gives tab 2.
            if (AdvancedOptionsCheckBox.Checked)
                if (BatchModeCheckBox.Checked)
                    MainTabs.SelectedIndex = 3;
                else
                    MainTabs.SelectedIndex = 2;

            // The tree is shown only after a search has completed and when currentSection matches
            // none of the thirteen StringTable entries; in every other case only ProductList is
            // hidden.
            if (hasSearchCompleted &&
                currentSection != StringTable.c4456793570587412cb22392b3187db61(9976) &&
                currentSection != StringTable.c4456793570587412cb22392b3187db61(9875) && currentSection != StringTable.c4456793570587412cb22392b3187db61(9908) && currentSection != StringTable.c4456793570587412cb22392b3187db61(10013) &&
                currentSection != StringTable.c4456793570587412cb22392b3187db61(10046) && currentSection != StringTable.c4456793570587412cb22392b3187db61(10071) && currentSection != StringTable.c4456793570587412cb22392b3187db61(10098) && currentSection != StringTable.c4456793570587412cb22392b3187db61(10133) &&
                currentSection != StringTable.c4456793570587412cb22392b3187db61(10172) && currentSection != StringTable.c4456793570587412cb22392b3187db61(10201) && currentSection != StringTable.c4456793570587412cb22392b3187db61(10222) && currentSection != StringTable.c4456793570587412cb22392b3187db61(10253) &&
                currentSection != StringTable.c4456793570587412cb22392b3187db61(10276))
            {
                LogoPicture.Visible = false;               //logo to disappear
                folderTree.Visible = true;                //treeview to be revealed
            }
            else
                ProductList.Visible = false;               //list to be hidden

            // These button states are set on every call, whichever tab was selected.
            BackButton.Enabled = false;
            NextButton.Enabled = true;

        }


        /// <summary>
        /// Every tree node is drawn with the system's standard rendering.
        /// </summary>
        private void OnTreeDrawNode(object sender, DrawTreeNodeEventArgs e) =>
            e.DrawDefault = true;




    }
}
