using System;
using System.Collections.Generic;
using System.Drawing;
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
            m_Form.ClientSize = m_Sheet.PageControl.Size;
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
        /// The rows as shown: a group's name, or a function's name with its two choices; with
        /// onScreen, a choice the user doesn't see is left empty.
        /// </summary>
        private List<string> Rows(bool onScreen = false)
        {
            List<string> rows = new List<string>();
            foreach (ListViewItem item in List.Items)
            {
                ListViewEx.ListViewFuncItem func = item as ListViewEx.ListViewFuncItem;
                rows.Add(func == null ? item.Text : func.FuncName + ": " + Shown(func, 0, onScreen) + " / " + Shown(func, 1, onScreen));
            }
            return rows;
        }

        /// <summary>
        /// A choice's text, or with onScreen empty unless its box lies in the list within its
        /// column and the screen there shows dark pixels (its text), not a window covering it.
        /// </summary>
        private string Shown(ListViewEx.ListViewFuncItem func, int index, bool onScreen)
        {
            ComboBox box = func.ComboBoxLst[index];
            if (!onScreen)
            {
                return box.Text;
            }
            Rectangle cell = func.GetSubRect(index + 1);
            if (box.Width == 0 || box.Left < cell.Left || box.Right > cell.Right || !List.ClientRectangle.Contains(box.Bounds))
            {
                return string.Empty;
            }
            return RightmostDarkPixel(box.RectangleToScreen(box.ClientRectangle)) >= 0 ? box.Text : string.Empty;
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
        public void ChangedChoiceIsWrittenOnApplyWithTheFocusOutsideThePage()
        {
            Open("Power saver");
            Pick(Choice(1, 1), 0);
            // The user clicks a control of the dialog, such as its scheme list, before Apply.
            Button outside = new Button();
            m_Form.Controls.Add(outside);
            outside.Focus();
            m_Sheet.Apply();
            Assert.Equal(0, ReadPowerSaver()[1].DCIndex);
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
    
        /// <summary>
        /// Answers the next message box, as the user would, once it is up.
        /// </summary>
        private static void AnswerNextMessageBox(DialogResult answer)
        {
            Timer timer = new Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms)
                {
                    if (form.Modal)
                    {
                        timer.Dispose();
                        form.DialogResult = answer;
                        return;
                    }
                }
            };
            timer.Start();
        }

        [Fact]
        public void ResetAfterOkRestoresEveryPredefinedSchemeAndReloads()
        {
            Open("Power saver");
            Pick(Choice(1, 1), 0);
            m_Sheet.Apply();
            Assert.Contains("Optical disc drive: On / On", Rows());

            AnswerNextMessageBox(DialogResult.OK);
            Find<Button>("Button_Reset").PerformClick();

            Assert.Contains("Optical disc drive: On / Off", Rows());
            Assert.Contains("8d269bc5-f6a4-4907-968b-d06558e4eef1 a029102a-95eb-4d23-9b1c-492fa888ad87 1 0",
                File.ReadAllLines(StorePath).Single(line => line.Contains(PowerSaver.ToString()) && line.Contains("a029102a")));
        }

        [Fact]
        public void ResetAfterCancelChangesNothing()
        {
            Open("Power saver");
            Pick(Choice(1, 1), 0);
            m_Sheet.Apply();
            string before = File.ReadAllText(StorePath);

            AnswerNextMessageBox(DialogResult.Cancel);
            Find<Button>("Button_Reset").PerformClick();

            Assert.Equal(before, File.ReadAllText(StorePath));
            Assert.Contains("Optical disc drive: On / On", Rows());
        }

        [DllImport("libspmstubs.so")]
        private static extern IntPtr FindWindowEx(IntPtr parent, IntPtr child, string className, string title);

        /// <summary>
        /// The help windows the HTML Help stand-in has opened for a file.
        /// </summary>
        private static int HelpShown(string file)
        {
            int count = 0;
            for (IntPtr help = FindWindowEx(IntPtr.Zero, IntPtr.Zero, "HH Parent", file); help != IntPtr.Zero;
                help = FindWindowEx(IntPtr.Zero, help, "HH Parent", file))
            {
                count++;
            }
            return count;
        }

        /// <summary>
        /// What a click on the link raises.
        /// </summary>
        private static void Click(LinkLabel link)
        {
            typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) });
        }

        [Fact]
        public void HelpShowsTheLocalFileElseTheDefaultOneElseNothing()
        {
            Open("Power saver");
            Button help = Find<Button>("Button_Help");
            LinkLabel battery = Find<LinkLabel>("LinkLabel_BatteryUseHelp");
            int local = HelpShown(CommonPath.SPMHelpPath), shipped = HelpShown(CommonPath.SPMDefaultHelpPath);
            int batteryShipped = HelpShown(CommonPath.SPMDefaultBatteryHelpPath);

            help.PerformClick();
            Click(battery);
            Assert.Equal(shipped + 1, HelpShown(CommonPath.SPMDefaultHelpPath));
            Assert.Equal(batteryShipped + 1, HelpShown(CommonPath.SPMDefaultBatteryHelpPath));

            File.WriteAllText(CommonPath.SPMHelpPath, "<html></html>");
            File.Move(CommonPath.SPMDefaultBatteryHelpPath, CommonPath.SPMDefaultBatteryHelpPath + ".away");
            try
            {
                help.PerformClick();
                Click(battery);
            }
            finally
            {
                File.Delete(CommonPath.SPMHelpPath);
                File.Move(CommonPath.SPMDefaultBatteryHelpPath + ".away", CommonPath.SPMDefaultBatteryHelpPath);
            }
            Assert.Equal(local + 1, HelpShown(CommonPath.SPMHelpPath));
            Assert.Equal(shipped + 1, HelpShown(CommonPath.SPMDefaultHelpPath));
            Assert.Equal(batteryShipped + 1, HelpShown(CommonPath.SPMDefaultBatteryHelpPath));
        }

        [Fact]
        public void SchemeNameRules()
        {
            Open("Power saver");
            // Past GROUPBOX_TEXT_MAXLENGTH (50) only the name is shortened; an unknown name
            // leaves the list empty.
            m_Sheet.SelectScheme("A plan with a name far longer than the title allows");
            Assert.Equal("Device settings for A plan with a name far long...", Find<GroupBox>("GroupBox_Device").Text);
            Assert.Empty(Rows());

            // The active scheme carries a bracketed suffix.
            m_Sheet.SelectScheme("Balanced [Active]");
            Assert.Contains("Optical disc drive: On / On", Rows());
            // Once painted, the user sees every choice.
            Application.DoEvents();
            Assert.Equal(Rows(), Rows(true));
        }

        [Fact]
        public void SameSchemeActivatedAgainKeepsTheEdits()
        {
            Open("Power saver");
            Pick(Choice(1, 1), 0);
            m_Sheet.SelectScheme("Power saver");
            Assert.Contains("Optical disc drive: On / On", Rows());
        }

        [Fact]
        public void ListPutsEachFunctionUnderItsGroupInIdOrder()
        {
            Dictionary<int, FunctionInfo> info = new Dictionary<int, FunctionInfo>();
            LoadDataManager().GetFunctionInfo(info);
            using (ListViewEx list = new ListViewEx())
            {
                foreach (int id in new[] { 7, 2, 6, 1 })
                {
                    list.AddFunctionItem(id, info[id], new List<int> { 0, 1 }, null);
                }
                list.ReDrawItems();
                Assert.Equal(new[] { "LCD/video", "Color quality", "Refresh rate", "Other devices", "Optical disc drive", "i.LINK port" },
                    list.Items.Cast<ListViewItem>().Select(item => item.Text).ToArray());
            }
        }

        [Fact]
        public void DataIOIgnoresUnknownFunctionsAndDoesNothingBeforeIntial()
        {
            Type type = typeof(PowerPropertySheet).Assembly.GetType("Sony.Utilities.VPM.SPMPanel.DataIO");
            object dataIO = Activator.CreateInstance(type, true);
            object[] scheme = new object[] { PowerSaver };
            type.GetMethod("SetFuncParamIndex").Invoke(dataIO, new object[] { 1, 0, 0 });
            type.GetMethod("WriteScheme").Invoke(dataIO, scheme);
            type.GetMethod("ReadScheme").Invoke(dataIO, scheme);
            Assert.False(File.Exists(StorePath));

            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7 }, (int[])type.GetMethod("Intial").Invoke(dataIO, scheme));
            type.GetMethod("SetFuncParamIndex").Invoke(dataIO, new object[] { 99, 0, 0 });
            List<int> index = new List<int>();
            Assert.False((bool)type.GetMethod("GetFuncParamIndex", new[] { typeof(int), typeof(List<int>) }).Invoke(dataIO, new object[] { 99, index }));
            Assert.Null(type.GetMethod("GetFuncInfo").Invoke(dataIO, new object[] { 99 }));
        }
    }
}
