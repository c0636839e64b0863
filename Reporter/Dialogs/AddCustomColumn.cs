using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CommonUtils;
using selmcrmi.Reporting;

namespace Reporter.Dialogs
{
    /// <summary>
    /// Makes a column of events columns and fixed texts, or edits one in place.
    /// </summary>
    public class AddCustomColumn : Form
    {
        /// <summary>
        /// The report's full column list, used only to keep column names unique.
        /// </summary>
        private readonly List<ReportColumn> columns;
        /// <summary>
        /// Working copy of the definitions. CurrentColumn is changed only in Save, so Cancel leaves
        /// it as it was.
        /// </summary>
        private readonly List<ColumnDefinition> definitions = new List<ColumnDefinition>();
        /// <summary>
        /// Same order as the items of cbField, so one SelectedIndex indexes both.
        /// </summary>
        private readonly List<DLibCommon.ColumnInfo> fields;

        private readonly Label lblName = new Label { Text = "Name:", Location = new Point(8, 11), Width = 60 };
        private readonly TextBox edName = new TextBox { Name = "edName", Location = new Point(72, 8), Width = 300 };
        private readonly CheckBox chkVisible = new CheckBox { Name = "chkVisible", Text = "Visible", Location = new Point(72, 34), Checked = true };
        private readonly CheckBox chkGroup = new CheckBox { Name = "chkGroup", Text = "Group by this column", Location = new Point(180, 34), Width = 192 };
        private readonly ListBox lstDefinitions = new ListBox { Name = "lstDefinitions", Location = new Point(8, 62), Size = new Size(364, 120) };
        private readonly ComboBox cbField = new ComboBox { Name = "cbField", Location = new Point(8, 190), Width = 250, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly Button btnAddField = new Button { Name = "btnAddField", Text = "Add field", Location = new Point(264, 189), Width = 108 };
        private readonly TextBox txtFixedValue = new TextBox { Name = "txtFixedValue", Location = new Point(8, 220), Width = 250 };
        private readonly Button btnAddFixedValue = new Button { Name = "btnAddFixedValue", Text = "Add fixed value", Location = new Point(264, 219), Width = 108 };
        private readonly Button btnRemoveDefinition = new Button { Name = "btnRemoveDefinition", Text = "Remove", Location = new Point(8, 252), Width = 80 };
        private readonly Button btnOK = new Button { Name = "btnOK", Text = "OK", Location = new Point(216, 286) };
        /// <summary>
        /// Only Cancel closes the dialog by itself. OK runs Save, which closes it only when every
        /// check passes.
        /// </summary>
        private readonly Button btnCancel = new Button { Name = "btnCancel", Text = "Cancel", Location = new Point(297, 286), DialogResult = DialogResult.Cancel };

        /// <summary>
        /// A new column; CurrentColumn holds it after OK.
        /// </summary>
        public AddCustomColumn(List<ReportColumn> columns)
            : this(new ReportColumn { IsVisible = true }, columns)
        {
            Text = "Add Custom Column";
        }

        /// <summary>
        /// Edits the column; OK writes the changes into it.
        /// </summary>
        public AddCustomColumn(ReportColumn column, List<ReportColumn> columns)
        {
            CurrentColumn = column;
            this.columns = columns;
            ClientSize = new Size(380, 318);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            Controls.AddRange(new Control[] { lblName, edName, chkVisible, chkGroup, lstDefinitions, cbField, btnAddField, txtFixedValue, btnAddFixedValue, btnRemoveDefinition, btnOK, btnCancel });
            fields = DLibConnector.DLibAPI.GetActiveDB(DLibConnector.DBaseConnections.ActiveConnId).GetTable("events").Info.Columns;
            cbField.Items.AddRange(fields.Select(f => (object)f.Name).ToArray());

            edName.Text = column.Name;
            chkVisible.Checked = column.IsVisible;
            chkGroup.Checked = column.IsGroup;
            // These are new objects, so adding or removing definitions does not touch the column
            // before OK.
            definitions.AddRange(column.Definitions.Select(d => new ColumnDefinition(d.Name, d.NameType)));
            ShowDefinitions();

            btnAddField.Click += (sender, e) => AddField();
            btnAddFixedValue.Click += (sender, e) => AddFixedValue();
            btnRemoveDefinition.Click += (sender, e) =>
            {
                if (lstDefinitions.SelectedIndex >= 0)
                {
                    // ShowDefinitions rebuilds the list box from definitions in the same order, so
                    // the selected index matches.
                    definitions.RemoveAt(lstDefinitions.SelectedIndex);
                    ShowDefinitions();
                }
            };
            btnOK.Click += (sender, e) => Save();
        }

        public ReportColumn CurrentColumn { get; private set; }

        private void AddField()
        {
            if (cbField.SelectedIndex < 0)
            {
                MsgBox.Show(this, Properties.Resources.MustEnterFieldName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }
            DLibCommon.ColumnInfo field = fields[cbField.SelectedIndex];
            // A flat column is stored as ntpFlat, any other as ntpFixed.
            definitions.Add(new ColumnDefinition(field.Name, field.IsFlat ? NameMapPingType.ntpFlat : NameMapPingType.ntpFixed));
            ShowDefinitions();
        }

        private void AddFixedValue()
        {
            if (txtFixedValue.Text.Length == 0)
            {
                MsgBox.Show(this, Properties.Resources.MustEnterFixedValue + " " + edName.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }
            // Fixed text is stored as ntpUds. ShowDefinitions puts it in quotes to tell it apart
            // from a field name.
            definitions.Add(new ColumnDefinition(txtFixedValue.Text, NameMapPingType.ntpUds));
            txtFixedValue.Clear();
            ShowDefinitions();
        }

        private void Save()
        {
            string name = edName.Text.Trim();
            if (name.Length == 0)
            {
                MsgBox.Show(this, Properties.Resources.MustEnterColumnName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }
            // The trimmed name is compared exactly and case-sensitively with the other columns'
            // names. The edited column is skipped by reference, so keeping its own name passes.
            if (columns.Any(c => c != CurrentColumn && c.Name == name))
            {
                MsgBox.Show(this, Properties.Resources.NameMustBeUnique, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }
            if (definitions.Count == 0)
            {
                MsgBox.Show(this, Properties.Resources.MustEnterFieldName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }
            CurrentColumn.Name = name;
            CurrentColumn.IsVisible = chkVisible.Checked;
            CurrentColumn.IsGroup = chkGroup.Checked;
            // A new list, so the column does not share it with this dialog.
            CurrentColumn.Definitions = new List<ColumnDefinition>(definitions);
            // When shown modally, setting DialogResult closes the dialog with OK.
            DialogResult = DialogResult.OK;
        }

        private void ShowDefinitions()
        {
            lstDefinitions.Items.Clear();
            lstDefinitions.Items.AddRange(definitions.Select(d => (object)(d.NameType == NameMapPingType.ntpUds ? "\"" + d.Name + "\"" : d.Name)).ToArray());
        }
    }
}
