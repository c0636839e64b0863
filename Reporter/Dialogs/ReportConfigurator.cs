/*
 * Lets the user create or edit one report definition, a ReportHeader, across six tabs: name and
 * filters, columns, chart, schedule, output options and record limits. Each constructor first runs
 * LoadData to fill the combo boxes and numeric ranges, then runs PopulateUI to copy the report
 * into the controls. Column edits work on columnsList, which the list view mirrors item by item
 * through each item's Tag. Most change handlers set HasChanged, which drives the Apply button.
 * When the base page asks, IsUIValid checks the controls and CollectData writes them back into
 * CurrentReport. OnLoad applies read-only mode when the user's rights lack read or change access.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using CommonUtils.Reporter;
using CommonUtils;
using selmcrmi.Reporting;
using CommonUtils.PropertyPage;
using selmcrmi.FilteringConfig;
using GFILog = LANDETROLog;


namespace Reporter.Dialogs
{
    public sealed partial class ReportConfigurator : PropertyPageBase
    {
        #region Variables

        /// <summary>
        /// Names the new report may not take. IsUIValid compares against it with an exact,
        /// case-sensitive match. Only the constructor that takes a name list sets it; when it is
        /// null, the uniqueness check is skipped.
        /// </summary>
        private readonly List<String> reportNames;
        /// <summary>
        /// The report being edited, and the object that CollectData writes into. The edit
        /// constructor keeps the caller's instance, so a save changes the caller's object directly.
        /// </summary>
        public ReportHeader CurrentReport;
        /// <summary>
        /// The folder that holds the report. A null value marks a root report, and LoadData then
        /// turns off schedule inheritance.
        /// </summary>
        public ReportHeader ParentFolder;
        /// <summary>
        /// Holds the report's name as it was when the edit constructor opened it. In create mode it
        /// stays empty.
        /// </summary>
        public string CurrentReportName = String.Empty;        
        /// <summary>
        /// The working column list. It is its own list but holds the same ReportColumn objects as
        /// the report, so changing a column object here also changes the report's column. List view
        /// items point back to these entries through their Tag.
        /// </summary>
        private readonly List<ReportColumn> columnsList = new List<ReportColumn>();
        private Boolean _hasChanged = false;
        /// <summary>
        /// Stays null until IsReadOnly first evaluates the user's rights, and then caches that
        /// result.
        /// </summary>
        private Boolean? _isReadOnly;

        /// <summary>
        /// Tracks whether there are unsaved edits and keeps the Apply button in step with that
        /// flag. In read-only mode the flag is forced to false and the button is left alone.
        /// Reading IsReadOnly here can trigger the rights lookup early, since LoadData sets this
        /// flag during construction.
        /// </summary>
        private Boolean HasChanged {
            set {
                if (IsReadOnly) {
                    _hasChanged = false;
                    return;
                }
                btnApply.Enabled = value;
                _hasChanged = value;
            }
            get {
                return _hasChanged;
            }
        }

        /// <summary>
        /// True when the report has no parent folder, so it has nothing to inherit a schedule from.
        /// </summary>
        private Boolean IsRootNode {
            get {
                return (ParentFolder == null);
            }
        }

        /// <summary>
        /// Returns the output folder that ReportUtils derives for the current report, or an empty
        /// string when there is no report. CollectData compares the target box against this value
        /// to decide whether to store null.
        /// </summary>
        public string DefaultTargetPath {
            get {
                if (CurrentReport != null)
                    return ReportUtils.GetDefaultReportContainerPath(CurrentReport, null);
                return "";
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Create mode with no name list, so no uniqueness check. InitializeComponent must run
        /// first because LoadData and PopulateUI use the controls. LoadData must run before
        /// PopulateUI because InitChartTab selects items by index in the combo boxes that LoadData
        /// fills. The text assignments in PopulateUI raise change handlers; ReportConfigurator_Load
        /// clears the resulting flag afterwards.
        /// </summary>
        public ReportConfigurator(ReportHeader parentFolder)
        {
            InitializeComponent();
            Initialize(true, null);
            Text = Properties.Resources.CreateReport;
            reportNames = null;
            ParentFolder = parentFolder;
            CurrentReport = new ReportHeader(ReportHeaderItemType.ihtReport);
            LoadData();
            PopulateUI(CurrentReport);
        }

        /// <summary>
        /// Create mode that also receives the names already in use, so IsUIValid can reject a
        /// duplicate name.
        /// </summary>
        public ReportConfigurator(List<String> pReportNames, ReportHeader parentFolder)
        {
            InitializeComponent();
            Initialize(true, null);
            Text = Properties.Resources.CreateReport;
            reportNames = pReportNames;
            ParentFolder = parentFolder;
            CurrentReport = new ReportHeader(ReportHeaderItemType.ihtReport);
            LoadData();
            PopulateUI(CurrentReport);
        }

        /// <summary>
        /// Edit mode for an existing report. It sets the window title and page header instead of
        /// calling Initialize, and keeps the caller's report instance. The window title is also
        /// used later by SaveData to pick the audit entry.
        /// </summary>
        public ReportConfigurator(ReportHeader currentReport, ReportHeader parentFolder)
        {
            InitializeComponent();
            Text = Properties.Resources.ReportProperties;
            propertyPageHeader.Title = Properties.Resources.EDIT_TITLE_REPORT;
            reportNames = null;
            CurrentReport = currentReport;
            ParentFolder = parentFolder;
            CurrentReportName = currentReport.Name;
            LoadData();            
            PopulateUI(currentReport);
        }

        /// <summary>
        /// Rebuilds the report from a filter and a column map, replacing its restrictions, columns
        /// and name. Each filter line is cloned, so later edits do not touch the filter. Only
        /// columns marked visible in the map become report columns, each of fixed name type. The
        /// template path and target folder are reset to their defaults, then the controls are
        /// filled again.
        /// </summary>
        public void InitReport(Filtering.Filter filter, ColumnsMap map)
        {
            CurrentReport.Restrictions.Clear();
            CurrentReport.Columns.Clear();
            CurrentReport.Name = filter.Name;
            foreach (var fline in filter.Lines)
            {
                CurrentReport.Restrictions.Add(fline.Clone());
            }
            foreach (var column in map.Columns)
            {
                if (column.Visible)
                {
                    CurrentReport.Columns.Add(new ReportColumn(column.Name, column.DisplayName,
                                                               NameMapPingType.ntpFixed, true));
                }
            }
            CurrentReport.TemplatePath = ReportsConstants.REPORT_DEFAULT_LAYOUT_PATH;
            CurrentReport.TargetPath = DefaultTargetPath;
            PopulateUI(CurrentReport);
        }
        #endregion

        #region Methods

        #region Init Methods

        #region LoadData

        /// <summary>
        /// Sets control defaults that do not depend on the report: the template path, the chart
        /// lists, the table layout choices and the numeric ranges. It finishes by clearing the
        /// change flag that these assignments raise.
        /// </summary>
        private void LoadData()
        {
            txtTemplatePath.Text = ReportsConstants.REPORT_DEFAULT_LAYOUT_PATH;
            // The chart-type handler reads cbChartPosition.SelectedItem, which has no data yet at
            // this point. Detaching the handler stops the binding below from firing it too early.
            cbChartType.SelectedIndexChanged -= cbChartType_SelectedIndexChanged;
            cbChartType.DataSource = ChartHelper.GetChartTypeNames();
            cbChartType.SelectedIndexChanged += cbChartType_SelectedIndexChanged;
            // The guard keeps the two layout entries from being added a second time if LoadData
            // runs again.
            if (cbShowTable.Items.Count <= 0){
                cbShowTable.Items.Add(TableLayoutItems.TableChartData);
                cbShowTable.Items.Add(TableLayoutItems.TableQueryData);
                // Index 1 is the query-data layout added just above.
                cbShowTable.SelectedIndex = 1;
            }
            cbChartPosition.DataSource = ChartHelper.GetChartPositionNames();            
            pitFunctionCombo.DataSource = ChartHelper.GetPitFunctionNames();

            // A root report cannot inherit. The box is unchecked with its handler detached, so the
            // handler does not change the schedule controls' enabled state or raise HasChanged.
            if (IsRootNode)
            {
                chkIsInherited.Enabled = false;
                chkIsInherited.CheckedChanged -= chkIsInherited_CheckedChanged;                
                chkIsInherited.Checked = false;
                chkIsInherited.CheckedChanged += chkIsInherited_CheckedChanged;
            }
            else
            {
                // Runs the handler directly so the schedule controls match the box's starting
                // state, which is checked. This also turns on chkUseSchedule, and it may load the
                // inherited schedule into scheduler1.
                chkIsInherited_CheckedChanged(null, null);
            }

            // Minimum and Maximum are set before Value because NumericUpDown throws if Value falls
            // outside the current range.
            nudMaxRecordsPerPage.Minimum = ReportsConstants.MIN_VALUE_RECORDS_PER_PAGE;
            nudMaxRecordsPerPage.Maximum = ReportsConstants.MAX_VALUE_RECORDS_PER_PAGE;
            nudMaxRecordsPerPage.Value = ReportsConstants.DEFAULT_VALUE_RECORDS_PER_PAGE;

            nudRecordsLimit.Minimum = ReportsConstants.MIN_VALUE_RECORDS_PER_REPORT;
            nudRecordsLimit.Maximum = ReportsConstants.MAX_VALUE_RECORDS_PER_REPORT;
            nudRecordsLimit.Value = ReportsConstants.DEFAULT_VALUE_RECORDS_PER_REPORT;

            nudSplitMax.Minimum = ReportsConstants.MIN_VALUE_RECORDS_PER_SPLIT;
            nudSplitMax.Maximum = ReportsConstants.MAX_VALUE_RECORDS_PER_SPLIT;
            nudSplitMax.Value = ReportsConstants.DEFAULT_VALUE_RECORDS_PER_SPLIT;

            // Clears the flag raised by the handler calls above, so a freshly opened dialog does
            // not show unsaved edits.
            HasChanged = false;
        }

        #endregion

        #region LoadColumnsForSortList

        /// <summary>
        /// Rebuilds the sort-column list. An empty first entry means no sorting. A column is
        /// offered only if it is simple, its first definition names a column in the "events" table
        /// of the active database, and that column is not flat. If selectedName matches a column,
        /// the box selects it and the sort direction is restored from the report.
        /// </summary>
        private void LoadColumnsForSortList(String selectedName)
        {
            cbBoxSortColumn.Items.Clear();
            cbBoxSortColumn.Items.Add(string.Empty);
            foreach (var column in columnsList)
            {
                if (!column.IsSimpleColumn())
                {
                    continue;
                }
                // The database and table lookups are repeated for each candidate column in the
                // loop.
                var db = DLibConnector.DLibAPI.GetActiveDB(DLibConnector.DBaseConnections.ActiveConnId);
                var tblE = db.GetTable("events");
                var info = tblE.Info;
                if (!info.HasCol(column.Definitions[0].Name))
                {
                    continue;
                }
                var colNo = info.GetColNoByName(column.Definitions[0].Name);
                // Flat columns are left out of the sort choices.
                if (info.Columns[colNo].IsFlat)
                {
                    continue;
                }
                cbBoxSortColumn.Items.Add(column.Name);
            }
            if (!String.IsNullOrEmpty(selectedName))
            {
                // The name is looked up in columnsList, not among the box's items, so a column
                // that was filtered out above can still be matched here.
                ReportColumn selectedColumn = columnsList.Find(c => c.Name == selectedName);
                if (selectedColumn != null)
                {
                    cbBoxSortColumn.Text = selectedColumn.Name;
                    chkSortOrder.Checked = CurrentReport.IsSortAscending;
                }
            }
        }
        #endregion

        #region PopulateUI

        /// <summary>
        /// Copies a report into every control. columnsList must be filled before LoadColumnsView,
        /// LoadColumnsForSortList and InitChartTab, because all three read it. Many of these
        /// assignments fire change handlers, so HasChanged ends up true until
        /// ReportConfigurator_Load resets it.
        /// </summary>
        private void PopulateUI(ReportHeader currentReport)
        {
            edName.Text = CurrentReport.Name;
            edDescription.Text = CurrentReport.Description;
            chkSortOrder.Checked = CurrentReport.IsSortAscending;
            // The editor gets a new list, so editing conditions does not change the report's
            // restriction list until CollectData assigns the editor's list back.
            queryRestrictionsEditor1.ConditionsList = new List<Filtering.FilterLine>(currentReport.Restrictions);
            columnsList.Clear();
            columnsList.AddRange(currentReport.Columns);
            LoadColumnsView(columnsList);
            LoadColumnsForSortList(CurrentReport.SortColumn ?? "");
            // An empty stored template falls back to the default layout, and an empty target
            // folder falls back to DefaultTargetPath. CollectData reverses both, storing null when
            // the text equals the default.
            txtTemplatePath.Text = String.IsNullOrEmpty(currentReport.TemplatePath) ? ReportsConstants.REPORT_DEFAULT_LAYOUT_PATH : currentReport.TemplatePath;
            txtTargetPath.Text = String.IsNullOrEmpty(currentReport.TargetPath) ? DefaultTargetPath : currentReport.TargetPath;
            InitChartTab();

            // A schedule counts as active when its pattern type is anything but rptNone. The
            // checkbox states are set first, and setting chkIsInherited may itself reload
            // scheduler1 through its handler. Recipients are copied only when the effective
            // schedule exists.
            if (currentReport.ScheduleInfo.RPatternType != RecurrancePatternType.rptNone)
            {
                chkIsInherited.Checked = currentReport.ScheduleInfo.IsInherited;
                chkUseSchedule.Checked = true;
                scheduler1.PopulateUI(currentReport.RealScheduleInfo);
                if (currentReport.RealScheduleInfo != null)
                {
                    emailUsersAndGroups.SendByEmail = currentReport.RealScheduleInfo.SendByEmail;
                    emailUsersAndGroups.UserIds.Clear();
                    emailUsersAndGroups.UserIds.AddRange(currentReport.RealScheduleInfo.EmailUsers);
                    emailUsersAndGroups.GroupIds.Clear();
                    emailUsersAndGroups.GroupIds.AddRange(currentReport.RealScheduleInfo.EmailGroups);                  
                }
                
            }
            else
            {
                // With no active schedule, only the inheritance flag is carried over and the
                // schedule is switched off.
                chkIsInherited.Checked = currentReport.ScheduleInfo.IsInherited;
                chkUseSchedule.Checked = false;
            }

            // A report without generate settings is given an all-time range here. This changes the
            // report object itself, not only the controls.
            if (currentReport.GenerateInfo == null)
                currentReport.GenerateInfo = new ReportGenerate(DateRangePatternType.drptForAllTime);
            dateRangeEditor1.PopulateUI(currentReport.GenerateInfo);
            // A stored value of zero or less falls back to the default; for example, a
            // MaxRecordsPerPage of 0 shows DEFAULT_VALUE_RECORDS_PER_PAGE. A positive stored value
            // must lie within the range set in LoadData, or the Value setter throws.
            nudMaxRecordsPerPage.Value = (currentReport.MaxRecordsPerPage <= 0 ? ReportsConstants.DEFAULT_VALUE_RECORDS_PER_PAGE : currentReport.MaxRecordsPerPage);
            nudSplitMax.Value = (currentReport.MaxRecordsPerSplit <= 0 ? ReportsConstants.DEFAULT_VALUE_RECORDS_PER_SPLIT : currentReport.MaxRecordsPerSplit);
            nudRecordsLimit.Value = (currentReport.MaxRecordsPerReport <= 0 ? ReportsConstants.DEFAULT_VALUE_RECORDS_PER_REPORT : currentReport.MaxRecordsPerReport);
            chkSplitReport.Checked = currentReport.IsSplitted;
            chkLimitRecs.Checked = currentReport.IsLimited;
            // Set directly because chkLimitRecs_CheckedChanged only runs when the checked state
            // actually changes.
            nudRecordsLimit.Enabled = currentReport.IsLimited;
            // Runs the chart-type handler so the axis label, pit function controls and table
            // layout box match the chart type that InitChartTab selected. It also re-enables or
            // disables the pit function controls that InitChartTab turned off. The sender is not
            // used.
            cbChartType_SelectedIndexChanged(pitFunctionCombo, EventArgs.Empty);
        }

        #region LoadColumnsView

        /// <summary>
        /// Refills the list view from the given columns and selects the first item. That selection
        /// raises SelectedIndexChanged, which updates the button states.
        /// </summary>
        private void LoadColumnsView(IEnumerable<ReportColumn> columns)
        {
            SuspendLayout();

            lvColumns.Items.Clear();

            foreach (ReportColumn column in columns)
            {
                AddNewColumn(lvColumns, column);
            }

            if (lvColumns.Items.Count > 0)
            {
                lvColumns.SelectedIndices.Add(0);
                lvColumns.Items[0].EnsureVisible();
            }
            ResumeLayout();
        }

        /// <summary>
        /// Adds one list view item for a column. The Tag holds the column object itself, which is
        /// how later handlers find the matching columnsList entry.
        /// </summary>
        private void AddNewColumn(ListView ctrl, ReportColumn column)
        {
            ListViewItem lvItem = new ListViewItem(column.Name);
            SetColumnIconAndStyle(lvItem, column);
            lvItem.Tag = column;
            lvItem.ToolTipText = column.GetDefinitions();
            ctrl.Items.Add(lvItem);
        }
        
        #endregion

        #region PopulateUI helpers
        /// <summary>
        /// Sets the font and icon of an item. Each font assignment replaces the style completely,
        /// so bold wins over italic: a hidden group column shows bold, not italic. The icon index
        /// comes from the first definition's name type and matches columnsImageList's order: 0
        /// fixed, 1 flat, 2 user-defined. Any other type leaves the icon as it was. The column must
        /// have at least one definition.
        /// </summary>
        private void SetColumnIconAndStyle(ListViewItem item, ReportColumn column)
        {
            item.Font = new System.Drawing.Font(item.Font.FontFamily, item.Font.Size, System.Drawing.FontStyle.Regular);
            if (!column.IsVisible)
            {
                item.Font = new System.Drawing.Font(item.Font.FontFamily, item.Font.Size, System.Drawing.FontStyle.Italic);
            }
            if (column.IsGroup)
            {
                item.Font = new System.Drawing.Font(item.Font.FontFamily, item.Font.Size, System.Drawing.FontStyle.Bold);
            }

            switch (column.Definitions[0].NameType)
            {
                case NameMapPingType.ntpFixed:
                    item.ImageIndex = 0;
                    break;
                case NameMapPingType.ntpFlat:
                    item.ImageIndex = 1;
                    break;
                case NameMapPingType.ntpUds:
                    item.ImageIndex = 2;
                    break;
            }
        }
        #endregion


        #endregion

        #endregion

        #region GUI Control Change State

        /// <summary>
        /// Validates the UI.
        /// </summary>
        /// <returns>a bool value indicating whether UI data is valid of not</returns>
        private bool IsUIValid()
        {
            // The checks below run in order, and the first failing check focuses its control and
            // returns false.
            String reportName = edName.Text.Trim();

            if (reportName.Length == 0)
            {
                MsgBox.Show(this, Properties.Resources.MustEnterFilterName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                edName.Focus();
                return false;
            }

            // List.IndexOf compares with exact, case-sensitive string equality, so "Sales" and
            // "sales" count as different names.
            if (reportNames != null && reportNames.IndexOf(reportName) != -1)
            {
                MsgBox.Show(this, Properties.Resources.NameMustBeUnique, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                edName.Focus();
                edName.SelectAll();
                return false;
            }

            // Having no columns only needs confirmation: Yes lets validation go on. Tab index 1 is
            // the Layout tab, the second one added to tabProperties.
            if (columnsList.Count < 1)
            {
                if (MsgBox.Show(this,
                                Properties.Resources.NoColumnsDefined, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) ==
                    DialogResult.No)
                {
                    tabProperties.SelectedIndex = 1;
                    lvColumns.Focus();
                    return false;
                }
            }

            // Counts group columns. More than one gives a warning and moves to the Layout tab, but
            // the checks below still decide the result.
            List<ReportColumn> selectedGroupColumns =
                columnsList.Where(c => c.IsGroup).ToList();
            if (selectedGroupColumns.Count > 1)
            {
                MsgBox.Show(this, Properties.Resources.MustSelectOneGroupColumn, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                tabProperties.SelectedIndex = 1;
                lvColumns.Focus();
            }
            // The restriction editor is asked to validate only after an edit has been made.
            if (HasChanged && !queryRestrictionsEditor1.IsUIValid())
            {
                return false;
            }
            if (!scheduler1.IsUIValid())
            {
                return false;
            }
            if (!dateRangeEditor1.IsUIValid()){
                return false;
            }
            
            // CheckTemplatePath may ask the user and then replace a missing path with the default;
            // only a No answer fails here.
            if (!CheckTemplatePath())
            {
                tabProperties.SelectedTab = tabPageLayout;
                txtTemplatePath.Focus();
                return false;
            }
            if (!CheckTargetPath())
            {
                tabProperties.SelectedTab = tabPageOptions;
                txtTargetPath.Focus();
                return false;
            }
            
            // Email recipients are checked only when the report uses a schedule.
            if (chkUseSchedule.Checked && !emailUsersAndGroups.IsUIValid()) {
                return false;
            }            
            // Sorting on a column with display values only shows a warning.
            var colSort = columnsList.Find(c => c.Name == cbBoxSortColumn.Text);
            if ((colSort != null) && FilteringConfig.DisplayValues.ContainsKey(colSort.Definitions[0].Name))
            {
                MsgBox.Show(this, Properties.Resources.UnsortedColumns,
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            // A chart's axis must be one of the report's columns, as CollectData takes it from
            // there. Showing the chart tab offers the current columns again.
            if (chkUseCharts.Checked && columnsList.FirstOrDefault(c => c.Name == cbXColumns.Text) == null)
            {
                tabProperties.SelectedTab = tabPageChart;
                cbXColumns.Focus();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Passes if the template file exists. Otherwise it asks the user: Yes replaces the text
        /// with the default layout path and passes without checking that file; No focuses the box
        /// and fails. Changing the text raises HasChanged.
        /// </summary>
        private bool CheckTemplatePath(){
            if (String.IsNullOrEmpty(txtTemplatePath.Text) || !System.IO.File.Exists(txtTemplatePath.Text))
            {
                if (MsgBox.Show(this, Properties.Resources.InvalidPath, MessageBoxButtons.YesNo,
                                MessageBoxIcon.Warning) ==
                    DialogResult.Yes)
                {
                    txtTemplatePath.Text = ReportsConstants.REPORT_DEFAULT_LAYOUT_PATH;
                }
                else
                {
                    txtTemplatePath.Focus();
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Works like CheckTemplatePath but checks that a folder exists. On Yes it falls back to
        /// DefaultTargetPath, which is an empty string when there is no report.
        /// </summary>
        private bool CheckTargetPath(){
            if (String.IsNullOrEmpty(txtTargetPath.Text) || !System.IO.Directory.Exists(txtTargetPath.Text))
            {
                if (MsgBox.Show(this, Properties.Resources.InvalidPath, MessageBoxButtons.YesNo,
                                MessageBoxIcon.Warning) ==
                    DialogResult.Yes)
                {
                    txtTargetPath.Text = DefaultTargetPath;
                }
                else
                {
                    txtTargetPath.Focus();
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Collects the data.
        /// </summary>
        private void CollectData()
        {
            // Writes the controls back into CurrentReport. It runs only after IsUIValid has
            // passed, so the chart and schedule values can be taken as they are.
            CurrentReport.Name = edName.Text;
            CurrentReport.Description = edDescription.Text;
            // The sort column is stored only if the box text names a current column; otherwise an
            // empty string is stored, which means no sorting.
            var colSort = columnsList.Find(c => c.Name == cbBoxSortColumn.Text);
            CurrentReport.SortColumn = colSort != null ? colSort.Name : string.Empty;
            CurrentReport.IsSortAscending = chkSortOrder.Checked;
            CurrentReport.Restrictions = queryRestrictionsEditor1.ConditionsList;
            // The report gets the columnsList instance itself, so later column edits in this
            // dialog also change the report's list.
            CurrentReport.Columns = columnsList;
            CurrentReport.TemplatePath = this.txtTemplatePath.Text;
            // A template equal to the default is stored as null; for example, selecting
            // REPORT_DEFAULT_LAYOUT_PATH saves a null TemplatePath. The target folder below is
            // handled the same way.
            if (CurrentReport.TemplatePath == ReportsConstants.REPORT_DEFAULT_LAYOUT_PATH)
            {
                CurrentReport.TemplatePath = null;
            }
            CurrentReport.TargetPath = this.txtTargetPath.Text;
            if (txtTargetPath.Text == DefaultTargetPath)
            {
                CurrentReport.TargetPath = null;
            }
            if (chkUseCharts.Checked)
            {
                // The chart position, type and pit function must each have a selected item, or
                // ToString throws.
                ChartPosition position = ChartHelper.GetChartPositionFromName(cbChartPosition.SelectedItem.ToString());
                ChartType type = ChartHelper.GetChartTypeFromName(cbChartType.SelectedItem.ToString());
                // IsUIValid has made sure that a column matches the chart axis.
                var xColumn = columnsList.First(c => c.Name == cbXColumns.Text);
                CurrentReport.ChartInfo = new ReportChart(position, type, xColumn) { TableLayout = cbShowTable.Text,
                                                                     IsTop10 = chkTop10.Checked, 
                    PitFunction = ChartHelper.GetPitFunctionPositionFromName(pitFunctionCombo.SelectedItem.ToString())};
            }
            else
            {
                CurrentReport.ChartInfo = null;
            }
            // The schedule comes from scheduler1. The recipient lists are the editor's own lists,
            // assigned rather than copied.
            if (chkUseSchedule.Checked) {
                CurrentReport.ScheduleInfo = scheduler1.GetSchedule();
                CurrentReport.ScheduleInfo.IsInherited = chkIsInherited.Checked;
                CurrentReport.ScheduleInfo.SendByEmail = emailUsersAndGroups.SendByEmail;
                CurrentReport.ScheduleInfo.EmailUsers = emailUsersAndGroups.UserIds;
                CurrentReport.ScheduleInfo.EmailGroups = emailUsersAndGroups.GroupIds;
            }
            else {
                // Turning the schedule off resets the pattern type and the inheritance, which
                // keeps the schedule on. The other schedule fields and the recipients are kept.
                CurrentReport.ScheduleInfo.RPatternType = RecurrancePatternType.rptNone;
                CurrentReport.ScheduleInfo.IsInherited = chkIsInherited.Checked;
            }
            // The date range and record limits are stored whether or not their checkboxes are on.
            CurrentReport.GenerateInfo = dateRangeEditor1.GetReportGenerate();
            CurrentReport.IsSplitted = chkSplitReport.Checked;
            CurrentReport.IsLimited = chkLimitRecs.Checked;
            CurrentReport.MaxRecordsPerPage = (Int32)nudMaxRecordsPerPage.Value;
            CurrentReport.MaxRecordsPerSplit = (Int32)nudSplitMax.Value;
            CurrentReport.MaxRecordsPerReport = (Int32)nudRecordsLimit.Value;
        }
        #endregion

        /// <summary>
        /// Swaps two columns in columnsList and exchanges the text, tag and style of their list
        /// view items. The two IndexOf lookups only swap when lvi1 is the lower item. With [A,B]
        /// and lvi1 = B, the first assignment gives [A,A], IndexOf(A) then finds 0, and the second
        /// gives [B,A]. Both move buttons pass the lower item first.
        /// </summary>
        private void InterchangeItems(ListViewItem lvi1, ListViewItem lvi2)
        {
            ReportColumn col1 = lvi1.Tag as ReportColumn;
            ReportColumn col2 = lvi2.Tag as ReportColumn;
            // The clone keeps lvi1's text and tag before they are overwritten below, so lvi2 can
            // take them.
            ListViewItem tmp = (ListViewItem)lvi1.Clone();

            columnsList[columnsList.IndexOf(col1)] = col2;
            columnsList[columnsList.IndexOf(col2)] = col1;

            //exchange columns on list view
            lvColumns.Items[lvi1.Index].Text = lvi2.Text;
            lvColumns.Items[lvi1.Index].Tag = lvi2.Tag;
            SetColumnIconAndStyle(lvColumns.Items[lvi1.Index], lvColumns.Items[lvi1.Index].Tag as ReportColumn);
            lvColumns.Items[lvi2.Index].Text = tmp.Text;
            lvColumns.Items[lvi2.Index].Tag = tmp.Tag;
            SetColumnIconAndStyle(lvColumns.Items[lvi2.Index], lvColumns.Items[lvi2.Index].Tag as ReportColumn);
            
        }

        /// <summary>
        /// Enables buttons and menu items to match the selection and column count. It runs after
        /// every selection change and every column edit.
        /// </summary>
        private void UpdateUi()
        {
            Boolean hasSelectedColumn = lvColumns.SelectedItems.Count > 0;
            Boolean hasColumns = lvColumns.Items.Count > 0; 
            btnRemoveColumn.Enabled = hasSelectedColumn;
            btnMoveUp.Enabled = hasSelectedColumn;
            btnMoveDown.Enabled = hasSelectedColumn;
            // column context menu
            removeColumnToolStripMenuItem.Enabled = hasSelectedColumn;
            copyToolStripMenuItem.Enabled = hasSelectedColumn;
            // Paste is available whenever Utils.CopiedColumns holds copied columns. Those copies
            // can come from an earlier copy in another dialog.
            pasteToolStripMenuItem.Enabled = !(Utils.CopiedColumns == null);
            selectAllToolStripMenuItem.Enabled = hasColumns;
            unselectAllToolStripMenuItem.Enabled = hasColumns;
            // Editing a custom column needs exactly one selected item.
            btnEditCustomColumn.Enabled = (lvColumns.SelectedItems.Count == 1);
            editCustomColumnToolStripMenuItem.Enabled = (lvColumns.SelectedItems.Count == 1);
            if (hasSelectedColumn)
            {
                // Moves are judged by the first selected item. For example, with 3 items and index
                // 2 selected, Move Down is disabled.
                btnMoveUp.Enabled = !(lvColumns.SelectedIndices[0] == 0);
                btnMoveDown.Enabled = !(lvColumns.SelectedIndices[0] == lvColumns.Items.Count - 1);
            }
            // Charts need at least two columns.
            chkUseCharts.Enabled = columnsList.Count > 1;
        }

        /// <summary>
        /// Fills the chart tab from the report's ChartInfo. A report without a chart gets the first
        /// entry of each list. The position handler is detached so these selections do not redraw
        /// the preview or raise HasChanged.
        /// </summary>
        private void InitChartTab()
        {
            chkUseCharts.Checked = CurrentReport.ChartInfo != null;
            // Binding a new list of names to cbXColumns resets its selection, so the axis is set
            // again below.
            cbXColumns.DataSource = columnsList.Select(c => c.Name).ToList();
            cbChartPosition.SelectedIndexChanged -= cbChartPosition_SelectedIndexChanged;
            if (CurrentReport.ChartInfo != null)
            {
                // Items are matched by display value. A value that is not in the list gives index
                // -1, which clears the selection.
                this.cbChartPosition.SelectedIndex = this.cbChartPosition.Items.IndexOf(CurrentReport.ChartInfo.Position.GetDisplayValue());
                this.cbChartType.SelectedIndex = this.cbChartType.Items.IndexOf(CurrentReport.ChartInfo.GraphicType.GetDisplayValue());
                this.pitFunctionCombo.SelectedIndex = this.pitFunctionCombo.Items.IndexOf(CurrentReport.ChartInfo.PitFunction.GetDisplayValue());
                this.cbXColumns.Text = CurrentReport.ChartInfo.XAxis.Name;
                // An empty stored layout falls back to chart data.
                cbShowTable.Text = String.IsNullOrEmpty(CurrentReport.ChartInfo.TableLayout) ?
                    TableLayoutItems.TableChartData : CurrentReport.ChartInfo.TableLayout;
                chkTop10.Checked = CurrentReport.ChartInfo.IsTop10;
            }
            else
            {
                // Index 0 requires the lists that LoadData bound.
                this.cbChartPosition.SelectedIndex = 0;
                this.cbChartType.SelectedIndex = 0;
                if (this.cbXColumns.Items.Count > 0)
                {
                    this.cbXColumns.SelectedIndex = 0;
                }
                // PopulateUI later runs the chart-type handler, which sets these enabled states
                // again from the selected type.
                pitFunctionLabel.Enabled = false;
                pitFunctionCombo.Enabled = false;
            }
            cbChartPosition.SelectedIndexChanged += cbChartPosition_SelectedIndexChanged;
        }

        /// <summary>
        /// Chooses the preview image from the position and the type: top gives 0 pie, 1 bar, 2
        /// timeline or list; bottom gives 3, 4 and 5. For example, bottom plus bar shows image 4.
        /// Any other combination leaves the current image in place.
        /// </summary>
        private void UpdateChartPreview(String chartPosition, String chartType)
        {
            if (chartPosition == ChartPosition.cpsTop.GetDisplayValue())
            {
                if (chartType == ChartType.ctyPie.GetDisplayValue())
                    this.chartPreview.Image = chartImageList.Images[0];
                if (chartType == ChartType.ctyBar.GetDisplayValue())
                    this.chartPreview.Image = chartImageList.Images[1];
                if (chartType == ChartType.ctyTimeLine.GetDisplayValue())
                    this.chartPreview.Image = chartImageList.Images[2];
                if (chartType == ChartType.ctyList.GetDisplayValue())
                    this.chartPreview.Image = chartImageList.Images[2];
            }
            if (chartPosition == ChartPosition.cpsBottom.GetDisplayValue())
            {
                if (chartType == ChartType.ctyPie.GetDisplayValue())
                    this.chartPreview.Image = chartImageList.Images[3];
                if (chartType == ChartType.ctyBar.GetDisplayValue())
                    this.chartPreview.Image = chartImageList.Images[4];
                if (chartType == ChartType.ctyTimeLine.GetDisplayValue())
                    this.chartPreview.Image = chartImageList.Images[5];
                if (chartType == ChartType.ctyList.GetDisplayValue())
                    this.chartPreview.Image = chartImageList.Images[5];
            }
        }

        #endregion

        #region EventHandlers

        /// <summary>
        /// Runs when the form loads, through base.OnLoad in OnLoad, before the read-only panels are
        /// applied. It brings the button, chart and schedule controls in line with the data.
        /// Exceptions are logged rather than shown.
        /// </summary>
        private void ReportConfigurator_Load(object sender, System.EventArgs e)
        {
            try {
                ActiveControl = edName;
                UpdateUi();
                chkUseCharts_CheckedChanged(null, null);
                chkUseSchedule_CheckedChanged(null, null);
                // The calls above only align the controls; they are no edit.
                HasChanged = false;
            }
            catch (Exception ex) {
                GFILog.LogException(ex);
            }
        }
        private void lvColumns_MouseHover(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Keeps the button and menu states in step with the selection.
        /// </summary>
        private void lvColumns_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            try {
                UpdateUi();
            }
            catch (Exception ex) {
                GFILog.LogException(ex);
            }
        }

        /// <summary>
        /// Applies an in-place rename of a column. A null Label means the edit was canceled or
        /// nothing changed. A blank name is refused, and CancelEdit puts the old text back.
        /// </summary>
        private void lvColumns_AfterLabelEdit(object sender, LabelEditEventArgs e)
        {
            try {
                if (e.Label == null) {   // canceled
                    return;
                }
                if (string.IsNullOrEmpty(e.Label.Trim())) {
                    MsgBox.Show(this, Properties.Resources.MustEnterColumnName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    e.CancelEdit = true;
                    return; // need to escape another edit
                }
                // The item's tag is the same object as the list entry, so renaming it renames the
                // column in columnsList as well.
                ReportColumn chColumn = (ReportColumn) lvColumns.Items[e.Item].Tag;
                chColumn = columnsList[columnsList.IndexOf(chColumn)];
                chColumn.Name = e.Label;
                lvColumns.Items[e.Item].Tag = chColumn;
                // Rebuilds the sort list so it shows the new name.
                LoadColumnsForSortList(chColumn.Name);
                UpdateUi();
                HasChanged = true;
            }
            catch (Exception ex) {
                GFILog.LogException(ex);
            }
        }

        /// <summary>
        /// Keyboard shortcuts for the column list: Delete, Insert, Ctrl+Up, Ctrl+Down, F2, Ctrl+C
        /// and Ctrl+V. Each one runs the matching handler only when that control is enabled, and
        /// only the first matching key is handled.
        /// </summary>
        private void lvColumns_KeyDown(object sender, KeyEventArgs e)
        {
            try {
                if (e.KeyCode == Keys.Delete && btnRemoveColumn.Enabled)
                {
                    btnRemoveColumn_Click(null, null);
                }
                else
                    if (e.KeyCode == Keys.Insert && btnAddExistingColumn.Enabled)
                    {
                        btnAddExistingColumn_Click(null, null);
                    }
                    else
                        if (e.Control && e.KeyCode == Keys.Up && btnMoveUp.Enabled)
                        {
                            btnMoveUp_Click(null, null);
                        }
                        else
                            if (e.Control && e.KeyCode == Keys.Down && btnMoveDown.Enabled)
                            {
                                btnMoveDown_Click(null, null);
                            }
                            else
                                if (e.KeyCode == Keys.F2 && editColumnNameToolStripMenuItem.Enabled)
                                {
                                    editColumnNameToolStripMenuItem_Click(null, null);
                                }
                                else
                                    if (e.Control && e.KeyCode == Keys.C && copyToolStripMenuItem.Enabled)
                                    {
                                        copyToolStripMenuItem_Click(null, null);
                                    }
                                    else
                                        if (e.Control && e.KeyCode == Keys.V && pasteToolStripMenuItem.Enabled)
                                        {
                                            pasteToolStripMenuItem_Click(null, null);
                                        }
            }
            catch (Exception ex) {
                GFILog.LogException(ex);
            }
        }

        /// <summary>
        /// A double-click opens the custom column editor for the first selected item.
        /// </summary>
        private void lvColumns_DoubleClick(Object sender, EventArgs e)
        {
            btnEditCustomColumn_Click(sender, e);
        }

        /// <summary>
        /// Enables the schedule editors when the schedule is on. An inherited schedule disables
        /// them and the checkbox itself, because the schedule then comes from the parent.
        /// </summary>
        private void chkUseSchedule_CheckedChanged(object sender, System.EventArgs e)
        {
            gbSchedule.Enabled = chkUseSchedule.Checked;
            emailUsersAndGroups.Enabled = chkUseSchedule.Checked;
            scheduler1.Enabled = chkUseSchedule.Checked;
            if (chkIsInherited.Checked)
            {
                chkUseSchedule.Enabled = !chkIsInherited.Checked;
                gbSchedule.Enabled = !chkIsInherited.Checked;
                scheduler1.Enabled = !chkIsInherited.Checked;
                emailUsersAndGroups.Enabled = !chkIsInherited.Checked;
            }
            HasChanged = true;
        }

        /// <summary>
        /// Checking inheritance turns the schedule on, which fires chkUseSchedule's handler. If the
        /// stored schedule is both active and inherited, it also reloads scheduler1 from the
        /// effective schedule. LoadData calls this handler directly with null arguments.
        /// </summary>
        private void chkIsInherited_CheckedChanged(object sender, System.EventArgs e)
        {
            try {
                if (chkIsInherited.Checked)
                {
                    chkUseSchedule.Checked = true;
                    if (CurrentReport.ScheduleInfo.RPatternType != RecurrancePatternType.rptNone &&
                        CurrentReport.ScheduleInfo.IsInherited)
                    {
                        scheduler1.PopulateUI(CurrentReport.RealScheduleInfo);
                    }
                }
                chkUseSchedule.Enabled = !chkIsInherited.Checked;
                // The editors are enabled only when the schedule is not inherited and the schedule
                // is on.
                gbSchedule.Enabled = !chkIsInherited.Checked && chkUseSchedule.Checked;
                scheduler1.Enabled = !chkIsInherited.Checked && chkUseSchedule.Checked;
                emailUsersAndGroups.Enabled = !chkIsInherited.Checked && chkUseSchedule.Checked;
                HasChanged = true;
            }
            catch (Exception ex) {
                GFILog.LogException(ex);
            }
        }

        /// <summary>
        /// Index 2 is the Chart tab, the third one added. Rebinding the axis list picks up column
        /// changes. The earlier choice is restored if that column still exists; otherwise the first
        /// column stays selected.
        /// </summary>
        private void tabProperties_SelectedIndexChanged(object sender, EventArgs e)
        {
            try {
                if (tabProperties.SelectedIndex == 2)
                {
                    String xCol = cbXColumns.Text;
                    cbXColumns.DataSource = columnsList.Select(c => c.Name).ToList();
                    if (columnsList.FirstOrDefault(cl => cl.Name == xCol) != null)
                    {
                        cbXColumns.Text = xCol;
                    }
                }
            }
            catch (Exception ex) {
                GFILog.LogException(ex);
            }
        }

        /// <summary>
        /// The base page calls this before saving; all the checks are in IsUIValid.
        /// </summary>
        private bool ReportConfigurator_ValidateData()
        {
            return IsUIValid();
        }

        /// <summary>
        /// Called by the base page to store the edits. The window title set by the constructor
        /// decides which audit entry is written: create, edit, or a logged warning if the title
        /// matches neither.
        /// </summary>
        private void ReportConfigurator_SaveData(bool isNew, PropertyPageBase sender)
        {
            try {
                CollectData();
                HasChanged = false;
                if (this.Text == Properties.Resources.CreateReport) {
                    EventsManagerAudit.Audit.LogInfoDB(3, "Reporting - Created Report: " + this.edName.Text);
                }
                else if (this.Text == Properties.Resources.ReportProperties) {
                    EventsManagerAudit.Audit.LogInfoDB(5, "Reporting - Edit Report Properties: " + this.edName.Text);
                }
                else {
                    GFILog.LogWarning("Unexpected operation at Audit operation from Reporting: " + this.Text);
                }
            }
            catch (Exception ex) {
                GFILog.LogException(ex);
            }
        }

        private void edName_TextChanged(object sender, EventArgs e)
        {
            HasChanged = true;
        }

        private void edDescription_TextChanged(object sender, EventArgs e)
        {
            HasChanged = true;
        }

        /// <summary>
        /// Opens the column picker, passing the current columns, and adds each picked name as a
        /// fixed column, using the name for both of the first two arguments. The list view is
        /// rebuilt, and the sort list keeps its current choice if that column still qualifies.
        /// Tooltips are refreshed even when the dialog is canceled or an exception occurs.
        /// </summary>
        private void btnAddExistingColumn_Click(object sender, EventArgs e)
        {
            try {
                AddExistingColumn aec = new AddExistingColumn(columnsList);
                if (aec.ShowDialog() == DialogResult.OK)
                {
                    foreach (string column in aec.SelectedColumns)
                    {
                        columnsList.Add(new ReportColumn(column, column, NameMapPingType.ntpFixed, true));
                    }
                    LoadColumnsView(columnsList);
                    LoadColumnsForSortList(cbBoxSortColumn.Text);
                    
                    UpdateUi();
                    HasChanged = true;
                }
            }
            catch (Exception ex) {
                GFILog.LogException(ex);
            }
            SetListItemToolTipName();
        }

        /// <summary>
        /// Resets each item's tooltip from its column's definitions. Items whose tag is not a
        /// column are skipped.
        /// </summary>
        private void SetListItemToolTipName()
        {
            foreach (ListViewItem item in lvColumns.Items) {
                var reportCol = item.Tag as ReportColumn;
                if (reportCol != null) {
                    item.ToolTipText = reportCol.GetDefinitions();
                }
            }
        }

        /// <summary>
        /// Adds the column built by the custom column dialog and rebuilds the view.
        /// </summary>
        private void btnAddCustomColumn_Click(object sender, EventArgs e)
        {
            try {
                AddCustomColumn acc = new AddCustomColumn(columnsList);
                if (acc.ShowDialog() == DialogResult.OK)
                {
                    columnsList.Add(acc.CurrentColumn);
                    LoadColumnsView(columnsList);

                    UpdateUi();
                    HasChanged = true;
                }
            }
            catch (Exception ex) {
                GFILog.LogException(ex);
            }
            SetListItemToolTipName();
        }

        /// <summary>
        /// Edits the first selected column in the custom column dialog. The dialog is given the
        /// column itself, so a snapshot is serialized first. On Cancel, the deserialized copy
        /// replaces both the item's tag and the matching columnsList entry, undoing any changes the
        /// dialog made in place. ReportColumn must be serializable for the snapshot to work.
        /// </summary>
        private void btnEditCustomColumn_Click(object sender, EventArgs e)
        {
            try {
                if (lvColumns.SelectedItems.Count <= 0)
                {
                    return;
                }
                ReportColumn currentColumn = lvColumns.SelectedItems[0].Tag as ReportColumn;
                byte[] binData = ReportUtils.BinarySerialize(currentColumn);
                AddCustomColumn acc = new AddCustomColumn(currentColumn, columnsList) { Text = @"Edit Custom Column" };
                if (acc.ShowDialog() == DialogResult.OK)
                {
                    currentColumn = acc.CurrentColumn;
                    // On OK, the item takes the dialog's column as its text, tag and style.
                    lvColumns.SelectedItems[0].Text = acc.CurrentColumn.Name;
                    lvColumns.SelectedItems[0].Tag = acc.CurrentColumn;
                    SetColumnIconAndStyle(lvColumns.SelectedItems[0], currentColumn);

                    UpdateUi();
                    HasChanged = true;
                }
                else
                {
                    ReportColumn orig = ReportUtils.BinaryDeserializer<ReportColumn>(binData);
                    lvColumns.SelectedItems[0].Tag = orig;
                    for (int i = 0; i < columnsList.Count; ++i)
                    {
                        ReportColumn c = columnsList[i];
                        if (c == currentColumn)
                        {
                            columnsList[i] = orig;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex) {
                GFILog.LogException(ex);
            }
            SetListItemToolTipName();
        }

        /// <summary>
        /// Removes the selected columns after confirmation. The loop runs backwards because each
        /// Remove shrinks SelectedItems. Each column is removed from both the view and columnsList,
        /// and the sort list keeps its choice if that column is still present.
        /// </summary>
        private void btnRemoveColumn_Click(object sender, EventArgs e)
        {
            try {
                if (lvColumns.SelectedItems.Count <= 0)
                {
                    return;
                }
                if (MsgBox.Show(Properties.Resources.DeleteColumnQuestion, MessageBoxButtons.YesNo,
                                MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    for (int i = lvColumns.SelectedItems.Count - 1; i >= 0; --i)
                    {
                        ReportColumn item = lvColumns.SelectedItems[i].Tag as ReportColumn;
                        lvColumns.SelectedItems[i].Remove();
                        columnsList.Remove(item);
                    }
                    lvColumns.Focus();
                    LoadColumnsForSortList(cbBoxSortColumn.Text);

                    UpdateUi();
                    HasChanged = true;
                }
            }
            catch (Exception ex) {
                GFILog.LogException(ex);
            }
        }

        /// <summary>
        /// Moves the first selected column up by one place. It swaps with the item above, passing
        /// the lower item first as InterchangeItems requires, and then selects the new position
        /// again. The sort list is rebuilt because its order follows columnsList.
        /// </summary>
        private void btnMoveUp_Click(object sender, EventArgs e)
        {
            try {
                if (lvColumns.SelectedIndices.Count <= 0)
                {
                    return;
                }
                if (lvColumns.SelectedIndices[0] == 0)
                {
                    return;
                }
                ListViewItem lvItem1 = lvColumns.SelectedItems[0];
                int newIndex = lvItem1.Index - 1;
                ListViewItem lvItem2 = lvColumns.Items[lvItem1.Index - 1];
                InterchangeItems(lvItem1, lvItem2);
                lvColumns.SelectedIndices.Clear();
                lvColumns.SelectedIndices.Add(newIndex);

                LoadColumnsForSortList(cbBoxSortColumn.Text);
                UpdateUi();
            }
            catch (Exception ex) {
                GFILog.LogException(ex);
            }
         }

        /// <summary>
        /// Moves the first selected column down by one place. The item below is the lower one, so
        /// it is passed first.
        /// </summary>
        private void btnMoveDown_Click(object sender, EventArgs e)
        {
            try {
                if (lvColumns.SelectedIndices.Count <= 0)
                {
                    return;
                }
                if (lvColumns.SelectedIndices[0] == lvColumns.Items.Count - 1)
                {
                    return;
                }
                ListViewItem lvItem1 = lvColumns.SelectedItems[0];
                int newIndex = lvItem1.Index + 1;
                ListViewItem lvItem2 = lvColumns.Items[lvItem1.Index + 1];
                InterchangeItems(lvItem2, lvItem1);
                lvColumns.SelectedIndices.Clear();
                lvColumns.SelectedIndices.Add(newIndex);

                LoadColumnsForSortList(cbBoxSortColumn.Text);
                UpdateUi();
            }
            catch (Exception ex) {
                GFILog.LogException(ex);
            }
         }

        /// <summary>
        /// The ascending option only means something when a sort column is chosen; the empty first
        /// entry disables it.
        /// </summary>
        private void cbBoxSortColumn_SelectedIndexChanged(object sender, EventArgs e)
        {
            chkSortOrder.Enabled = !String.IsNullOrEmpty(cbBoxSortColumn.Text);
        }

        private void btnBrowseForTemplate_Click(object sender, EventArgs e)
        {
            try {
                if (openFileDialogTemplate.ShowDialog() == DialogResult.OK)
                {
                    txtTemplatePath.Text = openFileDialogTemplate.FileName;
                }
            }
            catch (Exception ex) {
                GFILog.LogException(ex);
            }
        }

        /// <summary>
        /// After the path check passes, opens the folder that holds the template through the shell.
        /// The check may first swap in the default layout path.
        /// </summary>
        private void btnEditTemplate_Click(object sender, EventArgs e)
        {
            try {
                if (!CheckTemplatePath()){
                    return;
                }
                String defPath = System.IO.Path.GetDirectoryName(txtTemplatePath.Text);
                System.Diagnostics.Process.Start(defPath);
            }
            catch (Exception ex) {
                GFILog.LogException(ex);
            }
        }

        /// <summary>
        /// Opens the template in the editor dialog. A missing or empty path does nothing and shows
        /// no message.
        /// </summary>
        private void btnEditFile_Click(object sender, EventArgs e) {
            try {
                if (String.IsNullOrEmpty(txtTemplatePath.Text))
                {
                    return;
                }
                if (System.IO.File.Exists(txtTemplatePath.Text))
                {
                    EditWebFile ewf = new EditWebFile(txtTemplatePath.Text);
                    ewf.ShowDialog();
                }
            }
            catch (Exception ex) {
                GFILog.LogException(ex);
            }
        }

        private void txtTemplatePath_TextChanged(object sender, EventArgs e)
        {
            HasChanged = true;
        }

        private void cbShowTable_SelectedIndexChanged(object sender, EventArgs e)
        {
            HasChanged = true;
        }

        private void queryRestrictionsEditor1_DataChange(object sender, EventArgs e)
        {
            HasChanged = true;
        }

        private void scheduler1_OnChange()
        {
            HasChanged = true;
        }

        /// <summary>
        /// Each menu handler checks its own item's Enabled state, which UpdateUi maintains, and
        /// then runs the button handler.
        /// </summary>
        private void addExistingColumnToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!addExistingColumnToolStripMenuItem.Enabled)
            {
                return;
            }
            btnAddExistingColumn_Click(sender, e);
        }

        private void addCustomColumnToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!addCustomColumnToolStripMenuItem.Enabled)
                return;
            btnAddCustomColumn_Click(sender, e);
        }

        private void editCustomColumnToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!editCustomColumnToolStripMenuItem.Enabled)
                return;
            btnEditCustomColumn_Click(sender, e);
        }

        /// <summary>
        /// Starts an in-place rename of the first selected item, which lvColumns allows through
        /// LabelEdit; the result arrives in lvColumns_AfterLabelEdit.
        /// </summary>
        private void editColumnNameToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try {
                if (!editColumnNameToolStripMenuItem.Enabled)
                    return; 
                if (lvColumns.SelectedItems.Count > 0)
                {
                    lvColumns.SelectedItems[0].BeginEdit();
                }
            }
            catch (Exception ex) {
                GFILog.LogException(ex);
            }
        }

        private void removeColumnToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!removeColumnToolStripMenuItem.Enabled)
                return;
            btnRemoveColumn_Click(sender, e);
        }

        /// <summary>
        /// Stores copies of the selected columns in Utils.CopiedColumns, so later edits here do not
        /// change them. Items whose tag is not a column are skipped. UpdateUi is called so that
        /// Paste becomes enabled.
        /// </summary>
        private void copyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try {
                if (!copyToolStripMenuItem.Enabled) 
                    return; 
                if (lvColumns.SelectedItems.Count <= 0)
                {
                    return;
                }
                Utils.CopiedColumns = new List<ReportColumn>(lvColumns.SelectedItems.Count);
                for (int i = 0; i < lvColumns.SelectedItems.Count; ++i)
                {
                    ReportColumn column = lvColumns.SelectedItems[i].Tag as ReportColumn;
                    if (column != null)
                    {
                        Utils.CopiedColumns.Add(column.Copy());
                    }
                }
                UpdateUi();
            }
            catch (Exception ex) {
                GFILog.LogException(ex);
            }
        }

        /// <summary>
        /// Adds the copied columns to columnsList and the view. The store is then cleared, so each
        /// copy is added only once and no column object is shared between two entries.
        /// </summary>
        private void pasteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try {
                if (!pasteToolStripMenuItem.Enabled) 
                    return; 
                if (Utils.CopiedColumns == null)
                {
                    return;
                }
                foreach (ReportColumn column in Utils.CopiedColumns)
                {
                    columnsList.Add(column);
                    AddNewColumn(lvColumns, column);
                }
                Utils.CopiedColumns = null;
                UpdateUi();
            }
            catch (Exception ex) {
                GFILog.LogException(ex);
            }
        }

        /// <summary>
        /// Selecting each item raises SelectedIndexChanged, which runs UpdateUi each time;
        /// unselect-all below works the same way.
        /// </summary>
        private void selectAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try {
                if (!selectAllToolStripMenuItem.Enabled) 
                    return; 
                for (int i = 0; i < lvColumns.Items.Count; ++i)
                {
                    lvColumns.Items[i].Selected = true;
                }
            }
            catch (Exception ex) {
                GFILog.LogException(ex);
            }
        }

        private void unselectAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try {
                if (!unselectAllToolStripMenuItem.Enabled) 
                    return; 
                for (int i = 0; i < lvColumns.Items.Count; ++i)
                {
                    lvColumns.Items[i].Selected = false;
                }
            }
            catch (Exception ex) {
                GFILog.LogException(ex);
            }
        }

        /// <summary>
        /// The whole chart group follows the checkbox.
        /// </summary>
        private void chkUseCharts_CheckedChanged(object sender, EventArgs e)
        {
            groupBoxCharts.Enabled = this.chkUseCharts.Checked;
            HasChanged = true;
        }

        /// <summary>
        /// Redraws the preview. Both combo boxes need a selected item, and InitChartTab detaches
        /// this handler while it sets the starting position.
        /// </summary>
        private void cbChartPosition_SelectedIndexChanged(object sender, EventArgs e)
        {
            try {
                UpdateChartPreview(this.cbChartPosition.SelectedItem.ToString(), this.cbChartType.SelectedItem.ToString());
                HasChanged = true;
            }
            catch (Exception ex) {
                GFILog.LogException(ex);
            }
        }

        /// <summary>
        /// A list chart labels the axis as Y, forces the query-data layout, disables the layout
        /// choice and enables the pit function. Every other type labels the axis as X and leaves
        /// the pit function disabled. For example, choosing list sets cbShowTable to query data and
        /// locks it.
        /// </summary>
        private void cbChartType_SelectedIndexChanged(object sender, EventArgs e)
        {
            try {
                UpdateChartPreview(this.cbChartPosition.SelectedItem.ToString(), this.cbChartType.SelectedItem.ToString());
                Boolean isList = (cbChartType.SelectedItem.ToString() == EnumExtension.GetDisplayValue(ChartType.ctyList));
                
                if (isList) 
                {
                    axisLabel.Text = "Y axis:";
                    cbShowTable.SelectedItem = TableLayoutItems.TableQueryData;
                }
                else
                {
                    axisLabel.Text = "X axis:";                    
                }
                pitFunctionCombo.Enabled = isList;
                pitFunctionLabel.Enabled = isList;
                cbShowTable.Enabled = !isList;
                HasChanged = true;
            }
            catch (Exception ex) {
                GFILog.LogException(ex);
            }
        }

        /// <summary>
        /// Rebinding the axis list also raises this event, so it only counts as an edit while
        /// charts are on.
        /// </summary>
        private void cbXColumns_SelectedIndexChanged(object sender, EventArgs e)
        {
            try {
                if (chkUseCharts.Checked) {
                    HasChanged = true;
                }
            }
            catch (Exception ex) {
                GFILog.LogException(ex);
            }
        }        

        private void btnBrowseForTarget_Click(object sender, EventArgs e)
        {
            try {
                if (folderBrowserTarget.ShowDialog() == DialogResult.OK)
                {
                    txtTargetPath.Text = folderBrowserTarget.SelectedPath;
                }
            }
            catch (Exception ex) {
                GFILog.LogException(ex);
            }
        }

        /// <summary>
        /// Opens the target folder through the shell after the path check; the check may first swap
        /// in the default folder.
        /// </summary>
        private void btnOpenTargetPath_Click(object sender, EventArgs e)
        {
            try {
                if (!CheckTargetPath()){
                    return;
                }
                System.Diagnostics.Process.Start(txtTargetPath.Text);
            }
            catch (Exception ex) {
                GFILog.LogException(ex);
            }
        }

        private void txtTargetPath_TextChanged(object sender, EventArgs e)
        {
            HasChanged = true;
        }

        #endregion

        #region IsReadOnly

        /// <summary>
        /// base.OnLoad raises Load, so ReportConfigurator_Load runs first and the read-only panels
        /// are applied afterwards.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            SetReadonlyIfNecessary();
        }

        /// <summary>
        /// Decides once whether the dialog is read-only and caches the answer. If the framework
        /// service or the login rights policy is missing, the dialog stays editable. Otherwise it
        /// is read-only unless the "Options.CustomEventLogs" rights include both urRead and
        /// urChange; for example, rights with only urRead make it read-only.
        /// </summary>
        Boolean IsReadOnly
        {
            get{
                if (!_isReadOnly.HasValue)
                {
                    var framework = GfiAppFramework.ServicesManager.Instance.GetService(typeof(GfiAppFramework.IFramework)) as GfiAppFramework.IFramework;
                    if (framework == null){
                        _isReadOnly = false;                        
                    }
                    else {
                        CommonUtils.UserRightsPolicy policy = framework.GetSharedObject("loginUserRightsPolicy") as CommonUtils.UserRightsPolicy;
                        if (policy == null){
                            _isReadOnly = false;
                        }
                        else {
                            selmcrmi.Authentication.Rights rights = policy.GetRightPolicy("Options.CustomEventLogs");
                            _isReadOnly = ((rights & selmcrmi.Authentication.Rights.urRead) != selmcrmi.Authentication.Rights.urRead) ||
                                          ((rights & selmcrmi.Authentication.Rights.urChange) != selmcrmi.Authentication.Rights.urChange);
                        }
                    }
                }
                return _isReadOnly.Value;
            }
        }

        /// <summary>
        /// In read-only mode, moves each tab's controls into a disabled panel that fills the page,
        /// so the tabs can still be browsed but nothing in them can be edited. OK and Apply are
        /// disabled as well.
        /// </summary>
        void SetReadonlyIfNecessary()
        {
            if (!IsReadOnly) {
                return;
            }

            //Disable all tabs
            foreach (TabPage page in tabProperties.TabPages){
                Panel panel = new Panel();
                panel.Size = page.Size;
                panel.Dock = DockStyle.Fill;
                //Move all controls
                for (int count = page.Controls.Count - 1; count >= 0; --count){
                    Control control = page.Controls[count];
                    page.Controls.RemoveAt(count);
                    panel.Controls.Add(control);
                }
                panel.Enabled = false;
                page.Controls.Add(panel);
            }
            OK.Enabled = false;
            btnApply.Enabled = false;
        }

        #endregion

        private void emailUsersAndGroups_OnChange() {
            HasChanged = true;
        }

        /// <summary>
        /// The split size and the per-page limit are enabled only while splitting is on.
        /// </summary>
        private void chkSplitReport_CheckedChanged(object sender, EventArgs e) {
            nudSplitMax.Enabled = chkSplitReport.Checked;
            nudMaxRecordsPerPage.Enabled = chkSplitReport.Checked;
        }

        /// <summary>
        /// The report limit can be edited only while limiting is on, matching what PopulateUI sets.
        /// </summary>
        private void chkLimitRecs_CheckedChanged(object sender, EventArgs e)
        {
            nudRecordsLimit.Enabled = chkLimitRecs.Checked;
        }

        /// <summary>
        /// Marks the page dirty through the base class's IsDirty instead of HasChanged; the pit
        /// function handler below does the same.
        /// </summary>
        private void dateRangeEditor1_OnChange() {
            IsDirty = true;
        }

        private void pitFunctionCombo_SelectedIndexChanged(object sender, EventArgs e) {
            IsDirty = true;
        }
    }
}
