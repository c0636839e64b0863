using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;

namespace CommonUtils.Reporter
{
    /// <summary>
    /// Whether a report is e-mailed, and to which of the program's users and groups
    /// (EmailRecipients.xml in the data folder).
    /// </summary>
    public class EmailUsersAndGroups : UserControl
    {
        public delegate void OnChangeDelegate();
        public event OnChangeDelegate OnChange;

        /// <summary>
        /// The ids checked in the lists. ShowRecipients sets the check marks from these lists, and
        /// each check or uncheck by the user adds or removes an id here.
        /// </summary>
        public readonly List<int> UserIds = new List<int>();
        public readonly List<int> GroupIds = new List<int>();

        private readonly CheckBox chkSendByEmail = new CheckBox { Name = "chkSendByEmail", Text = "Send by e-mail to:", Location = new Point(4, 4), Width = 200 };
        private readonly CheckedListBox lstUsers = new CheckedListBox { Name = "lstUsers", Location = new Point(4, 30), Size = new Size(170, 80), CheckOnClick = true };
        private readonly CheckedListBox lstGroups = new CheckedListBox { Name = "lstGroups", Location = new Point(180, 30), Size = new Size(170, 80), CheckOnClick = true };
        /// <summary>
        /// True while ShowRecipients sets the check marks, so that Check does not take them as the
        /// user's edits and does not raise OnChange.
        /// </summary>
        private bool showing;

        public EmailUsersAndGroups()
        {
            Controls.AddRange(new Control[] { chkSendByEmail, lstUsers, lstGroups });
            // The file is read once, when the control is built. If it is missing or is not XML,
            // the constructor throws.
            XElement recipients = XDocument.Load(Path.Combine(new selmcrmi.GlobalConfig().DataFolder, "EmailRecipients.xml")).Root;
            lstUsers.Items.AddRange(recipients.Elements("user").Select(e => new Recipient(e)).ToArray());
            lstGroups.Items.AddRange(recipients.Elements("group").Select(e => new Recipient(e)).ToArray());
            chkSendByEmail.CheckedChanged += (sender, e) => { ShowRecipients(); Changed(); };
            lstUsers.ItemCheck += (sender, e) => Check(UserIds, lstUsers, e);
            lstGroups.ItemCheck += (sender, e) => Check(GroupIds, lstGroups, e);
            ShowRecipients();
        }

        public bool SendByEmail
        {
            get { return chkSendByEmail.Checked; }
            set { chkSendByEmail.Checked = value; }
        }

        /// <summary>
        /// E-mail needs at least one user or group.
        /// </summary>
        public bool IsUIValid()
        {
            if (SendByEmail && UserIds.Count == 0 && GroupIds.Count == 0)
            {
                MsgBox.Show(this, "Please select at least one user or group to e-mail the report to.", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            return true;
        }

        /// <summary>
        /// The lists show the ids the dialog put in UserIds and GroupIds.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            ShowRecipients();
        }

        private void ShowRecipients()
        {
            showing = true;
            foreach (var pair in new[] { Tuple.Create(lstUsers, UserIds), Tuple.Create(lstGroups, GroupIds) })
            {
                // The lists are only enabled while e-mail is chosen. Turning e-mail off keeps the
                // ids.
                pair.Item1.Enabled = SendByEmail;
                for (int i = 0; i < pair.Item1.Items.Count; i++)
                {
                    pair.Item1.SetItemChecked(i, pair.Item2.Contains(((Recipient)pair.Item1.Items[i]).Id));
                }
            }
            showing = false;
        }

        private void Check(List<int> ids, CheckedListBox list, ItemCheckEventArgs e)
        {
            if (showing)
            {
                return;
            }
            // ItemCheck fires before the mark changes, so e.NewValue is the state the item is
            // about to take.
            int id = ((Recipient)list.Items[e.Index]).Id;
            // Removing the id first means it is never held twice, whatever the new state is.
            ids.Remove(id);
            if (e.NewValue == CheckState.Checked)
            {
                ids.Add(id);
            }
            Changed();
        }

        private void Changed()
        {
            if (OnChange != null)
            {
                OnChange();
            }
        }

        private class Recipient
        {
            public readonly int Id;
            private readonly string name;

            public Recipient(XElement element)
            {
                // The cast throws when the id attribute is missing or is not an integer. A missing
                // name gives null.
                Id = (int)element.Attribute("id");
                name = (string)element.Attribute("name");
            }

            /// <summary>
            /// The list box shows this text.
            /// </summary>
            public override string ToString()
            {
                return name;
            }
        }
    }
}
