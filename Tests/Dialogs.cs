using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Tests
{
    /// <summary>
    /// Drives a dialog as a user would: its controls by name, its buttons, and the dialogs and
    /// message boxes they open (answered by the test, their texts kept).
    /// </summary>
    public static class Dialogs
    {
        public static T Control<T>(object owner, string name)
        {
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (field != null)
                {
                    return (T)field.GetValue(owner);
                }
            }
            throw new ArgumentException(name);
        }

        /// <summary>
        /// Calls one of the form's event handlers, as its control would.
        /// </summary>
        public static void Raise(Form form, string handler, object sender, EventArgs e)
        {
            form.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new[] { sender, e });
        }

        /// <summary>
        /// Clicks the button; message boxes it shows are answered with the given button text (OK
        /// where there is none), and each other dialog it opens goes to the next handler. Returns
        /// the texts of the message boxes.
        /// </summary>
        public static List<string> Click(Form form, string button, string answer = "OK", params Action<Form>[] handlers)
        {
            Button control = Control<Button>(form, button);
            Show(control);
            return Run(() => control.PerformClick(), answer, handlers);
        }

        /// <summary>
        /// Brings the tab page holding the control to the front, as a user does before using it.
        /// </summary>
        public static void Show(Control control)
        {
            for (Control page = control; page != null; page = page.Parent)
            {
                if (page is TabPage)
                {
                    ((TabControl)page.Parent).SelectedTab = (TabPage)page;
                }
            }
        }

        public static List<string> Run(Action action, string answer = "OK", params Action<Form>[] handlers)
        {
            List<string> boxes = new List<string>();
            HashSet<Form> seen = new HashSet<Form>(Application.OpenForms.Cast<Form>());
            Queue<Action<Form>> next = new Queue<Action<Form>>(handlers);
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (sender, e) =>
            {
                foreach (Form opened in Application.OpenForms.Cast<Form>().Where(f => f.Visible && !seen.Contains(f)).ToList())
                {
                    seen.Add(opened);
                    if (opened.GetType().Name == "MessageBoxForm")
                    {
                        FieldInfo text = opened.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                        boxes.Add(text != null ? (string)text.GetValue(opened) : opened.Text);
                        Button reply = opened.Controls.OfType<Button>().FirstOrDefault(b => b.Text == answer);
                        if (reply != null)
                        {
                            reply.PerformClick();
                        }
                        else
                        {
                            opened.Close();
                        }
                    }
                    else if (next.Count > 0)
                    {
                        next.Dequeue()(opened);
                    }
                }
            };
            timer.Start();
            action();
            timer.Stop();
            Application.DoEvents();
            return boxes;
        }
    }
}
