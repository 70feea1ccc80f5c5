using System;
using System.Drawing;
using System.Windows.Forms;

namespace Client.Panels
{
    /// <summary>
    /// Repeat time of a loop as days, hours, minutes and seconds. AddAlarmLoopPanel reads the four
    /// spinners back into seconds.
    /// </summary>
    public class RepeatTimePanel : UserControl
    {
        public NumericUpDown DaysUD;
        public NumericUpDown HoursUD;
        public NumericUpDown MinutesUD;
        public NumericUpDown SecondsUD;

        public RepeatTimePanel()
        {
            FlowLayoutPanel flow = new FlowLayoutPanel();
            flow.Dock = DockStyle.Fill;
            flow.WrapContents = false;
            flow.Controls.Add(NewLabel(Resources.Translation.RepTimeLoop));
            // The largest loop time in seconds is int.MaxValue, so the days leave room for
            // 23:59:59: 24854 days.
            DaysUD = NewUD(flow, (int.MaxValue - 86399) / 86400);
            flow.Controls.Add(NewLabel(Resources.Translation.Days));
            HoursUD = NewUD(flow, 23);
            flow.Controls.Add(NewLabel(":"));
            MinutesUD = NewUD(flow, 59);
            flow.Controls.Add(NewLabel(":"));
            SecondsUD = NewUD(flow, 59);
            Controls.Add(flow);
        }

        private static Label NewLabel(string text)
        {
            Label lbl = new Label();
            lbl.Text = text;
            lbl.AutoSize = true;
            lbl.Margin = new Padding(3, 6, 3, 0);
            return lbl;
        }

        private static NumericUpDown NewUD(FlowLayoutPanel flow, int max)
        {
            NumericUpDown ud = new NumericUpDown();
            ud.Maximum = max;
            ud.Width = max > 59 ? 60 : 42;
            flow.Controls.Add(ud);
            return ud;
        }

        /// <summary>
        /// Splits seconds into the four spinners, e.g. 90061 gives 1 day 1:01:01.
        /// </summary>
        public void SetValue(int seconds)
        {
            DaysUD.Value = seconds / 86400;
            HoursUD.Value = seconds % 86400 / 3600;
            MinutesUD.Value = seconds % 3600 / 60;
            SecondsUD.Value = seconds % 60;
        }
    }
}
