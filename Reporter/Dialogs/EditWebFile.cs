using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Reporter.Dialogs
{
    /// <summary>
    /// Edits a report template file; Save writes it back.
    /// </summary>
    public class EditWebFile : Form
    {
        private readonly string path;
        private readonly TextBox txtContent = new TextBox { Name = "txtContent", Location = new Point(8, 8), Size = new Size(584, 400), Multiline = true, ScrollBars = ScrollBars.Both, WordWrap = false, AcceptsReturn = true, AcceptsTab = true };
        /// <summary>
        /// No DialogResult is set here, so the dialog reports OK only after the write succeeds.
        /// </summary>
        private readonly Button btnSave = new Button { Name = "btnSave", Text = "Save", Location = new Point(436, 416) };
        private readonly Button btnCancel = new Button { Name = "btnCancel", Text = "Cancel", Location = new Point(517, 416), DialogResult = DialogResult.Cancel };

        public EditWebFile(string path)
        {
            this.path = path;
            Text = path;
            ClientSize = new Size(600, 448);
            StartPosition = FormStartPosition.CenterParent;
            CancelButton = btnCancel;
            Controls.AddRange(new Control[] { txtContent, btnSave, btnCancel });
            // The whole file is read while the dialog is built. A missing or unreadable file
            // throws before the dialog is shown.
            txtContent.Text = File.ReadAllText(path);
            btnSave.Click += (sender, e) =>
            {
                // Replaces the whole file with the edited text.
                File.WriteAllText(path, txtContent.Text);
                DialogResult = DialogResult.OK;
            };
        }
    }
}
