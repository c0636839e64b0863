/*
 * Shows a property-page dialog that creates or edits a report folder: its name, its description
 * and an optional schedule with email recipients. Each constructor sets CurrentFolder and
 * ParentFolder and then calls LoadData, and the two editing constructors also call PopulateUI to
 * fill the controls from the folder. Control events raise a dirty flag that drives the Apply
 * button. The base page's ValidateData and SaveData events are handled by IsUIValid and
 * CollectData, which write the controls back into CurrentFolder. On the schedule tab, an inherited
 * schedule forces scheduling on and locks the schedule editors, and the tabs are disabled on load
 * unless the user's rights allow report updates.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using CommonUtils;
using CommonUtils.PropertyPage;
using CommonUtils.Reporter;

namespace Reporter.Dialogs
{
    /// <summary>
    /// Summary description for FolderConfigurator.
    /// </summary>
    public class FolderConfigurator : PropertyPageBase
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TabPage tabPageGeneral;
        private CommonUtils.PropertyPage.PropertyPageHeader propertyPageHeader;
        private Label lblDescription;
        private TextBox edName;
        private Label lblName;
        private TabPage tabPageSchedule;
        private CheckBox chkUseSchedule;
        private GroupBox gbSchedule;

        /// <summary>
        /// Names the folder name must not match. It is null unless the third constructor supplies
        /// it, and null skips the uniqueness check.
        /// </summary>
        private List<string> ReportNames;
        public selmcrmi.Reporting.ReportHeader CurrentFolder;
        /// <summary>
        /// A null parent marks the folder as the root node; see IsRootNode.
        /// </summary>
        public selmcrmi.Reporting.ReportHeader ParentFolder;
        private CheckBox chkIsInherited;
        private CommonUtils.Reporter.SchedulerEditor scheduler1;
        private RichTextBox edDescription;
        private CommonUtils.Reporter.EmailUsersAndGroups emailUsersAndGroups;
        /// <summary>
        /// Set to the folder's name at open time by the editing constructors and left empty when
        /// creating a folder.
        /// </summary>
        public string CurrentReportName = string.Empty;
        private bool hasChanged;
        /// <summary>
        /// The setter also enables or disables btnApply, so every handler that sets this to true
        /// makes Apply clickable.
        /// </summary>
        private bool HasChanged
        {
            get { return hasChanged; }
            set
            {
                btnApply.Enabled = value;
                hasChanged = value;
            }
        }

        private bool IsRootNode
        {
            get { return ParentFolder == null; }
        }

        private CommonUtils.UserRightsPolicy rights;
        /// <summary>
        /// A null policy means CanUpdateReports places no restriction.
        /// </summary>
        private CommonUtils.UserRightsPolicy UserRights
        {
            get { return rights; }
            set { rights = value; }
        }

        /// <summary>
        /// Builds a dialog for a new folder of folder type. It does not call PopulateUI, so the
        /// controls keep their designer defaults apart from what LoadData changes.
        /// </summary>
        public FolderConfigurator(selmcrmi.Reporting.ReportHeader parentFolder, CommonUtils.UserRightsPolicy userRights)
        {
            InitializeComponent();
            Initialize(true, null);

            // FolderConfigurator_SaveData compares this title against the resources to choose
            // which audit entry to write.
            this.Text = Properties.Resources.CreateFolder;

            ReportNames = null;
            ParentFolder = parentFolder;
            CurrentFolder = new selmcrmi.Reporting.ReportHeader(selmcrmi.FilteringConfig.ReportHeaderItemType.ihtFolder);

            UserRights = userRights;

            this.LoadData();
        }

        /// <summary>
        /// Edits an existing folder without sibling names, so IsUIValid does not check that the
        /// name is unique.
        /// </summary>
        public FolderConfigurator(selmcrmi.Reporting.ReportHeader currentFolder, selmcrmi.Reporting.ReportHeader parentFolder, CommonUtils.UserRightsPolicy userRights)
        {
            InitializeComponent();

            UserRights = userRights;

            this.Text = Properties.Resources.FolderProperties;

            this.propertyPageHeader.Title = Properties.Resources.EDIT_TITLE_FOLDER;

            ReportNames = null;
            CurrentFolder = currentFolder;
            ParentFolder = parentFolder;

            CurrentReportName = currentFolder.Name;
            this.LoadData();
            this.PopulateUI(currentFolder);
        }

        /// <summary>
        /// Edits an existing folder and checks its name against reportNames. The rights come from
        /// the framework's shared object instead of from a parameter.
        /// </summary>
        public FolderConfigurator(List<string> reportNames, selmcrmi.Reporting.ReportHeader currentFolder, selmcrmi.Reporting.ReportHeader parentFolder)
        {
            InitializeComponent();
            this.Text = Properties.Resources.FolderProperties;
            this.propertyPageHeader.Title = Properties.Resources.EDIT_TITLE_FOLDER;

            // The login user's rights, as the framework holds them.
            GfiAppFramework.IFramework framework = GfiAppFramework.ServicesManager.Instance.GetService(typeof(GfiAppFramework.IFramework)) as GfiAppFramework.IFramework;
            // If the framework service is not found, UserRights is null and the dialog stays
            // editable.
            UserRights = framework != null ? framework.GetSharedObject("loginUserRightsPolicy") as CommonUtils.UserRightsPolicy : null;

            ReportNames = reportNames;
            CurrentFolder = currentFolder;
            ParentFolder = parentFolder;

            CurrentReportName = currentFolder.Name;

            this.LoadData();
            this.PopulateUI(currentFolder);
        }

        /// <summary>
        /// A root folder has no parent to inherit a schedule from, so inheritance is cleared and
        /// locked. Otherwise the handler is run directly to apply the designer's default checked
        /// state. HasChanged is reset last because that handler sets it to true.
        /// </summary>
        private void LoadData()
        {
            if (IsRootNode)
            {
                chkIsInherited.Enabled = false;
                chkIsInherited.Checked = false;
            }
            else
            {
                this.chkIsInherited_CheckedChanged(null, null);
            }

            HasChanged = false;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Disabling a whole tab blocks every control inside it.
            tabPageGeneral.Enabled = CanUpdateReports();
            tabPageSchedule.Enabled = CanUpdateReports();
        }

        /// <summary>
        /// A non-zero RPatternType means the folder has a schedule. The inheritance box is checked
        /// only when the folder has a ParentItemID and its schedule is marked inherited. Setting
        /// the checkboxes fires their handlers, which mark the dialog dirty, so the flag is cleared
        /// at the end.
        /// </summary>
        private void PopulateUI(selmcrmi.Reporting.ReportHeader currentFolder)
        {
            this.edName.Text = currentFolder.Name;
            this.edDescription.Text = currentFolder.Description;

            if (currentFolder.ScheduleInfo.RPatternType != 0)
            {
                // This runs before chkUseSchedule is set, so an inherited schedule first forces
                // scheduling on and loads RealScheduleInfo through the checkbox handler.
                chkIsInherited.Checked = (currentFolder.ParentItemID != null) && currentFolder.ScheduleInfo.IsInherited;
                chkUseSchedule.Checked = true;
                scheduler1.PopulateUI(currentFolder.RealScheduleInfo);
                if (currentFolder.RealScheduleInfo != null)
                {
                    emailUsersAndGroups.SendByEmail = currentFolder.RealScheduleInfo.SendByEmail;
                    // The recipient lists are cleared before AddRange so that they are replaced
                    // rather than appended to.
                    emailUsersAndGroups.UserIds.Clear();
                    emailUsersAndGroups.UserIds.AddRange(currentFolder.RealScheduleInfo.EmailUsers);
                    emailUsersAndGroups.GroupIds.Clear();
                    emailUsersAndGroups.GroupIds.AddRange(currentFolder.RealScheduleInfo.EmailGroups);
                }
            }
            else
            {
                chkIsInherited.Checked = (currentFolder.ParentItemID != null) && currentFolder.ScheduleInfo.IsInherited;
                chkUseSchedule.Checked = false;
            }

            this.HasChanged = false;
        }

        /// <summary>
        /// The name is trimmed before both checks. An empty name shows a stop message, and an
        /// exact, case-sensitive match in ReportNames shows a warning. Because &amp;&amp;
        /// short-circuits, a failure stops later validators from running. For example, an empty
        /// name means scheduler1.IsUIValid is never called, so only one message appears.
        /// </summary>
        private bool IsUIValid()
        {
            bool retVal = true;

            string name = edName.Text.Trim();

            if (name.Length == 0)
            {
                MsgBox.Show(this, Properties.Resources.MustEnterFolderName, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                this.edName.Focus();
                retVal = false;
            }
            else if ((ReportNames != null) && (ReportNames.IndexOf(name) != -1))
            {
                MsgBox.Show(this, Properties.Resources.NameMustBeUnique, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                this.edName.Focus();
                this.edName.SelectAll();
                retVal = false;
            }

            // The scheduler is validated even when scheduling is unchecked, while the recipients
            // are validated only when it is checked.
            retVal = retVal && this.scheduler1.IsUIValid();
            if (this.chkUseSchedule.Checked)
            {
                retVal = retVal && this.emailUsersAndGroups.IsUIValid();
            }

            return retVal;
        }

        /// <summary>
        /// The name is stored untrimmed, even though validation trimmed it. When scheduling is on,
        /// ScheduleInfo is replaced by the object that scheduler1.GetSchedule returns, and its
        /// inheritance and email fields are then set from the controls.
        /// </summary>
        private void CollectData()
        {
            CurrentFolder.Name = this.edName.Text;
            CurrentFolder.Description = this.edDescription.Text;
            if (chkUseSchedule.Checked)
            {
                CurrentFolder.ScheduleInfo = scheduler1.GetSchedule();
                CurrentFolder.ScheduleInfo.IsInherited = chkIsInherited.Checked;
                CurrentFolder.ScheduleInfo.SendByEmail = emailUsersAndGroups.SendByEmail;
                CurrentFolder.ScheduleInfo.EmailUsers = emailUsersAndGroups.UserIds;
                CurrentFolder.ScheduleInfo.EmailGroups = emailUsersAndGroups.GroupIds;
            }
            else
            {
                // The pattern type and the inheritance, which keeps the schedule on, are cleared.
                // The other schedule fields keep their previous values.
                CurrentFolder.ScheduleInfo.RPatternType = 0;
                CurrentFolder.ScheduleInfo.IsInherited = chkIsInherited.Checked;
            }
        }
        #region WindowsControlsEvent

        private void FolderConfigurator_Load(object sender, System.EventArgs e)
        {
            this.ActiveControl = this.edName;
            // This aligns the schedule controls' enabled state with the checkbox once the form is
            // shown. That is no edit, so the dirty flag is cleared again.
            this.chkUseSchedule_CheckedChanged(null, null);
            this.HasChanged = false;
        }

        /// <summary>
        /// The schedule group and the recipient editor follow the checkbox. An inherited schedule
        /// overrides this and locks both of them together with the checkbox and the scheduler.
        /// </summary>
        private void chkUseSchedule_CheckedChanged(object sender, EventArgs e)
        {
            this.gbSchedule.Enabled = this.chkUseSchedule.Checked;
            this.emailUsersAndGroups.Enabled = this.chkUseSchedule.Checked;

            if (this.chkIsInherited.Checked)
            {
                this.chkUseSchedule.Enabled = !this.chkIsInherited.Checked;
                this.gbSchedule.Enabled = !this.chkIsInherited.Checked;
                this.scheduler1.Enabled = !this.chkIsInherited.Checked;
                this.emailUsersAndGroups.Enabled = !this.chkIsInherited.Checked;
            }

            this.HasChanged = true;

        }

        #endregion MainInterfaceEvents

        #region DataEvents

        private void edName_TextChanged(object sender, EventArgs e)
        {
            this.HasChanged = true;
        }

        private void edDescription_TextChanged(object sender, EventArgs e)
        {
            this.HasChanged = true;
        }

        #endregion DataEvents
        /// <summary>
        /// Checking inheritance forces chkUseSchedule on, which runs its own handler, and shows the
        /// inherited RealScheduleInfo when there is one. Unchecking leaves chkUseSchedule as it is
        /// and only unlocks the controls. Exceptions are logged and not rethrown.
        /// </summary>
        private void chkIsInherited_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (this.chkIsInherited.Checked)
                {
                    this.chkUseSchedule.Checked = true;
                    if (CurrentFolder.RealScheduleInfo != null)
                    {
                        scheduler1.PopulateUI(CurrentFolder.RealScheduleInfo);
                    }
                }

                this.chkUseSchedule.Enabled = !this.chkIsInherited.Checked;
                this.gbSchedule.Enabled = !this.chkIsInherited.Checked;
                this.scheduler1.Enabled = !this.chkIsInherited.Checked;
                this.emailUsersAndGroups.Enabled = !this.chkIsInherited.Checked;

                this.HasChanged = true;
            }
            catch (Exception ex)
            {
                LANDETROLog.LogException(ex);
            }

        }
        #region ControlsEvents
        /// <summary>
        /// A change inside the scheduler editor marks the dialog dirty.
        /// </summary>
        private void scheduler1_OnChange()
        {
            this.HasChanged = true;
        }

        /// <summary>
        /// A change inside the recipient editor marks the dialog dirty.
        /// </summary>
        private void emailUsersAndGroups_OnChange()
        {
            this.HasChanged = true;
        }
        #endregion ControlsEvents
        #region PropertyPageEvents

        /// <summary>
        /// Copies the controls into CurrentFolder, clears the dirty flag and writes an audit entry
        /// chosen by the dialog title. The create title logs with a first argument of 3, the
        /// properties title logs with 5, and any other title only writes a warning. Exceptions are
        /// logged and not passed on to the caller.
        /// </summary>
        private void FolderConfigurator_SaveData(bool isNew, PropertyPageBase sender)
        {
            try
            {
                CollectData();
                this.HasChanged = false;
                //audit this is a create operation
                if (this.Text == global::Reporter.Properties.Resources.CreateFolder)
                {
                    EventsManagerAudit.Audit.LogInfoDB(3, "Reporting - Created Folder: " + edName.Text);
                }
                //audit this is an update (properties) operation
                else if (this.Text == global::Reporter.Properties.Resources.FolderProperties)
                {
                    EventsManagerAudit.Audit.LogInfoDB(5, "Reporting - Edit Folder Properties: " + edName.Text);
                }
                else
                {
                    LANDETROLog.LogWarning("Unexpected operation at Audit operation from Reporting: " + this.Text);
                }

            }
            catch (Exception ex)
            {
                LANDETROLog.LogException(ex);

            }

        }

        /// <summary>
        /// IsUIValid shows its own messages and moves focus, so this handler only passes on the
        /// result.
        /// </summary>
        private bool FolderConfigurator_ValidateData()
        {
            return IsUIValid();
        }
        #endregion  PropertyPageEvents

        #region Security

        private bool CanUpdateReports()
        {
            // Both low bits of the policy value must be set. For example, 3 or 7 allows editing,
            // while 1 or 2 does not. Without a policy the dialog stays editable.
            if (UserRights != null && ((int)UserRights.GetRightPolicy("Reporting.ReportOperations") & 3) != 3)
                return false;

            return true;
        }
        #endregion

        /// <summary>
        /// Disposes the designer's component container before the base class cleans up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Builds the tabs and controls and wires every handler in this class. chkIsInherited
        /// starts checked here, and LoadData relies on that default.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FolderConfigurator));
            this.tabPageGeneral = new System.Windows.Forms.TabPage();
            this.edDescription = new System.Windows.Forms.RichTextBox();
            this.lblDescription = new System.Windows.Forms.Label();
            this.edName = new System.Windows.Forms.TextBox();
            this.lblName = new System.Windows.Forms.Label();
            this.propertyPageHeader = new CommonUtils.PropertyPage.PropertyPageHeader();
            this.tabPageSchedule = new System.Windows.Forms.TabPage();
            this.chkIsInherited = new System.Windows.Forms.CheckBox();
            this.gbSchedule = new System.Windows.Forms.GroupBox();
            this.emailUsersAndGroups = new CommonUtils.Reporter.EmailUsersAndGroups();
            this.scheduler1 = new CommonUtils.Reporter.SchedulerEditor();
            this.chkUseSchedule = new System.Windows.Forms.CheckBox();
            this.tabProperties.SuspendLayout();
            this.tabPageGeneral.SuspendLayout();
            this.tabPageSchedule.SuspendLayout();
            this.gbSchedule.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabProperties
            // 
            this.tabProperties.Controls.Add(this.tabPageGeneral);
            this.tabProperties.Controls.Add(this.tabPageSchedule);
            resources.ApplyResources(this.tabProperties, "tabProperties");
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
            this.propertyPageHeader.Image = global::Reporter.Properties.Resources.folder;
            this.propertyPageHeader.Name = "propertyPageHeader";
            this.propertyPageHeader.TabStop = false;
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
            resources.ApplyResources(this.gbSchedule, "gbSchedule");
            this.gbSchedule.Controls.Add(this.emailUsersAndGroups);
            this.gbSchedule.Controls.Add(this.scheduler1);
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
            // FolderConfigurator
            // 
            this.AcceptButton = this.OK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.Cancel;
            this.Name = "FolderConfigurator";
            this.ShowIcon = false;
            this.SaveData += new CommonUtils.PropertyPage.PropertyPageBase.SaveDataDelegate(this.FolderConfigurator_SaveData);
            this.ValidateData += new CommonUtils.PropertyPage.PropertyPageBase.ValidateDataDelegate(this.FolderConfigurator_ValidateData);
            this.Load += new System.EventHandler(this.FolderConfigurator_Load);
            this.tabProperties.ResumeLayout(false);
            this.tabPageGeneral.ResumeLayout(false);
            this.tabPageGeneral.PerformLayout();
            this.tabPageSchedule.ResumeLayout(false);
            this.tabPageSchedule.PerformLayout();
            this.gbSchedule.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
