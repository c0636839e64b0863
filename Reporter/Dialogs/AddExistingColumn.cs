using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using selmcrmi.Reporting;

namespace Reporter.Dialogs
{
    /// <summary>
    /// Picks columns of the events table that the report does not show yet.
    /// </summary>
    public class AddExistingColumn : Form
    {
        private readonly CheckedListBox lstColumns = new CheckedListBox { Name = "lstColumns", Location = new Point(8, 8), Size = new Size(280, 300), CheckOnClick = true };
        private readonly Button btnOK = new Button { Name = "btnOK", Text = "OK", Location = new Point(132, 316), DialogResult = DialogResult.OK };
        private readonly Button btnCancel = new Button { Name = "btnCancel", Text = "Cancel", Location = new Point(213, 316), DialogResult = DialogResult.Cancel };

        public AddExistingColumn(List<ReportColumn> columns)
        {
            Text = "Add Existing Column";
            ClientSize = new Size(296, 348);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            Controls.AddRange(new Control[] { lstColumns, btnOK, btnCancel });
            // Only simple columns hide a field, matched by the name of their first definition. A
            // custom column that uses a field leaves that field on offer.
            HashSet<string> shown = new HashSet<string>(columns.Where(c => c.IsSimpleColumn()).Select(c => c.Definitions[0].Name));
            lstColumns.Items.AddRange(DLibConnector.DLibAPI.GetActiveDB(DLibConnector.DBaseConnections.ActiveConnId).GetTable("events").Info.Columns
                .Where(c => !shown.Contains(c.Name)).Select(c => (object)c.Name).ToArray());
        }

        public List<string> SelectedColumns
        {
            // Items are added as strings, so the cast holds. If nothing is ticked, the list is
            // empty.
            get { return lstColumns.CheckedItems.Cast<string>().ToList(); }
        }
    }
}
