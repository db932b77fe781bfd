using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Sony.Utilities.VPM.Examples;
using Sony.Utilities.VPM.SPMCommon;
using Sony.Utilities.VPM.SPMPanel;
using Xunit;

namespace Sony.Utilities.VPM.Tests
{
    /// <summary>
    /// The Panel's page as the Power Options dialog's stand-in drives it: created through the
    /// start class, driven through its dialog procedure.
    /// </summary>
    public class PanelTests : PowerStore
    {
        private PowerOptionsSheet m_Sheet;
        private Form m_Form = new Form();

        private void Open(string schemeName)
        {
            m_Sheet = new PowerOptionsSheet(schemeName);
            m_Form.Controls.Add(m_Sheet.PageControl);
            m_Form.Show();
        }

        public override void Dispose()
        {
            if (m_Sheet != null)
            {
                m_Sheet.Close();
            }
            m_Form.Dispose();
            base.Dispose();
        }

        private T Find<T>(string name) where T : Control
        {
            return (T)m_Sheet.PageControl.Controls.Find(name, true)[0];
        }

        private ListViewEx List { get { return Find<ListViewEx>("ListView_PowerLst"); } }

        /// <summary>
        /// The rows as shown: a group's name, or a function's name with its two choices.
        /// </summary>
        private List<string> Rows()
        {
            List<string> rows = new List<string>();
            foreach (ListViewItem item in List.Items)
            {
                ListViewEx.ListViewFuncItem func = item as ListViewEx.ListViewFuncItem;
                rows.Add(func == null ? item.Text : func.FuncName + ": " + func.ComboBoxLst[0].Text + " / " + func.ComboBoxLst[1].Text);
            }
            return rows;
        }

        private ComboBox Choice(int funcID, int column)
        {
            return List.Items.OfType<ListViewEx.ListViewFuncItem>().First(item => item.FuncId == funcID).ComboBoxLst[column];
        }

        /// <summary>
        /// What a user's pick in the drop-down raises.
        /// </summary>
        private static void Pick(ComboBox combo, int index)
        {
            combo.Focus();
            combo.SelectedIndex = index;
            typeof(ComboBox).GetMethod("OnSelectionChangeCommitted", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(combo, new object[] { EventArgs.Empty });
        }

        [Fact]
        public void ShowsTheSchemesFunctionsUnderTheirGroups()
        {
            Open("Power saver");
            Assert.Equal("Device settings for Power saver", Find<GroupBox>("GroupBox_Device").Text);
            Assert.Equal(new[] {
                "Other devices",
                "Optical disc drive: On / Off", "i.LINK port: On / Off", "Memory Stick slot: On / Off", "PC Card slot: On / Off", "Modem: Off / Off",
                "LCD/video",
                "Color quality: Highest (32 bit) / Medium (16 bit)", "Refresh rate: 60 Hz / 40 Hz" }, Rows());
        }

        [Fact]
        public void ChangedChoiceIsWrittenOnApplyAndShownByANewPage()
        {
            Open("Power saver");
            Pick(Choice(1, 1), 0);
            m_Sheet.Apply();
            m_Sheet.Close();

            m_Sheet = new PowerOptionsSheet("Power saver");
            Assert.Contains("Optical disc drive: On / On", Rows());
        }

        [Fact]
        public void ApplyWithoutAChangeWritesNothing()
        {
            Open("Power saver");
            DateTime written = File.GetLastWriteTimeUtc(StorePath);
            Choice(1, 1).SelectedIndex = 0;
            m_Sheet.Apply();
            Assert.Equal(written, File.GetLastWriteTimeUtc(StorePath));
            Assert.DoesNotContain("8d269bc5-f6a4-4907-968b-d06558e4eef1 a029102a-95eb-4d23-9b1c-492fa888ad87 1 1",
                File.ReadAllLines(StorePath).Where(line => line.Contains(PowerSaver.ToString())));
        }
    }
}
