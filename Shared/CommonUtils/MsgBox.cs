using System.Windows.Forms;

namespace CommonUtils
{
    /// <summary>
    /// The program's message box, captioned with the owner's title.
    /// </summary>
    public static class MsgBox
    {
        public static DialogResult Show(IWin32Window owner, string text, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            Control control = owner as Control;
            string caption = control != null && control.FindForm() != null ? control.FindForm().Text : Application.ProductName;
            return MessageBox.Show(owner, text, caption, buttons, icon);
        }

        public static DialogResult Show(string text, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(text, Application.ProductName, buttons, icon);
        }
    }
}
