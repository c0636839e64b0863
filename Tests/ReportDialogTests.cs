/*
 * Tests the report dialog and the smaller dialogs it opens. Each test drives their controls
 * through Dialogs and checks CurrentReport, the audit table and the texts of message boxes shown.
 * CreateDialog logs in with a rights value and then builds either the plain new-report dialog or
 * the one given sibling names. AddExisting, AddCondition and Select perform the steps most tests
 * share, while ListedColumns and AssertSameOrder read the column list back. A child dialog opened
 * by a button is filled in by the handler given to Dialogs.Click, which runs while that button's
 * click is still in progress. Dispose reuses the folder tests' CloseDialogs, so no form outlives
 * its test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CommonUtils.Reporter;
using Reporter.Dialogs;
using selmcrmi.FilteringConfig;
using selmcrmi.Reporting;
using Xunit;

namespace Tests
{
    public class ReportDialogTests : IDisposable
    {
        public void Dispose()
        {
            FolderDialogTests.CloseDialogs();
        }

        private readonly ReportHeader parent = new ReportHeader(ReportHeaderItemType.ihtFolder) { Name = "Reports" };

        /// <summary>
        /// Login is called first and its result is not kept; the dialog is built afterwards, and
        /// the rights tests show the value decides which parts are enabled. When siblings are
        /// given, the other constructor is used, and those names are refused as duplicates.
        /// </summary>
        private ReportConfigurator CreateDialog(int rights = 3, List<string> siblings = null)
        {
            Start.Program.Login(rights);
            ReportConfigurator dialog = siblings == null ? new ReportConfigurator(parent) : new ReportConfigurator(siblings, parent);
            dialog.Show();
            return dialog;
        }

        /// <summary>
        /// Clicks the add-existing button. Run hands the picker form it opens to the lambda, which
        /// ticks each name and confirms. A name missing from lstColumns gives IndexOf -1, and
        /// SetItemChecked then throws. The resulting order is not the order the names are given in:
        /// asking for monitored machine and then date yields date first in the creation test.
        /// </summary>
        private static void AddExisting(ReportConfigurator dialog, params string[] names)
        {
            Dialogs.Click(dialog, "btnAddExistingColumn", "OK", form =>
            {
                CheckedListBox list = Dialogs.Control<CheckedListBox>(form, "lstColumns");
                foreach (string name in names)
                {
                    list.SetItemChecked(list.Items.IndexOf(name), true);
                }
                Dialogs.Control<Button>(form, "btnOK").PerformClick();
            });
        }

        /// <summary>
        /// Adds one restriction through the restrictions editor: the field chosen by item, the
        /// value typed as text, then its Add button. The creation test reads the result back as
        /// "event id = 4625".
        /// </summary>
        private static void AddCondition(ReportConfigurator dialog, string field, string value)
        {
            QueryRestrictionsEditor editor = Dialogs.Control<QueryRestrictionsEditor>(dialog, "queryRestrictionsEditor1");
            Dialogs.Control<ComboBox>(editor, "cbField").SelectedItem = field;
            Dialogs.Control<TextBox>(editor, "txtValue").Text = value;
            Dialogs.Control<Button>(editor, "btnAdd").PerformClick();
        }

        private static List<string> ListedColumns(ReportConfigurator dialog)
        {
            // Reads names from each item's tag rather than its label, so AssertSameOrder can catch
            // a tag and a label that disagree.
            return Dialogs.Control<ListView>(dialog, "lvColumns").Items.Cast<ListViewItem>().Select(i => ((ReportColumn)i.Tag).Name).ToList();
        }

        /// <summary>
        /// The dialog's own column list, in the list view's order.
        /// </summary>
        private static List<string> AssertSameOrder(ReportConfigurator dialog)
        {
            List<string> listed = ListedColumns(dialog);
            // columnsList is the dialog's own field, read by reflection through Dialogs.Control.
            // All three views must agree entry by entry.
            Assert.Equal(listed, Dialogs.Control<List<ReportColumn>>(dialog, "columnsList").Select(c => c.Name));
            Assert.Equal(listed, Dialogs.Control<ListView>(dialog, "lvColumns").Items.Cast<ListViewItem>().Select(i => i.Text));
            return listed;
        }

        /// <summary>
        /// Leaves exactly one item selected, so that move, copy, edit and remove act on that column
        /// alone.
        /// </summary>
        private static void Select(ReportConfigurator dialog, int index)
        {
            ListView list = Dialogs.Control<ListView>(dialog, "lvColumns");
            list.SelectedIndices.Clear();
            list.SelectedIndices.Add(index);
        }

        [Fact]
        public void CreatingAReportSavesItsColumnsSortChartAndScheduleAndAuditsIt()
        {
            ReportConfigurator dialog = CreateDialog();
            Dialogs.Control<TextBox>(dialog, "edName").Text = "Failed logons";
            AddCondition(dialog, "event id", "4625");
            AddExisting(dialog, "monitored machine", "date");
            // The sort column is chosen by its text. Unticking chkSortOrder saves a descending
            // sort.
            Dialogs.Control<ComboBox>(dialog, "cbBoxSortColumn").Text = "monitored machine";
            Dialogs.Control<CheckBox>(dialog, "chkSortOrder").Checked = false;
            // Brings the chart tab forward before charts are ticked, as a user would.
            Dialogs.Show(Dialogs.Control<CheckBox>(dialog, "chkUseCharts"));
            Dialogs.Control<CheckBox>(dialog, "chkUseCharts").Checked = true;
            Dialogs.Control<ComboBox>(dialog, "cbChartType").SelectedItem = "Bar";
            Dialogs.Control<ComboBox>(dialog, "cbXColumns").Text = "date";
            Dialogs.Control<CheckBox>(dialog, "chkIsInherited").Checked = false;
            Dialogs.Control<CheckBox>(dialog, "chkUseSchedule").Checked = true;
            // Pattern index 2 is saved as a monthly schedule.
            FolderDialogTests.SetSchedule(dialog, 2);
            Dialogs.Control<CheckBox>(dialog, "chkLimitRecs").Checked = true;
            Dialogs.Control<NumericUpDown>(dialog, "nudRecordsLimit").Value = 500;

            // An empty list of message-box texts means OK passed every check.
            Assert.Empty(Dialogs.Click(dialog, "OK"));

            ReportHeader report = dialog.CurrentReport;
            Assert.Equal(DialogResult.OK, dialog.DialogResult);
            Assert.Equal("Failed logons", report.Name);
            Assert.Equal("event id = 4625", report.Restrictions.Single().ToString());
            Assert.Equal(new[] { "date", "monitored machine" }, report.Columns.Select(c => c.Name));
            Assert.Equal("monitored machine", report.SortColumn);
            Assert.False(report.IsSortAscending);
            Assert.Equal(ChartType.ctyBar, report.ChartInfo.GraphicType);
            Assert.Equal("date", report.ChartInfo.XAxis.Name);
            Assert.Equal(RecurrancePatternType.rptMonthly, report.ScheduleInfo.RPatternType);
            Assert.True(report.IsLimited);
            Assert.Equal(500, report.MaxRecordsPerReport);
            // No template path was entered, so none is saved.
            Assert.Null(report.TemplatePath);
            Assert.Equal("Reporting - Created Report: Failed logons", FolderDialogTests.AuditTexts().Last());
        }

        [Fact]
        public void ColumnCommandsKeepTheListAndTheReportInTheSameOrder()
        {
            ReportConfigurator dialog = CreateDialog();
            Dialogs.Control<TextBox>(dialog, "edName").Text = "Columns";
            AddCondition(dialog, "event id", "4625");
            AddExisting(dialog, "date", "time", "monitored machine");
            Assert.Equal(new[] { "date", "time", "monitored machine" }, AssertSameOrder(dialog));

            // The custom column dialog builds a definition from parts: the date field, then the
            // fixed text " at ". GetDefinitions later reads this back as date + " at ".
            Dialogs.Click(dialog, "btnAddCustomColumn", "OK", form =>
            {
                Dialogs.Control<TextBox>(form, "edName").Text = "When";
                Dialogs.Control<ComboBox>(form, "cbField").SelectedItem = "date";
                Dialogs.Control<Button>(form, "btnAddField").PerformClick();
                Dialogs.Control<TextBox>(form, "txtFixedValue").Text = " at ";
                Dialogs.Control<Button>(form, "btnAddFixedValue").PerformClick();
                Dialogs.Control<Button>(form, "btnOK").PerformClick();
            });
            Assert.Equal(new[] { "date", "time", "monitored machine", "When" }, AssertSameOrder(dialog));

            Select(dialog, 3);
            // The edit dialog opens on the selected column, index 3. Only its name is changed, so
            // its definition stays as built.
            Dialogs.Click(dialog, "btnEditCustomColumn", "OK", form =>
            {
                Dialogs.Control<TextBox>(form, "edName").Text = "Day";
                Dialogs.Control<Button>(form, "btnOK").PerformClick();
            });
            // The list view raises AfterLabelEdit and, unless it is cancelled, shows the new label.
            LabelEditEventArgs rename = new LabelEditEventArgs(0, "Date");
            // Calling the handler directly updates the dialog's column but not the list item. The
            // label is copied onto the item by hand, after checking the edit was not cancelled.
            Dialogs.Raise(dialog, "lvColumns_AfterLabelEdit", null, rename);
            Assert.False(rename.CancelEdit);
            Dialogs.Control<ListView>(dialog, "lvColumns").Items[0].Text = rename.Label;
            Select(dialog, 3);
            // Move-up on index 3 swaps Day with the column above it: [Date, time, monitored
            // machine, Day] becomes [Date, time, Day, monitored machine].
            Dialogs.Click(dialog, "btnMoveUp");
            Assert.Equal(new[] { "Date", "time", "Day", "monitored machine" }, AssertSameOrder(dialog));
            Select(dialog, 0);
            // Ctrl+Down on index 0 moves Date one place down, below time.
            Dialogs.Raise(dialog, "lvColumns_KeyDown", null, new KeyEventArgs(Keys.Control | Keys.Down));
            Assert.Equal(new[] { "time", "Date", "Day", "monitored machine" }, AssertSameOrder(dialog));

            Select(dialog, 2);
            // Ctrl+C then Ctrl+V on Day appends a copy at the end, giving five columns. Removing
            // index 0, time, with the answer Yes then leaves four columns, with Day twice.
            Dialogs.Raise(dialog, "lvColumns_KeyDown", null, new KeyEventArgs(Keys.Control | Keys.C));
            Dialogs.Raise(dialog, "lvColumns_KeyDown", null, new KeyEventArgs(Keys.Control | Keys.V));
            Select(dialog, 0);
            // The expected text contains a backslash followed by n as written, not a line break.
            Assert.Equal(new[] { "Deleting column. Are you sure you\\n want to apply the change?" }, Dialogs.Click(dialog, "btnRemoveColumn", "Yes"));
            Assert.Equal(new[] { "Date", "Day", "monitored machine", "Day" }, AssertSameOrder(dialog));

            // The context-menu items select all four columns, then none.
            Dialogs.Control<ToolStripMenuItem>(dialog, "selectAllToolStripMenuItem").PerformClick();
            Assert.Equal(4, Dialogs.Control<ListView>(dialog, "lvColumns").SelectedItems.Count);
            Dialogs.Control<ToolStripMenuItem>(dialog, "unselectAllToolStripMenuItem").PerformClick();
            Assert.Empty(Dialogs.Control<ListView>(dialog, "lvColumns").SelectedItems);

            Assert.Empty(Dialogs.Click(dialog, "OK"));
            // After OK the report keeps the list's order, duplicate included. Columns[1] is the
            // custom column renamed Day, with its definition unchanged.
            Assert.Equal(new[] { "Date", "Day", "monitored machine", "Day" }, dialog.CurrentReport.Columns.Select(c => c.Name));
            Assert.Equal("date + \" at \"", dialog.CurrentReport.Columns[1].GetDefinitions());
        }

        [Fact]
        public void TheChartTypeSwitchesTheAxisThePitFunctionAndTheTableLayout()
        {
            ReportConfigurator dialog = CreateDialog();
            ComboBox type = Dialogs.Control<ComboBox>(dialog, "cbChartType");
            Dialogs.Show(type);
            Dialogs.Control<CheckBox>(dialog, "chkUseCharts").Checked = true;

            // A List chart uses a Y axis and a pit function, and locks the table layout to
            // TableQueryData. A preview image is drawn as well.
            type.SelectedItem = "List";
            Assert.Equal("Y axis:", Dialogs.Control<Label>(dialog, "axisLabel").Text);
            Assert.True(Dialogs.Control<ComboBox>(dialog, "pitFunctionCombo").Enabled);
            Assert.False(Dialogs.Control<ComboBox>(dialog, "cbShowTable").Enabled);
            Assert.Equal(TableLayoutItems.TableQueryData, Dialogs.Control<ComboBox>(dialog, "cbShowTable").SelectedItem);
            Assert.NotNull(Dialogs.Control<PictureBox>(dialog, "chartPreview").Image);

            // Pie switches back to an X axis, turns the pit function off and frees the table
            // layout choice.
            type.SelectedItem = "Pie";
            Assert.Equal("X axis:", Dialogs.Control<Label>(dialog, "axisLabel").Text);
            Assert.False(Dialogs.Control<ComboBox>(dialog, "pitFunctionCombo").Enabled);
            Assert.True(Dialogs.Control<ComboBox>(dialog, "cbShowTable").Enabled);
        }

        [Fact]
        public void AChartAxisThatIsNoLongerAColumnIsRefusedWhileChartsAreUsed()
        {
            ReportConfigurator dialog = CreateDialog();
            Dialogs.Control<TextBox>(dialog, "edName").Text = "Chart";
            AddCondition(dialog, "event id", "4625");
            AddExisting(dialog, "date", "time", "monitored machine");
            CheckBox useCharts = Dialogs.Control<CheckBox>(dialog, "chkUseCharts");
            Dialogs.Show(useCharts);
            useCharts.Checked = true;
            ComboBox axis = Dialogs.Control<ComboBox>(dialog, "cbXColumns");
            // With charts on, the axis starts at the first column, date.
            Assert.Equal("date", axis.Text);
            Select(dialog, 0);
            // Removing date takes away the column the axis points at.
            Dialogs.Click(dialog, "btnRemoveColumn", "Yes");

            // OK shows no message box, yet the dialog stays open on the chart tab, and the axis
            // now shows time, the new first column.
            Assert.Empty(Dialogs.Click(dialog, "OK"));
            Assert.True(dialog.Visible);
            Assert.Equal("tabPageChart", Dialogs.Control<TabControl>(dialog, "tabProperties").SelectedTab.Name);
            Assert.Equal("time", axis.Text);

            // Without charts a list chart's axis is not needed.
            Dialogs.Control<ComboBox>(dialog, "cbChartType").SelectedItem = "List";
            // Charts are now off, so after the next first column is removed, OK closes the dialog.
            // The saved report then has no ChartInfo.
            useCharts.Checked = false;
            Select(dialog, 0);
            Dialogs.Click(dialog, "btnRemoveColumn", "Yes");
            Assert.Empty(Dialogs.Click(dialog, "OK"));
            Assert.Equal(DialogResult.OK, dialog.DialogResult);
            Assert.Null(dialog.CurrentReport.ChartInfo);
            Assert.Equal("Reporting - Created Report: Chart", FolderDialogTests.AuditTexts().Last());
        }

        [Fact]
        public void EditingReportPropertiesShowsTheReportAndAuditsTheEdit()
        {
            // The report is set up with one restriction, two columns whose display names differ
            // from their fields, and a sort column given by display name.
            ReportHeader report = new ReportHeader(ReportHeaderItemType.ihtReport) { Name = "Logons", ParentItemID = 1 };
            report.Restrictions.Add(new Filtering.FilterLine { Field = "event id", Operator = "=", Value = "528" });
            report.Columns.Add(new ReportColumn("date", "Day", NameMapPingType.ntpFixed, true));
            report.Columns.Add(new ReportColumn("monitored machine", "Computer", NameMapPingType.ntpFixed, true));
            report.SortColumn = "Computer";
            report.ScheduleInfo = new ScheduleInfo { RPatternType = RecurrancePatternType.rptDaily, IsInherited = true };
            Start.Program.Login(3);
            ReportConfigurator dialog = new ReportConfigurator(report, parent);
            dialog.Show();

            // The sort combo and the column list show display names, not field names.
            Assert.Equal("Computer", Dialogs.Control<ComboBox>(dialog, "cbBoxSortColumn").Text);
            Assert.Equal(new[] { "Day", "Computer" }, ListedColumns(dialog));
            Dialogs.Control<RichTextBox>(dialog, "edDescription").Text = "Who logged on";
            Dialogs.Control<CheckBox>(dialog, "chkIsInherited").Checked = false;
            // Both schedule boxes are cleared before OK. The report object passed in is then
            // updated in place, and the audit entry keeps the report's name.
            Dialogs.Control<CheckBox>(dialog, "chkUseSchedule").Checked = false;
            Assert.Empty(Dialogs.Click(dialog, "OK"));

            Assert.Equal("Who logged on", report.Description);
            Assert.Equal("Computer", report.SortColumn);
            Assert.False(report.ScheduleInfo.IsInherited);
            Assert.Equal("Reporting - Edit Report Properties: Logons", FolderDialogTests.AuditTexts().Last());
        }

        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        public void WithoutReadAndChangeRightsEveryTabAndOKAreDisabled(int rights)
        {
            ReportConfigurator dialog = CreateDialog(rights);

            foreach (TabPage page in Dialogs.Control<TabControl>(dialog, "tabProperties").TabPages)
            {
                // Single requires each tab page to hold exactly one control, and that control must
                // be disabled. The page text labels any failing assertion.
                Assert.False(page.Controls.Cast<Control>().Single().Enabled, page.Text);
            }
            Assert.False(Dialogs.Control<Button>(dialog, "OK").Enabled);
        }

        [Fact]
        public void InitReportCopiesTheFilterLinesAndTheVisibleColumns()
        {
            ReportConfigurator dialog = CreateDialog();
            Filtering.Filter filter = Start.Program.Filter("Failed logons", "event id=4625;monitored machine contains dc");

            // InitReport fills CurrentReport from the filter's name and lines and from the view's
            // columns.
            dialog.InitReport(filter, Start.Program.View("date,monitored machine=Computer,-log name"));

            ReportHeader report = dialog.CurrentReport;
            Assert.Equal("Failed logons", report.Name);
            Assert.Equal(filter.Lines.Select(l => l.ToString()), report.Restrictions.Select(l => l.ToString()));
            // The lines are copied, not shared, so later edits to the report leave the filter
            // alone.
            Assert.NotSame(filter.Lines[0], report.Restrictions[0]);
            // Two columns come out of the view: date under its own name, and Computer defined on
            // monitored machine. The entry with a leading minus is left out.
            Assert.Equal(new[] { "date", "Computer" }, report.Columns.Select(c => c.Name));
            Assert.Equal("monitored machine", report.Columns[1].Definitions[0].Name);
            Assert.Equal(new[] { "date", "Computer" }, ListedColumns(dialog));
            // A report made this way gets the default layout path as its template, unlike one made
            // from scratch.
            Assert.Equal(ReportsConstants.REPORT_DEFAULT_LAYOUT_PATH, report.TemplatePath);
        }

        [Fact]
        public void AnEmptyOrSiblingNameOrNoConditionIsRefused()
        {
            ReportConfigurator dialog = CreateDialog(siblings: new List<string> { "Daily", "Weekly" });
            int audits = FolderDialogTests.AuditTexts().Count;
            AddExisting(dialog, "date");

            // With no name typed, OK is refused before any other check shown here.
            Assert.Equal(new[] { "Please select filter name." }, Dialogs.Click(dialog, "OK"));
            Dialogs.Control<TextBox>(dialog, "edName").Text = "Weekly";
            Assert.Equal(new[] { "Names must be Unique." }, Dialogs.Click(dialog, "OK"));
            Dialogs.Control<TextBox>(dialog, "edName").Text = "Monthly";
            string noCondition = "No conditions have been defined, the report will run on all events. Do you want to continue?";
            // Answering No to the no-condition question keeps the dialog open and writes no audit
            // entry. Answering Yes to the same question lets the save go through and audits it.
            Assert.Equal(new[] { noCondition }, Dialogs.Click(dialog, "OK", "No"));

            Assert.Equal(audits, FolderDialogTests.AuditTexts().Count);
            Assert.True(dialog.Visible);
            Assert.Equal(new[] { noCondition }, Dialogs.Click(dialog, "OK", "Yes"));
            Assert.Equal("Reporting - Created Report: Monthly", FolderDialogTests.AuditTexts().Last());
        }

        [Fact]
        public void TheDateRangeAndTemplateChecksRefuseWhatTheyCannotUse()
        {
            ReportConfigurator dialog = CreateDialog();
            Dialogs.Control<TextBox>(dialog, "edName").Text = "Range";
            AddCondition(dialog, "event id", "4625");
            AddExisting(dialog, "date");
            DateRangeEditor range = Dialogs.Control<DateRangeEditor>(dialog, "dateRangeEditor1");
            // The custom range is chosen by casting the pattern value to its list index.
            Dialogs.Control<ComboBox>(range, "cbRange").SelectedIndex = (int)DateRangePatternType.drptCustom;
            Dialogs.Control<DateTimePicker>(range, "dtFrom").Value = DateTime.Today;
            Dialogs.Control<DateTimePicker>(range, "dtTo").Value = DateTime.Today.AddDays(-1);
            // A start date one day after the end date is refused.
            Assert.Equal(new[] { "The start date must not be after the end date." }, Dialogs.Click(dialog, "OK"));

            Dialogs.Control<DateTimePicker>(range, "dtTo").Value = DateTime.Today.AddDays(1);
            Dialogs.Control<TextBox>(dialog, "txtTemplatePath").Text = "/no/such/template.html";
            // A template path that does not exist is questioned. No keeps the dialog open, while
            // Yes saves the report with no template path and keeps the custom date range.
            Assert.Equal(new[] { "Inavlid Path,can not open folder location." }, Dialogs.Click(dialog, "OK", "No"));
            Assert.True(dialog.Visible);
            Assert.Equal(new[] { "Inavlid Path,can not open folder location." }, Dialogs.Click(dialog, "OK", "Yes"));
            Assert.Null(dialog.CurrentReport.TemplatePath);
            Assert.Equal(DateRangePatternType.drptCustom, dialog.CurrentReport.GenerateInfo.PatternType);
        }

        [Fact]
        public void TheCustomColumnDialogRefusesWhatItCannotStore()
        {
            List<ReportColumn> columns = new List<ReportColumn> { new ReportColumn("date", "Day", NameMapPingType.ntpFixed, true) };
            // The dialog is given the existing columns so it can refuse a name already used; Day
            // is one of them.
            AddCustomColumn dialog = new AddCustomColumn(columns);
            dialog.Show();

            Assert.Equal(new[] { "Please select column name." }, Dialogs.Click(dialog, "btnOK"));
            Dialogs.Control<TextBox>(dialog, "edName").Text = "Day";
            // Adding a fixed value while its box is empty is refused, and the message names the
            // column.
            Assert.Equal(new[] { "Please enter fixed value for: Day" }, Dialogs.Click(dialog, "btnAddFixedValue"));
            Assert.Equal(new[] { "Names must be Unique." }, Dialogs.Click(dialog, "btnOK"));
            Dialogs.Control<TextBox>(dialog, "edName").Text = "When";
            // A unique name with no field added is still refused. None of the refusals sets a
            // DialogResult.
            Assert.Equal(new[] { "Please select field name." }, Dialogs.Click(dialog, "btnOK"));
            Assert.Equal(DialogResult.None, dialog.DialogResult);
        }

        [Fact]
        public void TheTemplateFileIsEditedAndSaved()
        {
            string template = TestData.Folder("template.html");
            File.WriteAllText(template, "<html></html>");
            ReportConfigurator dialog = CreateDialog();
            Dialogs.Control<TextBox>(dialog, "txtTemplatePath").Text = template;

            // btnEditFile opens an editor on the template path. The handler replaces the content
            // and saves it, which writes the text back to the same file.
            Dialogs.Click(dialog, "btnEditFile", "OK", form =>
            {
                Dialogs.Control<TextBox>(form, "txtContent").Text = "<html><body>{report}</body></html>";
                Dialogs.Control<Button>(form, "btnSave").PerformClick();
            });

            Assert.Equal("<html><body>{report}</body></html>", File.ReadAllText(template));
        }
    }
}
