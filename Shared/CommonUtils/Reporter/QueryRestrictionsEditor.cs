using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using selmcrmi.FilteringConfig;

namespace CommonUtils.Reporter
{
    /// <summary>
    /// Edits the conditions events must meet: lines of an events column, an operator and a value.
    /// </summary>
    public class QueryRestrictionsEditor : UserControl
    {
        public event EventHandler DataChanged;

        /// <summary>
        /// The question asked when no condition is defined.
        /// </summary>
        public string ValidateConditionsMessage { get; set; }

        /// <summary>
        /// Every add or remove sets this. Setting ConditionsList does not, and only the caller
        /// clears it.
        /// </summary>
        public bool IsChanged { get; set; }

        private List<Filtering.FilterLine> conditions = new List<Filtering.FilterLine>();
        private readonly ListBox lstConditions = new ListBox { Name = "lstConditions", Location = new Point(4, 4), Size = new Size(420, 120) };
        private readonly ComboBox cbField = new ComboBox { Name = "cbField", Location = new Point(4, 132), Width = 160, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly ComboBox cbOperator = new ComboBox { Name = "cbOperator", Location = new Point(170, 132), Width = 80, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly TextBox txtValue = new TextBox { Name = "txtValue", Location = new Point(256, 132), Width = 168 };
        private readonly Button btnAdd = new Button { Name = "btnAdd", Text = "Add", Location = new Point(430, 130), Width = 70 };
        private readonly Button btnRemove = new Button { Name = "btnRemove", Text = "Remove", Location = new Point(430, 4), Width = 70 };

        public QueryRestrictionsEditor()
        {
            cbOperator.Items.AddRange(new object[] { "=", "<>", "<", ">", "contains" });
            // Starts on "=", so a new condition always has an operator.
            cbOperator.SelectedIndex = 0;
            // The fields are the events table's columns as they are when the editor is built.
            // Reading them opens the database and creates the table if it is missing.
            cbField.Items.AddRange(DLibConnector.DLibAPI.GetActiveDB(DLibConnector.DBaseConnections.ActiveConnId).GetTable("events").Info.Columns.Select(c => (object)c.Name).ToArray());
            Controls.AddRange(new Control[] { lstConditions, cbField, cbOperator, txtValue, btnAdd, btnRemove });
            btnAdd.Click += (sender, e) =>
            {
                // Add does nothing until a field is chosen. The value may be empty.
                if (cbField.SelectedItem != null)
                {
                    conditions.Add(new Filtering.FilterLine { Field = (string)cbField.SelectedItem, Operator = (string)cbOperator.SelectedItem, Value = txtValue.Text });
                    Changed();
                }
            };
            btnRemove.Click += (sender, e) =>
            {
                if (lstConditions.SelectedIndex >= 0)
                {
                    // The list's indexes match the conditions' indexes, because ShowConditions
                    // rebuilds the list in the same order.
                    conditions.RemoveAt(lstConditions.SelectedIndex);
                    Changed();
                }
            };
        }

        public List<Filtering.FilterLine> ConditionsList
        {
            get { return conditions; }
            set
            {
                // The given list is kept, not copied, so adds and removes change the caller's
                // list. A null list throws in ShowConditions.
                conditions = value;
                ShowConditions();
            }
        }

        /// <summary>
        /// Without conditions the user confirms that every event is taken.
        /// </summary>
        public bool IsUIValid()
        {
            // The question is only asked when there are no conditions.
            return conditions.Count > 0
                || MsgBox.Show(this, ValidateConditionsMessage, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }

        private void Changed()
        {
            ShowConditions();
            IsChanged = true;
            if (DataChanged != null)
            {
                DataChanged(this, EventArgs.Empty);
            }
        }

        private void ShowConditions()
        {
            lstConditions.Items.Clear();
            lstConditions.Items.AddRange(conditions.Select(c => (object)c.ToString()).ToArray());
        }
    }
}
