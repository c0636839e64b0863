using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Tests
{
    /// <summary>
    /// Drives a dialog as a user would: its controls by name, its buttons, and the message
    /// boxes it shows (closed by the test, their texts kept).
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
        /// Clicks the button and closes the message boxes it shows; returns their texts.
        /// </summary>
        public static List<string> Click(Form form, string button)
        {
            List<string> boxes = new List<string>();
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (sender, e) =>
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                {
                    FieldInfo text = box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                    boxes.Add(text != null ? (string)text.GetValue(box) : box.Text);
                    box.Close();
                }
            };
            timer.Start();
            Control<Button>(form, button).PerformClick();
            timer.Stop();
            Application.DoEvents();
            return boxes;
        }
    }
}
