/*
 * Tests the folder dialog end to end. Each test fills its controls, clicks its buttons through
 * Dialogs, then checks the saved folder, the audit table and the texts of any message boxes shown.
 * CreateDialog logs in with a rights value and shows the dialog modelessly. CreatedFolder builds
 * on it to save a complete folder, which the first two tests reuse or reopen. The static
 * CloseDialogs, AuditTexts and SetSchedule helpers are shared with the report dialog tests.
 * Dispose runs after every test, so no form a test opened stays open into the next one.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using CommonUtils.Reporter;
using Reporter.Dialogs;
using selmcrmi.FilteringConfig;
using selmcrmi.Reporting;
using Xunit;

namespace Tests
{
    public class FolderDialogTests : System.IDisposable
    {
        public void Dispose()
        {
            CloseDialogs();
        }

        /// <summary>
        /// Disposes every open form. ToList copies the collection first, because disposing a form
        /// takes it out of Application.OpenForms while the loop is still walking it.
        /// </summary>
        public static void CloseDialogs()
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                form.Dispose();
            }
        }

        /// <summary>
        /// This is the parent folder handed to every dialog the class builds. xUnit makes a new
        /// instance per test, so each test gets a fresh one.
        /// </summary>
        private readonly ReportHeader parent = new ReportHeader(ReportHeaderItemType.ihtFolder) { Name = "Reports" };

        /// <summary>
        /// Returns the text column of the audit table's rows, in the order the table gives them.
        /// Tests compare the last entry with the expected wording, or compare counts taken before
        /// and after to prove nothing was written.
        /// </summary>
        public static List<string> AuditTexts()
        {
            return DLibConnector.DLibAPI.MainDBaseGetTable("audit").Select(0).Rows.Cast<DataRow>().Select(r => (string)r["text"]).ToList();
        }

        /// <summary>
        /// Picks a recurrence pattern by list index and ticks day boxes by index. For example,
        /// pattern 1 with days 0 and 2 is saved as a weekly schedule on Monday and Wednesday, as
        /// the creation test checks. A day index outside chkDays throws.
        /// </summary>
        public static void SetSchedule(Form dialog, int pattern, params int[] days)
        {
            SchedulerEditor scheduler = Dialogs.Control<SchedulerEditor>(dialog, "scheduler1");
            Dialogs.Control<ComboBox>(scheduler, "cbPattern").SelectedIndex = pattern;
            foreach (int day in days)
            {
                Dialogs.Control<CheckBox[]>(scheduler, "chkDays")[day].Checked = true;
            }
        }

        /// <summary>
        /// The dialog is shown without blocking, so the test can keep setting its controls and
        /// clicking its buttons afterwards.
        /// </summary>
        private FolderConfigurator CreateDialog(int rights)
        {
            FolderConfigurator dialog = new FolderConfigurator(parent, Start.Program.Login(rights));
            dialog.Show();
            return dialog;
        }

        /// <summary>
        /// Fills in a folder the dialog accepts, using rights 3: a name, a description, its own
        /// weekly schedule, and mail to the second group in lstGroups. The empty list returned by
        /// Click proves no message box refused it. The dialog is returned so callers can read
        /// CurrentFolder.
        /// </summary>
        private FolderConfigurator CreatedFolder(string name)
        {
            FolderConfigurator dialog = CreateDialog(3);
            Dialogs.Control<TextBox>(dialog, "edName").Text = name;
            Dialogs.Control<RichTextBox>(dialog, "edDescription").Text = "Weekly audit";
            // Unticked so that the schedule set below is the folder's own; the creation test
            // expects IsInherited to be false.
            Dialogs.Control<CheckBox>(dialog, "chkIsInherited").Checked = false;
            SetSchedule(dialog, 1, 0, 2);
            EmailUsersAndGroups email = Dialogs.Control<EmailUsersAndGroups>(dialog, "emailUsersAndGroups");
            email.SendByEmail = true;
            // Ticking item index 1 in the group list comes out as group id 2 in EmailGroups.
            Dialogs.Control<CheckedListBox>(email, "lstGroups").SetItemChecked(1, true);
            Assert.Empty(Dialogs.Click(dialog, "OK"));
            return dialog;
        }

        [Fact]
        public void CreatingAFolderSavesItAndAuditsTheCreation()
        {
            FolderConfigurator dialog = CreatedFolder("Audit");

            Assert.Equal(DialogResult.OK, dialog.DialogResult);
            ReportHeader folder = dialog.CurrentFolder;
            Assert.Equal("Audit", folder.Name);
            Assert.Equal("Weekly audit", folder.Description);
            Assert.Equal(RecurrancePatternType.rptWeekly, folder.ScheduleInfo.RPatternType);
            Assert.Equal(new[] { System.DayOfWeek.Monday, System.DayOfWeek.Wednesday }, folder.ScheduleInfo.WeekDays.ToArray());
            Assert.False(folder.ScheduleInfo.IsInherited);
            Assert.True(folder.ScheduleInfo.SendByEmail);
            Assert.Equal(new[] { 2 }, folder.ScheduleInfo.EmailGroups);
            Assert.Equal("Reporting - Created Folder: Audit", AuditTexts().Last());
        }

        [Fact]
        public void EditingFolderPropertiesShowsTheFolderAndAuditsTheEdit()
        {
            ReportHeader folder = CreatedFolder("Audit").CurrentFolder;
            folder.ParentItemID = 1;
            folder.RealScheduleInfo = folder.ScheduleInfo;

            // The edit constructor takes the sibling names, so "Sales" is the one name the rename
            // must avoid.
            FolderConfigurator dialog = new FolderConfigurator(new List<string> { "Sales" }, folder, parent);
            dialog.Show();
            Assert.True(Dialogs.Control<TabPage>(dialog, "tabPageGeneral").Enabled);
            // Day index 2, Wednesday, was ticked at creation and must show ticked again when the
            // folder is reopened.
            Assert.True(Dialogs.Control<CheckBox[]>(Dialogs.Control<SchedulerEditor>(dialog, "scheduler1"), "chkDays")[2].Checked);
            Dialogs.Control<TextBox>(dialog, "edName").Text = "Audit archive";
            Assert.Empty(Dialogs.Click(dialog, "OK"));

            Assert.Equal("Audit archive", folder.Name);
            Assert.Equal(new[] { 2 }, folder.ScheduleInfo.EmailGroups);
            // The group chosen at creation survives the edit, and the audit entry carries the new
            // name.
            Assert.Equal("Reporting - Edit Folder Properties: Audit archive", AuditTexts().Last());
        }

        [Fact]
        public void AnInheritedScheduleTurnedOffStaysOffWhenTheFolderIsReopened()
        {
            ReportHeader folder = new ReportHeader(ReportHeaderItemType.ihtFolder) { Name = "Audit", ParentItemID = 1 };
            folder.ScheduleInfo = new ScheduleInfo { RPatternType = RecurrancePatternType.rptDaily, IsInherited = true };
            FolderConfigurator dialog = new FolderConfigurator(new List<string>(), folder, parent);
            dialog.Show();
            // Both boxes are cleared before OK. Reopening the same folder object in a new dialog
            // must show them still cleared, not the inherited daily schedule set up above.
            Dialogs.Control<CheckBox>(dialog, "chkIsInherited").Checked = false;
            Dialogs.Control<CheckBox>(dialog, "chkUseSchedule").Checked = false;
            Assert.Empty(Dialogs.Click(dialog, "OK"));

            dialog = new FolderConfigurator(new List<string>(), folder, parent);
            dialog.Show();
            Assert.False(Dialogs.Control<CheckBox>(dialog, "chkIsInherited").Checked);
            Assert.False(Dialogs.Control<CheckBox>(dialog, "chkUseSchedule").Checked);
        }

        [Fact]
        public void AnEmptyOrSiblingNameIsRefused()
        {
            ReportHeader folder = new ReportHeader(ReportHeaderItemType.ihtFolder) { Name = "Audit" };
            FolderConfigurator dialog = new FolderConfigurator(new List<string> { "Sales" }, folder, parent);
            dialog.Show();
            int audits = AuditTexts().Count;

            // A name of only spaces counts as empty.
            Dialogs.Control<TextBox>(dialog, "edName").Text = "   ";
            Assert.Equal(new[] { "Please enter folder name." }, Dialogs.Click(dialog, "OK"));
            Dialogs.Control<TextBox>(dialog, "edName").Text = "Sales";
            // The Apply button runs the same uniqueness check as OK.
            Assert.Equal(new[] { "Names must be Unique." }, Dialogs.Click(dialog, "btnApply"));

            // Neither refusal renames the folder, writes an audit entry or closes the dialog.
            Assert.Equal("Audit", folder.Name);
            Assert.Equal(audits, AuditTexts().Count);
            Assert.True(dialog.Visible);
        }

        /// <summary>
        /// Rights 1 and 2 leave both tabs disabled; of the values tried, only 3 makes them
        /// editable.
        /// </summary>
        [Theory]
        [InlineData(1, false)]
        [InlineData(2, false)]
        [InlineData(3, true)]
        public void WithoutBothLowRightsTheDialogIsViewOnly(int rights, bool editable)
        {
            FolderConfigurator dialog = CreateDialog(rights);

            Assert.Equal(editable, Dialogs.Control<TabPage>(dialog, "tabPageGeneral").Enabled);
            Assert.Equal(editable, Dialogs.Control<TabPage>(dialog, "tabPageSchedule").Enabled);
        }

        [Fact]
        public void TheScheduleEditorsRefuseAWeekWithoutDaysAndMailWithoutRecipients()
        {
            FolderConfigurator dialog = CreateDialog(3);
            Dialogs.Control<TextBox>(dialog, "edName").Text = "Audit";
            Dialogs.Control<CheckBox>(dialog, "chkIsInherited").Checked = false;
            // This sets a weekly pattern with no day ticked.
            SetSchedule(dialog, 1);
            Assert.Equal(new[] { "Please select at least one day of the week for the schedule." }, Dialogs.Click(dialog, "OK"));

            // With pattern 0 the day check no longer refuses. The next refusal therefore comes
            // from the mail editor, which has SendByEmail on and no user or group ticked.
            SetSchedule(dialog, 0);
            Dialogs.Control<EmailUsersAndGroups>(dialog, "emailUsersAndGroups").SendByEmail = true;
            Assert.Equal(new[] { "Please select at least one user or group to e-mail the report to." }, Dialogs.Click(dialog, "OK"));
            Assert.True(dialog.Visible);
        }
    }
}
