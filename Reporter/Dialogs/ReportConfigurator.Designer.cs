using System;
using System.Windows.Forms;

namespace Reporter.Dialogs {
    partial class ReportConfigurator {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportConfigurator));
            this.tabPageGeneral = new System.Windows.Forms.TabPage();
            this.edDescription = new System.Windows.Forms.RichTextBox();
            this.queryRestrictionsEditor1 = new CommonUtils.Reporter.QueryRestrictionsEditor();
            this.chkSortOrder = new System.Windows.Forms.CheckBox();
            this.cbBoxSortColumn = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.lblDescription = new System.Windows.Forms.Label();
            this.edName = new System.Windows.Forms.TextBox();
            this.lblName = new System.Windows.Forms.Label();
            this.propertyPageHeader = new CommonUtils.PropertyPage.PropertyPageHeader();
            this.tabPageLayout = new System.Windows.Forms.TabPage();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.txtTemplatePath = new System.Windows.Forms.TextBox();
            this.btnEditFile = new System.Windows.Forms.Button();
            this.btnBrowseForTemplate = new System.Windows.Forms.Button();
            this.btnEditTemplate = new System.Windows.Forms.Button();
            this.btnRemoveColumn = new System.Windows.Forms.Button();
            this.btnEditCustomColumn = new System.Windows.Forms.Button();
            this.btnAddCustomColumn = new System.Windows.Forms.Button();
            this.btnAddExistingColumn = new System.Windows.Forms.Button();
            this.btnMoveDown = new System.Windows.Forms.Button();
            this.btnMoveUp = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.lvColumns = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.cmColumns = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.addExistingColumnToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.addCustomColumnToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.editColumnNameToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.removeColumnToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pasteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.selectAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.unselectAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.editCustomColumnToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.columnsImageList = new System.Windows.Forms.ImageList(this.components);
            this.propertyPageHeader1 = new CommonUtils.PropertyPage.PropertyPageHeader();
            this.tabPageSchedule = new System.Windows.Forms.TabPage();
            this.chkIsInherited = new System.Windows.Forms.CheckBox();
            this.gbSchedule = new System.Windows.Forms.GroupBox();
            this.emailUsersAndGroups = new CommonUtils.Reporter.EmailUsersAndGroups();
            this.scheduler1 = new CommonUtils.Reporter.SchedulerEditor();
            this.chkUseSchedule = new System.Windows.Forms.CheckBox();
            this.tabPageChart = new System.Windows.Forms.TabPage();
            this.groupBoxCharts = new System.Windows.Forms.GroupBox();
            this.chkTop10 = new System.Windows.Forms.CheckBox();
            this.cbShowTable = new System.Windows.Forms.ComboBox();
            this.label7 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.pitFunctionCombo = new System.Windows.Forms.ComboBox();
            this.pitFunctionLabel = new System.Windows.Forms.Label();
            this.cbXColumns = new System.Windows.Forms.ComboBox();
            this.axisLabel = new System.Windows.Forms.Label();
            this.cbChartType = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.chartPreview = new System.Windows.Forms.PictureBox();
            this.cbChartPosition = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.chkUseCharts = new System.Windows.Forms.CheckBox();
            this.chartImageList = new System.Windows.Forms.ImageList(this.components);
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.openFileDialogTemplate = new System.Windows.Forms.OpenFileDialog();
            this.tabPageOptions = new System.Windows.Forms.TabPage();
            this.grpGenerateOptions = new System.Windows.Forms.GroupBox();
            this.dateRangeEditor1 = new CommonUtils.Reporter.DateRangeEditor();
            this.groupBoxTargetPath = new System.Windows.Forms.GroupBox();
            this.txtTargetPath = new System.Windows.Forms.TextBox();
            this.btnBrowseForTarget = new System.Windows.Forms.Button();
            this.btnOpenTargetPath = new System.Windows.Forms.Button();
            this.folderBrowserTarget = new System.Windows.Forms.FolderBrowserDialog();
            this.tabPageOther = new System.Windows.Forms.TabPage();
            this.chkLimitRecs = new System.Windows.Forms.CheckBox();
            this.label10 = new System.Windows.Forms.Label();
            this.nudSplitMax = new System.Windows.Forms.NumericUpDown();
            this.chkSplitReport = new System.Windows.Forms.CheckBox();
            this.nudRecordsLimit = new System.Windows.Forms.NumericUpDown();
            this.nudMaxRecordsPerPage = new System.Windows.Forms.NumericUpDown();
            this.label8 = new System.Windows.Forms.Label();
            this.tabProperties.SuspendLayout();
            this.tabPageGeneral.SuspendLayout();
            this.tabPageLayout.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.cmColumns.SuspendLayout();
            this.tabPageSchedule.SuspendLayout();
            this.gbSchedule.SuspendLayout();
            this.tabPageChart.SuspendLayout();
            this.groupBoxCharts.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chartPreview)).BeginInit();
            this.tabPageOptions.SuspendLayout();
            this.grpGenerateOptions.SuspendLayout();
            this.groupBoxTargetPath.SuspendLayout();
            this.tabPageOther.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudSplitMax)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudRecordsLimit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudMaxRecordsPerPage)).BeginInit();
            this.SuspendLayout();
            // 
            // tabProperties
            // 
            this.tabProperties.Controls.Add(this.tabPageGeneral);
            this.tabProperties.Controls.Add(this.tabPageLayout);
            this.tabProperties.Controls.Add(this.tabPageChart);
            this.tabProperties.Controls.Add(this.tabPageSchedule);
            this.tabProperties.Controls.Add(this.tabPageOptions);
            this.tabProperties.Controls.Add(this.tabPageOther);
            resources.ApplyResources(this.tabProperties, "tabProperties");
            this.tabProperties.SelectedIndexChanged += new System.EventHandler(this.tabProperties_SelectedIndexChanged);
            // 
            // btnApply
            // 
            resources.ApplyResources(this.btnApply, "btnApply");
            // 
            // OK
            // 
            resources.ApplyResources(this.OK, "OK");
            // 
            // Cancel
            // 
            resources.ApplyResources(this.Cancel, "Cancel");
            // 
            // tabPageGeneral
            // 
            this.tabPageGeneral.Controls.Add(this.edDescription);
            this.tabPageGeneral.Controls.Add(this.queryRestrictionsEditor1);
            this.tabPageGeneral.Controls.Add(this.chkSortOrder);
            this.tabPageGeneral.Controls.Add(this.cbBoxSortColumn);
            this.tabPageGeneral.Controls.Add(this.label2);
            this.tabPageGeneral.Controls.Add(this.lblDescription);
            this.tabPageGeneral.Controls.Add(this.edName);
            this.tabPageGeneral.Controls.Add(this.lblName);
            this.tabPageGeneral.Controls.Add(this.propertyPageHeader);
            resources.ApplyResources(this.tabPageGeneral, "tabPageGeneral");
            this.tabPageGeneral.Name = "tabPageGeneral";
            this.tabPageGeneral.UseVisualStyleBackColor = true;
            // 
            // edDescription
            // 
            resources.ApplyResources(this.edDescription, "edDescription");
            this.edDescription.Name = "edDescription";
            this.edDescription.TextChanged += new System.EventHandler(this.edDescription_TextChanged);
            // 
            // queryRestrictionsEditor1
            // 
            resources.ApplyResources(this.queryRestrictionsEditor1, "queryRestrictionsEditor1");
            this.queryRestrictionsEditor1.IsChanged = false;
            this.queryRestrictionsEditor1.Name = "queryRestrictionsEditor1";
            this.queryRestrictionsEditor1.ValidateConditionsMessage = "No conditions have been defined, the report will run on all events. Do you want t" +
                "o continue?";
            this.queryRestrictionsEditor1.DataChanged += new System.EventHandler(this.queryRestrictionsEditor1_DataChange);
            // 
            // chkSortOrder
            // 
            resources.ApplyResources(this.chkSortOrder, "chkSortOrder");
            this.chkSortOrder.Checked = true;
            this.chkSortOrder.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkSortOrder.Name = "chkSortOrder";
            this.chkSortOrder.UseVisualStyleBackColor = true;
            // 
            // cbBoxSortColumn
            // 
            resources.ApplyResources(this.cbBoxSortColumn, "cbBoxSortColumn");
            this.cbBoxSortColumn.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbBoxSortColumn.FormattingEnabled = true;
            this.cbBoxSortColumn.Name = "cbBoxSortColumn";
            this.cbBoxSortColumn.SelectedIndexChanged += new System.EventHandler(this.cbBoxSortColumn_SelectedIndexChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // lblDescription
            // 
            resources.ApplyResources(this.lblDescription, "lblDescription");
            this.lblDescription.Name = "lblDescription";
            // 
            // edName
            // 
            resources.ApplyResources(this.edName, "edName");
            this.edName.Name = "edName";
            this.edName.TextChanged += new System.EventHandler(this.edName_TextChanged);
            // 
            // lblName
            // 
            resources.ApplyResources(this.lblName, "lblName");
            this.lblName.Name = "lblName";
            // 
            // propertyPageHeader
            // 
            resources.ApplyResources(this.propertyPageHeader, "propertyPageHeader");
            this.propertyPageHeader.Image = ((System.Drawing.Image)(resources.GetObject("propertyPageHeader.Image")));
            this.propertyPageHeader.Name = "propertyPageHeader";
            this.propertyPageHeader.TabStop = false;
            // 
            // tabPageLayout
            // 
            this.tabPageLayout.Controls.Add(this.groupBox2);
            this.tabPageLayout.Controls.Add(this.btnRemoveColumn);
            this.tabPageLayout.Controls.Add(this.btnEditCustomColumn);
            this.tabPageLayout.Controls.Add(this.btnAddCustomColumn);
            this.tabPageLayout.Controls.Add(this.btnAddExistingColumn);
            this.tabPageLayout.Controls.Add(this.btnMoveDown);
            this.tabPageLayout.Controls.Add(this.btnMoveUp);
            this.tabPageLayout.Controls.Add(this.label3);
            this.tabPageLayout.Controls.Add(this.lvColumns);
            this.tabPageLayout.Controls.Add(this.propertyPageHeader1);
            resources.ApplyResources(this.tabPageLayout, "tabPageLayout");
            this.tabPageLayout.Name = "tabPageLayout";
            this.tabPageLayout.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.txtTemplatePath);
            this.groupBox2.Controls.Add(this.btnEditFile);
            this.groupBox2.Controls.Add(this.btnBrowseForTemplate);
            this.groupBox2.Controls.Add(this.btnEditTemplate);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // txtTemplatePath
            // 
            resources.ApplyResources(this.txtTemplatePath, "txtTemplatePath");
            this.txtTemplatePath.Name = "txtTemplatePath";
            this.txtTemplatePath.TextChanged += new System.EventHandler(this.txtTemplatePath_TextChanged);
            // 
            // btnEditFile
            // 
            resources.ApplyResources(this.btnEditFile, "btnEditFile");
            this.btnEditFile.Name = "btnEditFile";
            this.btnEditFile.UseVisualStyleBackColor = true;
            this.btnEditFile.Click += new System.EventHandler(this.btnEditFile_Click);
            // 
            // btnBrowseForTemplate
            // 
            resources.ApplyResources(this.btnBrowseForTemplate, "btnBrowseForTemplate");
            this.btnBrowseForTemplate.Name = "btnBrowseForTemplate";
            this.btnBrowseForTemplate.UseVisualStyleBackColor = true;
            this.btnBrowseForTemplate.Click += new System.EventHandler(this.btnBrowseForTemplate_Click);
            // 
            // btnEditTemplate
            // 
            resources.ApplyResources(this.btnEditTemplate, "btnEditTemplate");
            this.btnEditTemplate.Name = "btnEditTemplate";
            this.btnEditTemplate.UseVisualStyleBackColor = true;
            this.btnEditTemplate.Click += new System.EventHandler(this.btnEditTemplate_Click);
            // 
            // btnRemoveColumn
            // 
            resources.ApplyResources(this.btnRemoveColumn, "btnRemoveColumn");
            this.btnRemoveColumn.Name = "btnRemoveColumn";
            this.btnRemoveColumn.UseVisualStyleBackColor = true;
            this.btnRemoveColumn.Click += new System.EventHandler(this.btnRemoveColumn_Click);
            // 
            // btnEditCustomColumn
            // 
            resources.ApplyResources(this.btnEditCustomColumn, "btnEditCustomColumn");
            this.btnEditCustomColumn.Name = "btnEditCustomColumn";
            this.btnEditCustomColumn.UseVisualStyleBackColor = true;
            this.btnEditCustomColumn.Click += new System.EventHandler(this.btnEditCustomColumn_Click);
            // 
            // btnAddCustomColumn
            // 
            resources.ApplyResources(this.btnAddCustomColumn, "btnAddCustomColumn");
            this.btnAddCustomColumn.Name = "btnAddCustomColumn";
            this.btnAddCustomColumn.UseVisualStyleBackColor = true;
            this.btnAddCustomColumn.Click += new System.EventHandler(this.btnAddCustomColumn_Click);
            // 
            // btnAddExistingColumn
            // 
            resources.ApplyResources(this.btnAddExistingColumn, "btnAddExistingColumn");
            this.btnAddExistingColumn.Name = "btnAddExistingColumn";
            this.btnAddExistingColumn.UseVisualStyleBackColor = true;
            this.btnAddExistingColumn.Click += new System.EventHandler(this.btnAddExistingColumn_Click);
            // 
            // btnMoveDown
            // 
            resources.ApplyResources(this.btnMoveDown, "btnMoveDown");
            this.btnMoveDown.Image = global::Reporter.Properties.Resources.Icon15;
            this.btnMoveDown.Name = "btnMoveDown";
            this.toolTip1.SetToolTip(this.btnMoveDown, resources.GetString("btnMoveDown.ToolTip"));
            this.btnMoveDown.UseVisualStyleBackColor = true;
            this.btnMoveDown.Click += new System.EventHandler(this.btnMoveDown_Click);
            // 
            // btnMoveUp
            // 
            resources.ApplyResources(this.btnMoveUp, "btnMoveUp");
            this.btnMoveUp.Image = global::Reporter.Properties.Resources.Icon16;
            this.btnMoveUp.Name = "btnMoveUp";
            this.toolTip1.SetToolTip(this.btnMoveUp, resources.GetString("btnMoveUp.ToolTip"));
            this.btnMoveUp.UseVisualStyleBackColor = true;
            this.btnMoveUp.Click += new System.EventHandler(this.btnMoveUp_Click);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // lvColumns
            // 
            this.lvColumns.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
            this.lvColumns.ContextMenuStrip = this.cmColumns;
            this.lvColumns.FullRowSelect = true;
            this.lvColumns.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.lvColumns.HideSelection = false;
            this.lvColumns.LabelEdit = true;
            resources.ApplyResources(this.lvColumns, "lvColumns");
            this.lvColumns.Name = "lvColumns";
            this.lvColumns.ShowItemToolTips = true;
            this.lvColumns.SmallImageList = this.columnsImageList;
            this.lvColumns.UseCompatibleStateImageBehavior = false;
            this.lvColumns.View = System.Windows.Forms.View.Details;
            this.lvColumns.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.lvColumns_AfterLabelEdit);
            this.lvColumns.SelectedIndexChanged += new System.EventHandler(this.lvColumns_SelectedIndexChanged);
            this.lvColumns.DoubleClick += new System.EventHandler(this.lvColumns_DoubleClick);
            this.lvColumns.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lvColumns_KeyDown);
            this.lvColumns.MouseHover += new System.EventHandler(this.lvColumns_MouseHover);
            // 
            // columnHeader1
            // 
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
            // 
            // columnHeader2
            // 
            resources.ApplyResources(this.columnHeader2, "columnHeader2");
            // 
            // cmColumns
            // 
            this.cmColumns.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addExistingColumnToolStripMenuItem,
            this.addCustomColumnToolStripMenuItem,
            this.toolStripSeparator2,
            this.editColumnNameToolStripMenuItem,
            this.removeColumnToolStripMenuItem,
            this.toolStripSeparator1,
            this.copyToolStripMenuItem,
            this.pasteToolStripMenuItem,
            this.selectAllToolStripMenuItem,
            this.unselectAllToolStripMenuItem,
            this.toolStripSeparator3,
            this.editCustomColumnToolStripMenuItem});
            this.cmColumns.Name = "contextMenuStrip1";
            resources.ApplyResources(this.cmColumns, "cmColumns");
            // 
            // addExistingColumnToolStripMenuItem
            // 
            this.addExistingColumnToolStripMenuItem.Name = "addExistingColumnToolStripMenuItem";
            resources.ApplyResources(this.addExistingColumnToolStripMenuItem, "addExistingColumnToolStripMenuItem");
            this.addExistingColumnToolStripMenuItem.Click += new System.EventHandler(this.addExistingColumnToolStripMenuItem_Click);
            // 
            // addCustomColumnToolStripMenuItem
            // 
            this.addCustomColumnToolStripMenuItem.Name = "addCustomColumnToolStripMenuItem";
            resources.ApplyResources(this.addCustomColumnToolStripMenuItem, "addCustomColumnToolStripMenuItem");
            this.addCustomColumnToolStripMenuItem.Click += new System.EventHandler(this.addCustomColumnToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // editColumnNameToolStripMenuItem
            // 
            this.editColumnNameToolStripMenuItem.Name = "editColumnNameToolStripMenuItem";
            resources.ApplyResources(this.editColumnNameToolStripMenuItem, "editColumnNameToolStripMenuItem");
            this.editColumnNameToolStripMenuItem.Click += new System.EventHandler(this.editColumnNameToolStripMenuItem_Click);
            // 
            // removeColumnToolStripMenuItem
            // 
            this.removeColumnToolStripMenuItem.Image = global::Reporter.Properties.Resources.deleteMS;
            this.removeColumnToolStripMenuItem.Name = "removeColumnToolStripMenuItem";
            resources.ApplyResources(this.removeColumnToolStripMenuItem, "removeColumnToolStripMenuItem");
            this.removeColumnToolStripMenuItem.Click += new System.EventHandler(this.removeColumnToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // copyToolStripMenuItem
            // 
            this.copyToolStripMenuItem.Image = global::Reporter.Properties.Resources.copy_icon;
            this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            resources.ApplyResources(this.copyToolStripMenuItem, "copyToolStripMenuItem");
            this.copyToolStripMenuItem.Click += new System.EventHandler(this.copyToolStripMenuItem_Click);
            // 
            // pasteToolStripMenuItem
            // 
            this.pasteToolStripMenuItem.Image = global::Reporter.Properties.Resources.clipboard_paste;
            this.pasteToolStripMenuItem.Name = "pasteToolStripMenuItem";
            resources.ApplyResources(this.pasteToolStripMenuItem, "pasteToolStripMenuItem");
            this.pasteToolStripMenuItem.Click += new System.EventHandler(this.pasteToolStripMenuItem_Click);
            // 
            // selectAllToolStripMenuItem
            // 
            this.selectAllToolStripMenuItem.Name = "selectAllToolStripMenuItem";
            resources.ApplyResources(this.selectAllToolStripMenuItem, "selectAllToolStripMenuItem");
            this.selectAllToolStripMenuItem.Click += new System.EventHandler(this.selectAllToolStripMenuItem_Click);
            // 
            // unselectAllToolStripMenuItem
            // 
            this.unselectAllToolStripMenuItem.Name = "unselectAllToolStripMenuItem";
            resources.ApplyResources(this.unselectAllToolStripMenuItem, "unselectAllToolStripMenuItem");
            this.unselectAllToolStripMenuItem.Click += new System.EventHandler(this.unselectAllToolStripMenuItem_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            // 
            // editCustomColumnToolStripMenuItem
            // 
            resources.ApplyResources(this.editCustomColumnToolStripMenuItem, "editCustomColumnToolStripMenuItem");
            this.editCustomColumnToolStripMenuItem.Image = global::Reporter.Properties.Resources.propertiesMS;
            this.editCustomColumnToolStripMenuItem.Name = "editCustomColumnToolStripMenuItem";
            this.editCustomColumnToolStripMenuItem.Click += new System.EventHandler(this.editCustomColumnToolStripMenuItem_Click);
            // 
            // columnsImageList
            // 
            this.columnsImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("columnsImageList.ImageStream")));
            this.columnsImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.columnsImageList.Images.SetKeyName(0, "mdf_ndf_dbfiles.ico");
            this.columnsImageList.Images.SetKeyName(1, "textbox2.gif");
            this.columnsImageList.Images.SetKeyName(2, "Config.ico");
            // 
            // propertyPageHeader1
            // 
            resources.ApplyResources(this.propertyPageHeader1, "propertyPageHeader1");
            this.propertyPageHeader1.Image = global::Reporter.Properties.Resources.column;
            this.propertyPageHeader1.Name = "propertyPageHeader1";
            this.propertyPageHeader1.TabStop = false;
            // 
            // tabPageSchedule
            // 
            this.tabPageSchedule.Controls.Add(this.chkIsInherited);
            this.tabPageSchedule.Controls.Add(this.gbSchedule);
            this.tabPageSchedule.Controls.Add(this.chkUseSchedule);
            resources.ApplyResources(this.tabPageSchedule, "tabPageSchedule");
            this.tabPageSchedule.Name = "tabPageSchedule";
            this.tabPageSchedule.UseVisualStyleBackColor = true;
            // 
            // chkIsInherited
            // 
            resources.ApplyResources(this.chkIsInherited, "chkIsInherited");
            this.chkIsInherited.Checked = true;
            this.chkIsInherited.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkIsInherited.Name = "chkIsInherited";
            this.chkIsInherited.UseVisualStyleBackColor = true;
            this.chkIsInherited.CheckedChanged += new System.EventHandler(this.chkIsInherited_CheckedChanged);
            // 
            // gbSchedule
            // 
            this.gbSchedule.Controls.Add(this.emailUsersAndGroups);
            this.gbSchedule.Controls.Add(this.scheduler1);
            resources.ApplyResources(this.gbSchedule, "gbSchedule");
            this.gbSchedule.Name = "gbSchedule";
            this.gbSchedule.TabStop = false;
            // 
            // emailUsersAndGroups
            // 
            resources.ApplyResources(this.emailUsersAndGroups, "emailUsersAndGroups");
            this.emailUsersAndGroups.Name = "emailUsersAndGroups";
            this.emailUsersAndGroups.SendByEmail = false;
            this.emailUsersAndGroups.OnChange += new CommonUtils.Reporter.EmailUsersAndGroups.OnChangeDelegate(this.emailUsersAndGroups_OnChange);
            // 
            // scheduler1
            // 
            resources.ApplyResources(this.scheduler1, "scheduler1");
            this.scheduler1.Name = "scheduler1";
            this.scheduler1.OnChange += new CommonUtils.Reporter.SchedulerEditor.OnChangeDelegate(this.scheduler1_OnChange);
            // 
            // chkUseSchedule
            // 
            resources.ApplyResources(this.chkUseSchedule, "chkUseSchedule");
            this.chkUseSchedule.Name = "chkUseSchedule";
            this.chkUseSchedule.UseVisualStyleBackColor = true;
            this.chkUseSchedule.CheckedChanged += new System.EventHandler(this.chkUseSchedule_CheckedChanged);
            // 
            // tabPageChart
            // 
            this.tabPageChart.Controls.Add(this.groupBoxCharts);
            this.tabPageChart.Controls.Add(this.chkUseCharts);
            resources.ApplyResources(this.tabPageChart, "tabPageChart");
            this.tabPageChart.Name = "tabPageChart";
            this.tabPageChart.UseVisualStyleBackColor = true;
            // 
            // groupBoxCharts
            // 
            this.groupBoxCharts.Controls.Add(this.chkTop10);
            this.groupBoxCharts.Controls.Add(this.cbShowTable);
            this.groupBoxCharts.Controls.Add(this.label7);
            this.groupBoxCharts.Controls.Add(this.groupBox1);
            this.groupBoxCharts.Controls.Add(this.cbChartType);
            this.groupBoxCharts.Controls.Add(this.label4);
            this.groupBoxCharts.Controls.Add(this.chartPreview);
            this.groupBoxCharts.Controls.Add(this.cbChartPosition);
            this.groupBoxCharts.Controls.Add(this.label1);
            resources.ApplyResources(this.groupBoxCharts, "groupBoxCharts");
            this.groupBoxCharts.Name = "groupBoxCharts";
            this.groupBoxCharts.TabStop = false;
            // 
            // chkTop10
            // 
            resources.ApplyResources(this.chkTop10, "chkTop10");
            this.chkTop10.Name = "chkTop10";
            this.chkTop10.UseVisualStyleBackColor = true;
            // 
            // cbShowTable
            // 
            this.cbShowTable.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbShowTable.FormattingEnabled = true;
            resources.ApplyResources(this.cbShowTable, "cbShowTable");
            this.cbShowTable.Name = "cbShowTable";
            this.cbShowTable.SelectedIndexChanged += new System.EventHandler(this.cbShowTable_SelectedIndexChanged);
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.pitFunctionCombo);
            this.groupBox1.Controls.Add(this.pitFunctionLabel);
            this.groupBox1.Controls.Add(this.cbXColumns);
            this.groupBox1.Controls.Add(this.axisLabel);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // pitFunctionCombo
            // 
            this.pitFunctionCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.pitFunctionCombo.FormattingEnabled = true;
            resources.ApplyResources(this.pitFunctionCombo, "pitFunctionCombo");
            this.pitFunctionCombo.Name = "pitFunctionCombo";
            this.pitFunctionCombo.SelectedIndexChanged += new System.EventHandler(this.pitFunctionCombo_SelectedIndexChanged);
            // 
            // pitFunctionLabel
            // 
            resources.ApplyResources(this.pitFunctionLabel, "pitFunctionLabel");
            this.pitFunctionLabel.Name = "pitFunctionLabel";
            // 
            // cbXColumns
            // 
            this.cbXColumns.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbXColumns.FormattingEnabled = true;
            resources.ApplyResources(this.cbXColumns, "cbXColumns");
            this.cbXColumns.Name = "cbXColumns";
            this.cbXColumns.SelectedIndexChanged += new System.EventHandler(this.cbXColumns_SelectedIndexChanged);
            // 
            // axisLabel
            // 
            resources.ApplyResources(this.axisLabel, "axisLabel");
            this.axisLabel.Name = "axisLabel";
            // 
            // cbChartType
            // 
            this.cbChartType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbChartType.FormattingEnabled = true;
            resources.ApplyResources(this.cbChartType, "cbChartType");
            this.cbChartType.Name = "cbChartType";
            this.cbChartType.SelectedIndexChanged += new System.EventHandler(this.cbChartType_SelectedIndexChanged);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // chartPreview
            // 
            this.chartPreview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.chartPreview, "chartPreview");
            this.chartPreview.Name = "chartPreview";
            this.chartPreview.TabStop = false;
            // 
            // cbChartPosition
            // 
            this.cbChartPosition.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbChartPosition.FormattingEnabled = true;
            resources.ApplyResources(this.cbChartPosition, "cbChartPosition");
            this.cbChartPosition.Name = "cbChartPosition";
            this.cbChartPosition.SelectedIndexChanged += new System.EventHandler(this.cbChartPosition_SelectedIndexChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // chkUseCharts
            // 
            resources.ApplyResources(this.chkUseCharts, "chkUseCharts");
            this.chkUseCharts.Name = "chkUseCharts";
            this.chkUseCharts.UseVisualStyleBackColor = true;
            this.chkUseCharts.CheckedChanged += new System.EventHandler(this.chkUseCharts_CheckedChanged);
            // 
            // chartImageList
            // 
            this.chartImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("chartImageList.ImageStream")));
            this.chartImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.chartImageList.Images.SetKeyName(0, "top_pie.png");
            this.chartImageList.Images.SetKeyName(1, "top_bar.png");
            this.chartImageList.Images.SetKeyName(2, "top_freq.png");
            this.chartImageList.Images.SetKeyName(3, "bottom_pie.png");
            this.chartImageList.Images.SetKeyName(4, "bottom_bar.png");
            this.chartImageList.Images.SetKeyName(5, "bottom_freq.png");
            // 
            // openFileDialogTemplate
            // 
            this.openFileDialogTemplate.DefaultExt = "html";
            resources.ApplyResources(this.openFileDialogTemplate, "openFileDialogTemplate");
            // 
            // tabPageOptions
            // 
            this.tabPageOptions.Controls.Add(this.grpGenerateOptions);
            this.tabPageOptions.Controls.Add(this.groupBoxTargetPath);
            resources.ApplyResources(this.tabPageOptions, "tabPageOptions");
            this.tabPageOptions.Name = "tabPageOptions";
            this.tabPageOptions.UseVisualStyleBackColor = true;
            // 
            // grpGenerateOptions
            // 
            this.grpGenerateOptions.Controls.Add(this.dateRangeEditor1);
            resources.ApplyResources(this.grpGenerateOptions, "grpGenerateOptions");
            this.grpGenerateOptions.Name = "grpGenerateOptions";
            this.grpGenerateOptions.TabStop = false;
            // 
            // dateRangeEditor1
            // 
            resources.ApplyResources(this.dateRangeEditor1, "dateRangeEditor1");
            this.dateRangeEditor1.Name = "dateRangeEditor1";
            this.dateRangeEditor1.OnChange += new CommonUtils.Reporter.DateRangeEditor.OnChangeDelegate(this.dateRangeEditor1_OnChange);
            // 
            // groupBoxTargetPath
            // 
            this.groupBoxTargetPath.Controls.Add(this.txtTargetPath);
            this.groupBoxTargetPath.Controls.Add(this.btnBrowseForTarget);
            this.groupBoxTargetPath.Controls.Add(this.btnOpenTargetPath);
            resources.ApplyResources(this.groupBoxTargetPath, "groupBoxTargetPath");
            this.groupBoxTargetPath.Name = "groupBoxTargetPath";
            this.groupBoxTargetPath.TabStop = false;
            // 
            // txtTargetPath
            // 
            resources.ApplyResources(this.txtTargetPath, "txtTargetPath");
            this.txtTargetPath.Name = "txtTargetPath";
            this.txtTargetPath.TextChanged += new System.EventHandler(this.txtTargetPath_TextChanged);
            // 
            // btnBrowseForTarget
            // 
            resources.ApplyResources(this.btnBrowseForTarget, "btnBrowseForTarget");
            this.btnBrowseForTarget.Name = "btnBrowseForTarget";
            this.btnBrowseForTarget.UseVisualStyleBackColor = true;
            this.btnBrowseForTarget.Click += new System.EventHandler(this.btnBrowseForTarget_Click);
            // 
            // btnOpenTargetPath
            // 
            resources.ApplyResources(this.btnOpenTargetPath, "btnOpenTargetPath");
            this.btnOpenTargetPath.Name = "btnOpenTargetPath";
            this.btnOpenTargetPath.UseVisualStyleBackColor = true;
            this.btnOpenTargetPath.Click += new System.EventHandler(this.btnOpenTargetPath_Click);
            // 
            // tabPageOther
            // 
            this.tabPageOther.Controls.Add(this.chkLimitRecs);
            this.tabPageOther.Controls.Add(this.label10);
            this.tabPageOther.Controls.Add(this.nudSplitMax);
            this.tabPageOther.Controls.Add(this.chkSplitReport);
            this.tabPageOther.Controls.Add(this.nudRecordsLimit);
            this.tabPageOther.Controls.Add(this.nudMaxRecordsPerPage);
            this.tabPageOther.Controls.Add(this.label8);
            resources.ApplyResources(this.tabPageOther, "tabPageOther");
            this.tabPageOther.Name = "tabPageOther";
            this.tabPageOther.UseVisualStyleBackColor = true;
            // 
            // chkLimitRecs
            // 
            resources.ApplyResources(this.chkLimitRecs, "chkLimitRecs");
            this.chkLimitRecs.Name = "chkLimitRecs";
            this.chkLimitRecs.UseVisualStyleBackColor = true;
            this.chkLimitRecs.CheckedChanged += new System.EventHandler(this.chkLimitRecs_CheckedChanged);
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // nudSplitMax
            // 
            resources.ApplyResources(this.nudSplitMax, "nudSplitMax");
            this.nudSplitMax.Name = "nudSplitMax";
            // 
            // chkSplitReport
            // 
            resources.ApplyResources(this.chkSplitReport, "chkSplitReport");
            this.chkSplitReport.Name = "chkSplitReport";
            this.chkSplitReport.UseVisualStyleBackColor = true;
            this.chkSplitReport.CheckedChanged += new System.EventHandler(this.chkSplitReport_CheckedChanged);
            // 
            // nudRecordsLimit
            // 
            resources.ApplyResources(this.nudRecordsLimit, "nudRecordsLimit");
            this.nudRecordsLimit.Name = "nudRecordsLimit";
            // 
            // nudMaxRecordsPerPage
            // 
            resources.ApplyResources(this.nudMaxRecordsPerPage, "nudMaxRecordsPerPage");
            this.nudMaxRecordsPerPage.Name = "nudMaxRecordsPerPage";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // ReportConfigurator
            // 
            this.AcceptButton = this.OK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.Cancel;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
            this.Name = "ReportConfigurator";
            this.ShowIcon = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.SaveData += new CommonUtils.PropertyPage.PropertyPageBase.SaveDataDelegate(this.ReportConfigurator_SaveData);
            this.ValidateData += new CommonUtils.PropertyPage.PropertyPageBase.ValidateDataDelegate(this.ReportConfigurator_ValidateData);
            this.Load += new System.EventHandler(this.ReportConfigurator_Load);
            this.Controls.SetChildIndex(this.Cancel, 0);
            this.Controls.SetChildIndex(this.OK, 0);
            this.Controls.SetChildIndex(this.btnApply, 0);
            this.Controls.SetChildIndex(this.tabProperties, 0);
            this.tabProperties.ResumeLayout(false);
            this.tabPageGeneral.ResumeLayout(false);
            this.tabPageGeneral.PerformLayout();
            this.tabPageLayout.ResumeLayout(false);
            this.tabPageLayout.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.cmColumns.ResumeLayout(false);
            this.tabPageSchedule.ResumeLayout(false);
            this.tabPageSchedule.PerformLayout();
            this.gbSchedule.ResumeLayout(false);
            this.tabPageChart.ResumeLayout(false);
            this.tabPageChart.PerformLayout();
            this.groupBoxCharts.ResumeLayout(false);
            this.groupBoxCharts.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chartPreview)).EndInit();
            this.tabPageOptions.ResumeLayout(false);
            this.grpGenerateOptions.ResumeLayout(false);
            this.groupBoxTargetPath.ResumeLayout(false);
            this.groupBoxTargetPath.PerformLayout();
            this.tabPageOther.ResumeLayout(false);
            this.tabPageOther.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudSplitMax)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudRecordsLimit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudMaxRecordsPerPage)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.TabPage tabPageGeneral;
        private CommonUtils.PropertyPage.PropertyPageHeader propertyPageHeader;
        private System.Windows.Forms.Label lblDescription;
        private System.Windows.Forms.TextBox edName;
        private System.Windows.Forms.Label lblName;
        private System.Windows.Forms.TabPage tabPageLayout;
        private CommonUtils.PropertyPage.PropertyPageHeader propertyPageHeader1;
        private System.Windows.Forms.ComboBox cbBoxSortColumn;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ListView lvColumns;
        private System.Windows.Forms.TabPage tabPageSchedule;
        private System.Windows.Forms.Button btnMoveUp;
        private System.Windows.Forms.Button btnMoveDown;
        private System.Windows.Forms.Button btnEditCustomColumn;
        private System.Windows.Forms.Button btnAddCustomColumn;
        private System.Windows.Forms.Button btnAddExistingColumn;
        private System.Windows.Forms.Button btnRemoveColumn;
        private System.Windows.Forms.CheckBox chkSortOrder;
        private System.Windows.Forms.ContextMenuStrip cmColumns;
        private System.Windows.Forms.ToolStripMenuItem addExistingColumnToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem addCustomColumnToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem editCustomColumnToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem removeColumnToolStripMenuItem;
        private System.Windows.Forms.TabPage tabPageChart;
        private System.Windows.Forms.CheckBox chkUseCharts;
        private System.Windows.Forms.GroupBox groupBoxCharts;
        private System.Windows.Forms.ComboBox cbChartPosition;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.PictureBox chartPreview;
        private System.Windows.Forms.ComboBox cbChartType;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ImageList chartImageList;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.ComboBox cbXColumns;
        private System.Windows.Forms.Label axisLabel;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.CheckBox chkUseSchedule;
        private System.Windows.Forms.GroupBox gbSchedule;
        private CommonUtils.Reporter.SchedulerEditor scheduler1;
        private System.Windows.Forms.CheckBox chkIsInherited;
        private CommonUtils.Reporter.QueryRestrictionsEditor queryRestrictionsEditor1;
        private System.Windows.Forms.RichTextBox edDescription;
        private System.Windows.Forms.Button btnBrowseForTemplate;
        private System.Windows.Forms.TextBox txtTemplatePath;
        private System.Windows.Forms.OpenFileDialog openFileDialogTemplate;
        private System.Windows.Forms.Button btnEditTemplate;
        private System.Windows.Forms.Button btnEditFile;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.ComboBox cbShowTable;
        private System.Windows.Forms.Label label7;
        private CommonUtils.Reporter.EmailUsersAndGroups emailUsersAndGroups;
        private System.Windows.Forms.CheckBox chkTop10;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ImageList columnsImageList;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem copyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem pasteToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem editColumnNameToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.TabPage tabPageOptions;
        private System.Windows.Forms.GroupBox groupBoxTargetPath;
        private System.Windows.Forms.TextBox txtTargetPath;
        private System.Windows.Forms.Button btnBrowseForTarget;
        private System.Windows.Forms.Button btnOpenTargetPath;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserTarget;
        private System.Windows.Forms.GroupBox grpGenerateOptions;
        private System.Windows.Forms.ToolStripMenuItem selectAllToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem unselectAllToolStripMenuItem;
        private CommonUtils.Reporter.DateRangeEditor dateRangeEditor1;
        private System.Windows.Forms.TabPage tabPageOther;
        private System.Windows.Forms.NumericUpDown nudMaxRecordsPerPage;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.NumericUpDown nudSplitMax;
        private System.Windows.Forms.CheckBox chkSplitReport;
        private System.Windows.Forms.CheckBox chkLimitRecs;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.NumericUpDown nudRecordsLimit;
        private System.Windows.Forms.ComboBox pitFunctionCombo;
        private System.Windows.Forms.Label pitFunctionLabel;
    }
}
