/*
 * A control that edits one schedule with a pattern list, a time picker, a day-of-month box and
 * seven weekday boxes. PopulateUI loads a ScheduleInfo into these inputs, and GetSchedule builds a
 * new one from them; IsUIValid checks a weekly choice first. Each input change goes through
 * Changed, which updates which inputs show and raises OnChange.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using selmcrmi.Reporting;

namespace CommonUtils.Reporter
{
    /// <summary>
    /// Edits a schedule: daily, weekly on chosen days, or monthly on a day, at a time of day.
    /// </summary>
    public class SchedulerEditor : UserControl
    {
        /// <summary>
        /// Raised after any input changes, including each value that PopulateUI sets.
        /// </summary>
        public delegate void OnChangeDelegate();
        public event OnChangeDelegate OnChange;

        private readonly ComboBox cbPattern = new ComboBox { Name = "cbPattern", Location = new Point(4, 4), Width = 110, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly DateTimePicker dtTime = new DateTimePicker { Name = "dtTime", Location = new Point(120, 4), Width = 90, Format = DateTimePickerFormat.Custom, CustomFormat = "HH:mm", ShowUpDown = true, Value = DateTime.Today.AddHours(8) };
        private readonly NumericUpDown nudDayOfMonth = new NumericUpDown { Name = "nudDayOfMonth", Location = new Point(216, 4), Width = 50, Minimum = 1, Maximum = 31, Value = 1 };
        private readonly CheckBox[] chkDays = new CheckBox[7];

        public SchedulerEditor()
        {
            cbPattern.Items.AddRange(new object[] { "Daily", "Weekly", "Monthly" });
            // Set before the handlers are attached, so building the control raises no OnChange.
            cbPattern.SelectedIndex = 0;
            Controls.AddRange(new Control[] { cbPattern, dtTime, nudDayOfMonth });
            for (int i = 0; i < 7; i++)
            {
                // i = 0..5 gives Monday..Saturday, and i = 6 gives 7 % 7 = 0, which is Sunday; Tag
                // keeps the day for reading back.
                DayOfWeek day = (DayOfWeek)((i + 1) % 7);
                chkDays[i] = new CheckBox { Name = "chk" + day, Text = day.ToString().Substring(0, 3), Tag = day, Location = new Point(4 + i * 52, 32), Width = 50 };
                chkDays[i].CheckedChanged += Changed;
                Controls.Add(chkDays[i]);
            }
            cbPattern.SelectedIndexChanged += Changed;
            dtTime.ValueChanged += Changed;
            nudDayOfMonth.ValueChanged += Changed;
            ShowPattern();
        }

        private RecurrancePatternType Pattern
        {
            // Index i gives the pattern of value i + 1, so the item order must follow the pattern
            // values: Weekly at index 1 gives 2.
            get { return (RecurrancePatternType)(cbPattern.SelectedIndex + 1); }
        }

        /// <summary>
        /// Shows the schedule; null shows a daily schedule at 08:00.
        /// </summary>
        public void PopulateUI(ScheduleInfo schedule)
        {
            if (schedule == null)
            {
                schedule = new ScheduleInfo { RPatternType = RecurrancePatternType.rptDaily };
            }
            // rptNone has no item and shows as Daily; any other value v selects index v - 1.
            cbPattern.SelectedIndex = schedule.RPatternType == RecurrancePatternType.rptNone ? 0 : (int)schedule.RPatternType - 1;
            dtTime.Value = DateTime.Today.Add(schedule.StartTime.TimeOfDay);
            // Clamped because the box rejects values outside 1..31: 0 shows as 1, and 40 shows as
            // 31.
            nudDayOfMonth.Value = Math.Max(1, Math.Min(31, schedule.DayOfMonth));
            foreach (CheckBox chk in chkDays)
            {
                chk.Checked = schedule.WeekDays.Contains((DayOfWeek)chk.Tag);
            }
        }

        public ScheduleInfo GetSchedule()
        {
            // Only the picker's time of day is kept, on today's date; weekdays are read only for
            // Weekly, and otherwise the list is empty.
            return new ScheduleInfo
            {
                RPatternType = Pattern,
                StartTime = DateTime.Today.Add(dtTime.Value.TimeOfDay),
                DayOfMonth = (int)nudDayOfMonth.Value,
                WeekDays = Pattern == RecurrancePatternType.rptWeekly ? chkDays.Where(c => c.Checked).Select(c => (DayOfWeek)c.Tag).ToList() : new System.Collections.Generic.List<DayOfWeek>()
            };
        }

        /// <summary>
        /// A weekly schedule needs at least one day.
        /// </summary>
        public bool IsUIValid()
        {
            if (Pattern == RecurrancePatternType.rptWeekly && !chkDays.Any(c => c.Checked))
            {
                MsgBox.Show(this, "Please select at least one day of the week for the schedule.", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            return true;
        }

        private void Changed(object sender, EventArgs e)
        {
            ShowPattern();
            if (OnChange != null)
            {
                OnChange();
            }
        }

        private void ShowPattern()
        {
            // Daily shows neither the day box nor the weekday boxes.
            nudDayOfMonth.Visible = Pattern == RecurrancePatternType.rptMonthly;
            foreach (CheckBox chk in chkDays)
            {
                chk.Visible = Pattern == RecurrancePatternType.rptWeekly;
            }
        }
    }
}
