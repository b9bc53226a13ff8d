/*
 * Opens the window and checks the row counts of its source and job lists, the starting
 * ProviderType of 0, and how source rows show or hide the sign-in controls. It then checks that
 * selecting and clicking a job row sets both ProviderType and the combo box text. The assembly
 * attribute turns off parallel runs for every test class in the assembly.
 */
using System;
using System.Windows.Forms;
using BrightIdeasSoftware;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QuadeRio.Tests
{
    public class FormTests
    {
        [Fact]
        public void WindowComesUpWithSourceAndJobRowsAndARowClickPicksTheJob()
        {
            using (WizardDriver wizard = new WizardDriver())
            {
                // The source list shows 92 rows.
                Assert.Equal(92, wizard.Do(() => wizard.Get<ObjectListView>("ProductList").Items.Count));
                // The plain edition drops job rows 25 to 33 at start.
                Assert.Equal(25, wizard.Do(() => wizard.Get<ObjectListView>("ItemList").Items.Count));
                Assert.Equal(0, wizard.Get<int>("ProviderType"));

                // Source row 34 shows the sign-in group whole, also after row 41 hid part of it.
                wizard.Do(() => wizard.Get<ObjectListView>("ProductList").SelectedIndex = 41);
                wizard.Do(() => wizard.Get<ObjectListView>("ProductList").SelectedIndex = 34);
                Assert.True(wizard.Do(() => wizard.Get<TextBox>("userNameTextBox").Visible && wizard.Get<Label>("passwordPromptLabel").Visible));

                wizard.Do(() => wizard.Get<ObjectListView>("ItemList").SelectedIndex = 4);
                // Selecting the row alone is not enough: the click picks the job, and the test
                // then polls for ProviderType instead of reading it at once.
                wizard.Click("ItemList");

                Assert.True(wizard.WaitUntil(() => wizard.Get<int>("ProviderType") == 4));
                // The combo box must show the same text as the clicked row.
                Assert.Equal(wizard.Do(() => wizard.Get<ObjectListView>("ItemList").Items[4].Text), wizard.Do(() => wizard.Get<ComboBox>("ItemComboBox").Text));
            }
        }
    }
}
