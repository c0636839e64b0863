using System;
using System.Drawing;
using System.Windows.Forms;
using selmcrmi.Reporting;

namespace CommonUtils.Reporter
{
    /// <summary>
    /// Edits the time range a report covers: all time, today, yesterday, the last days or a
    /// range of dates.
    /// </summary>
    public class DateRangeEditor : UserControl
    {
        public delegate void OnChangeDelegate();
        public event OnChangeDelegate OnChange;

        private readonly ComboBox cbRange = new ComboBox { Name = "cbRange", Location = new Point(4, 4), Width = 160, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly NumericUpDown nudDays = new NumericUpDown { Name = "nudDays", Location = new Point(172, 4), Width = 60, Minimum = 1, Maximum = 3650, Value = 7 };
        private readonly DateTimePicker dtFrom = new DateTimePicker { Name = "dtFrom", Location = new Point(4, 34), Width = 200, Format = DateTimePickerFormat.Short };
        private readonly DateTimePicker dtTo = new DateTimePicker { Name = "dtTo", Location = new Point(212, 34), Width = 200, Format = DateTimePickerFormat.Short };

        public DateRangeEditor()
        {
            cbRange.Items.AddRange(new object[] { "For all time", "Today", "Yesterday", "Last days", "From - to" });
            cbRange.SelectedIndex = 0;
            Controls.AddRange(new Control[] { cbRange, nudDays, dtFrom, dtTo });
            cbRange.SelectedIndexChanged += Changed;
            nudDays.ValueChanged += Changed;
            dtFrom.ValueChanged += Changed;
            dtTo.ValueChanged += Changed;
            ShowRange();
        }

        private DateRangePatternType Range
        {
            get { return (DateRangePatternType)cbRange.SelectedIndex; }
        }

        public void PopulateUI(ReportGenerate generate)
        {
            cbRange.SelectedIndex = (int)generate.PatternType;
            nudDays.Value = Math.Max(1, Math.Min(3650, generate.LastDays));
            dtFrom.Value = generate.DateFrom;
            dtTo.Value = generate.DateTo;
        }

        public ReportGenerate GetReportGenerate()
        {
            return new ReportGenerate(Range) { LastDays = (int)nudDays.Value, DateFrom = dtFrom.Value.Date, DateTo = dtTo.Value.Date };
        }

        /// <summary>
        /// A range of dates must not end before it starts.
        /// </summary>
        public bool IsUIValid()
        {
            if (Range == DateRangePatternType.drptCustom && dtFrom.Value.Date > dtTo.Value.Date)
            {
                MsgBox.Show(this, "The start date must not be after the end date.", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            return true;
        }

        private void Changed(object sender, EventArgs e)
        {
            ShowRange();
            if (OnChange != null)
            {
                OnChange();
            }
        }

        private void ShowRange()
        {
            nudDays.Visible = Range == DateRangePatternType.drptLastDays;
            dtFrom.Visible = dtTo.Visible = Range == DateRangePatternType.drptCustom;
        }
    }
}
