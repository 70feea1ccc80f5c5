/*
 * Tests the alarm loop panel, its repeat time panel and the operations panel on forms that are
 * really shown. Two tests drive AddAlarmLoopPanel on its own: SetAvailableAlarms picks the alarm
 * types from a device identity, and FillPanel followed by Generate must give the settings back,
 * also after a trip through the message XML. Two more run the main window against ServiceStandIn
 * through WithAlarmLoop, click its buttons and use Ui.WaitFor, whose result is asserted, to wait
 * until the reply reaches the grid or the countdown. The last one switches the operations panel's
 * tabs and checks which toolbar buttons show.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Serialization;
using Client.Panels;
using Client.Resources;
using QUADETOR.Communication;
using QUADETOR.Lib;
using QUADETOR.Remoting.Message;
using QUADETOR.Remoting.Structures;
using QUADETOR.Structures.SMP;
using Xunit;

namespace ENVIS.Tests
{
    /// <summary>
    /// The alarm loop panel and the operations panel, shown on a form (needs an X server).
    /// </summary>
    public class AlarmPanelTests
    {
        /// <summary>
        /// Puts the control on a new form, shows it and pumps the pending messages once, so the
        /// control has its handle and has been laid out before the test reads it.
        /// </summary>
        static T Shown<T>(T panel) where T : Control
        {
            Form form = new Form();
            form.Controls.Add(panel);
            form.Show();
            Application.DoEvents();
            return panel;
        }

        /// <summary>
        /// Passes props first and type second to CIdentification; the tests only vary these two
        /// numbers to get different devices.
        /// </summary>
        static SmpIdentify Ident(ushort props, ushort type)
        {
            SmpIdentify ident = new SmpIdentify();
            ident.Identifycation = new CIdentification(props, type);
            return ident;
        }

        [Fact]
        public void OffersTheAlarmTypesOfAnSmpAndAnNrc()
        {
            AddAlarmLoopPanel panel = Shown(new AddAlarmLoopPanel());

            panel.SetAvailableAlarms(Ident(0x0030, 0x4000));
            // The alarm types come from Generate, so they are the rows the panel holds, in their
            // order, as ints.
            List<int> smp = panel.Generate().Alarms.Select(a => (int)a.AlarmType).ToList();
            Assert.Equal(new[] { 201, 202, 203, 204, 216 }, smp.Take(5));
            // Range(401, 71) is 401..471 and the Where drops 404, so after the first five come 70
            // types, 75 in all; Assert.Equal compares whole sequences, so no extra type may
            // follow.
            Assert.Equal(Enumerable.Range(401, 71).Where(i => i != 404), smp.Skip(5));

            panel.SetAvailableAlarms(Ident(0x0090, 0x0081));
            List<AlarmsTypes.AlarmTypes> nrc = panel.Generate().Alarms.Select(a => a.AlarmType).ToList();
            // The NRC types are compared through their enum names: five b types and eight in
            // types, 13 in order.
            Assert.Equal("b0 b1 b2 b3 b4 in0 in1 in2 in3 in4 in5 in6 in7", string.Join(" ", nrc));

            // A null identity leaves the panel with no alarm types at all.
            panel.SetAvailableAlarms(null);
            Assert.Empty(panel.Generate().Alarms);
        }

        [Fact]
        public void AnAlarmSettingSavedAndLoadedBackIsEqual()
        {
            AddAlarmLoopPanel panel = Shown(new AddAlarmLoopPanel());
            panel.SetAvailableAlarms(Ident(0x0030, 0x4000));
            // 2 * 86400 + 3 * 3600 + 4 * 60 + 5 is 183845 seconds, that is 2 days 3:04:05, so the
            // days, hours, minutes and seconds parts are all non-zero and each must survive the
            // trip.
            AlarmsStruct set = new AlarmsStruct
            {
                LoopRepeatTime = 2 * 86400 + 3 * 3600 + 4 * 60 + 5,
                MailAlert = true,
                SMSMailAlert = true,
                Alarms = new List<Alarms>
                {
                    // digital rows: "1", "0" and on change
                    new Alarms { AlarmType = AlarmsTypes.AlarmTypes.b0, Enabled = true, LowerThen = 1, TrigAt = AlarmsTypes.TriggerAt.Every },
                    new Alarms { AlarmType = AlarmsTypes.AlarmTypes.b1, Enabled = false, LowerThen = 0, TrigAt = AlarmsTypes.TriggerAt.First },
                    new Alarms { AlarmType = AlarmsTypes.AlarmTypes.b15, Enabled = true, LowerThen = -1, TrigAt = AlarmsTypes.TriggerAt.First },
                    // analog rows: "<", ">" and "="
                    new Alarms { AlarmType = AlarmsTypes.AlarmTypes.uLN_1, Enabled = true, LowerThen = -1, TresholdValue = 230.5f, TresholdPercents = 90, TrigAt = AlarmsTypes.TriggerAt.Every },
                    new Alarms { AlarmType = AlarmsTypes.AlarmTypes.iL_2, Enabled = true, LowerThen = 1, TresholdValue = 5, TresholdPercents = 120, TrigAt = AlarmsTypes.TriggerAt.First },
                    new Alarms { AlarmType = AlarmsTypes.AlarmTypes.frekvence, Enabled = false, LowerThen = 0, TresholdValue = 50, TresholdPercents = 100, TrigAt = AlarmsTypes.TriggerAt.Every },
                }
            };
            // The first result, saved, is what the panel makes of the settings it was filled with.
            panel.FillPanel(new Msg { bd = new MsgBody { AlarmsStruct = set } });
            AlarmsStruct saved = panel.Generate();

            // as the service keeps it: through the message's XML and back into the panel
            XmlSerializer xs = new XmlSerializer(typeof(Msg));
            StringWriter sw = new StringWriter();
            xs.Serialize(sw, new Msg { bd = new MsgBody { AlarmsStruct = saved } });
            // The second result, loaded, comes from filling the panel again with the Msg that
            // XmlSerializer wrote and read back.
            panel.FillPanel((Msg)xs.Deserialize(new StringReader(sw.ToString())));
            AlarmsStruct loaded = panel.Generate();

            foreach (AlarmsStruct got in new[] { saved, loaded })
            {
                Assert.Equal(set.LoopRepeatTime, got.LoopRepeatTime);
                // SNMPAlert is left at its default in the set, so both results must hold it false.
                Assert.Equal(new[] { true, false, true }, new[] { got.MailAlert, got.SNMPAlert, got.SMSMailAlert });
                foreach (Alarms want in set.Alarms)
                {
                    // Single fails when a type is missing or appears twice, so each type must
                    // occur exactly once in the result.
                    Alarms al = got.Alarms.Single(a => a.AlarmType == want.AlarmType);
                    Assert.Equal(want.Enabled, al.Enabled);
                    Assert.Equal(want.LowerThen, al.LowerThen);
                    Assert.Equal(want.TrigAt, al.TrigAt);
                    // Threshold value and percents are compared only for analog types; the digital
                    // rows are checked by Enabled, LowerThen and TrigAt alone.
                    if (!AlarmsTypes.IsDigital(want.AlarmType))
                    {
                        Assert.Equal(want.TresholdValue, al.TresholdValue);
                        Assert.Equal(want.TresholdPercents, al.TresholdPercents);
                    }
                }
            }
        }

        /// <summary>
        /// Searches all descendants, not just the direct children, and Single throws unless exactly
        /// one control has the name.
        /// </summary>
        static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// The main window against the service stand-in holding one SMP, its alarm loop panel opened with the
        /// operations panel's Alarms button once the device's alarm types are in.
        /// </summary>
        static void WithAlarmLoop(Action<AddAlarmLoopPanel> body)
        {
            // A fresh temp file per run, so no run sees state a former run saved; the finally
            // block deletes it even when the body fails.
            string statePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            AvailableDevice dev = new AvailableDevice { Identify = Ident(0x0030, 0x4000), DeviceUrl = new DeviceUrl("tcp://127.0.0.1:10001/1") };
            try
            {
                using (ServiceStandIn service = new ServiceStandIn(statePath, new List<AvailableDevice> { dev }))
                {
                    service.Main.operationsPanel.TS_BTN_Alarms.PerformClick();
                    // The digit grid getting rows is taken as the sign that the device's alarm
                    // types have arrived; the body runs only after that.
                    Assert.True(Ui.WaitFor(() => Find<DataGridView>(service.Main.alarmLoopPanel, "DGV_AlarmsDigit").Rows.Count > 0));
                    body(service.Main.alarmLoopPanel);
                }
            }
            finally
            {
                File.Delete(statePath);
            }
        }

        // In edit mode a click on an analog row's threshold [%] unlocks it and the value typed there is
        // saved; with an alarm on and no notification chosen, Set asks once whether to continue anyway.
        [Fact]
        public void TypedThresholdIsSavedAfterOneQuestion()
        {
            WithAlarmLoop(panel =>
            {
                DataGridView dgv = Find<DataGridView>(panel, "DGV_AlarmsDigit");
                panel.BTN_Edit.PerformClick();
                // Takes the first row whose Thresh cell is a numeric up-down cell, the kind the
                // test's comment calls an analog row.
                int row = dgv.Rows.Cast<DataGridViewRow>().First(r => r.Cells["Thresh"] is AddAlarmLoopPanel.DataGridViewNumericUpDownCell).Index;
                DataGridViewCell cell = dgv.Rows[row].Cells["Thresh"];
                // An alarm switched on with no notification chosen is what makes Set ask its
                // question.
                dgv.Rows[row].Cells["EnblD"].Value = true;
                dgv.CurrentCell = cell;
                // Calls the protected OnCellMouseClick through reflection to act as a single left
                // click at (5, 5) inside the threshold cell.
                typeof(DataGridView).GetMethod("OnCellMouseClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(dgv,
                    new object[] { new DataGridViewCellMouseEventArgs(cell.ColumnIndex, row, 5, 5, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)) });
                // BeginEdit has to succeed, which shows the click unlocked the cell.
                Assert.True(dgv.BeginEdit(true));
                dgv.EditingControl.Text = "110";
                dgv.EndEdit();

                // ClickAnswering gives the texts of the questions raised while Set is clicked;
                // exactly one is expected.
                List<string> asked = Ui.ClickAnswering(panel.BTN_Set.PerformClick);
                Assert.Equal(new[] { "You have not selected any notification method." + Environment.NewLine + "Do you want to continue anyway?" }, asked);
                // the service's reply puts in a new cell holding the number it keeps
                Assert.True(Ui.WaitFor(() => 110.Equals(dgv.Rows[row].Cells["Thresh"].Value)));
            });
        }

        // The longest repeat time that the spinners allow is saved as it is, and the countdown to the
        // loop's next check shows its days, like the repeat time.
        [Fact]
        public void LongestRepeatTimeIsSavedAndCountedDownWithItsDays()
        {
            WithAlarmLoop(panel =>
            {
                RepeatTimePanel time = Find<RepeatTimePanel>(panel, "PANEL_repeattime");
                NumericUpDown[] uds = { time.DaysUD, time.HoursUD, time.MinutesUD, time.SecondsUD };
                Label countdown = Find<Label>(panel, "LBL_countdown");
                panel.BTN_Edit.PerformClick();
                // Each spinner goes to its Maximum, giving the longest repeat time they allow.
                foreach (NumericUpDown ud in uds)
                    ud.Value = ud.Maximum;
                panel.BTN_Set.PerformClick();
                // The countdown is expected to start with the largest day count and 23:59; the
                // seconds are left out as they tick; countdown.Text is the message shown on
                // failure.
                Assert.True(Ui.WaitFor(() => countdown.Text.StartsWith(time.DaysUD.Maximum + " " + Translation.Days + " 23:59:")), countdown.Text);
                // After Set and the reply, every spinner still holds its Maximum.
                Assert.Equal(uds.Select(ud => ud.Maximum), uds.Select(ud => ud.Value));
            });
        }

        [Fact]
        public void EditAndRemoveShowOnlyOnTheArchiveTab()
        {
            OperationsPanel panel = Shown(new OperationsPanel());
            // The tabs are the only TabControl in Panel1 of the only SplitContainer directly in
            // the panel.
            TabControl tabs = panel.Controls.OfType<SplitContainer>().Single().Panel1.Controls.OfType<TabControl>().Single();
            Assert.True(panel.TS_BTN_EditLoop.Visible && panel.TS_BTN_RemoveLoop.Visible);

            tabs.SelectedIndex = 1;
            Application.DoEvents();
            // On the second tab Edit and Remove are hidden while Add and Alarms stay.
            Assert.False(panel.TS_BTN_EditLoop.Visible || panel.TS_BTN_RemoveLoop.Visible);
            Assert.True(panel.TS_BTN_AddLoop.Visible && panel.TS_BTN_Alarms.Visible);

            tabs.SelectedIndex = 0;
            Application.DoEvents();
            Assert.True(panel.TS_BTN_EditLoop.Visible && panel.TS_BTN_RemoveLoop.Visible);
        }
    }
}
