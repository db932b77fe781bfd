/*
 * Drives the device wizard through its real controls and checks what it shows and what it writes
 * to the store. Each test builds the form as Program does, takes its first child as the
 * CustomWizard and shows the form. It then clicks buttons or sets combo boxes, looking each
 * control up by name anywhere in the wizard. The results checked are the current page
 * (SelectedFunction.FuncID), the state and text of the buttons, whether the form is visible, and
 * the indices ReadPowerSaver gets back from the store file. On the last page the Cancel button
 * reads Finish, and clicking it writes every page's choices.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Sony.Utilities.VPM.SPMCommon;
using Sony.Utilities.VPM.SPMDeviceWizard;
using Xunit;

namespace Sony.Utilities.VPM.Tests
{
    /// <summary>
    /// The wizard as Program starts it, on the Power saver scheme of a fresh store.
    /// </summary>
    public class WizardTests : PowerStore
    {
        private readonly Form m_Form = Program.CreateWizardForm();
        private readonly CustomWizard m_Wizard;

        public WizardTests()
        {
            // The cast throws unless the wizard is the form's first control.
            m_Wizard = (CustomWizard)m_Form.Controls[0];
            // Showing the form creates the window handles, so later clicks and painting take
            // effect.
            m_Form.Show();
        }

        public override void Dispose()
        {
            m_Form.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// Searches child controls at every depth; if no control has the name, indexing the empty
        /// result throws.
        /// </summary>
        private T Find<T>(string name) where T : Control
        {
            return (T)m_Wizard.Controls.Find(name, true)[0];
        }

        /// <summary>
        /// These properties look the control up again on each use rather than holding a reference.
        /// </summary>
        private ComboBox Battery { get { return Find<ComboBox>("comboBoxBattery"); } }
        private ComboBox PluggedIn { get { return Find<ComboBox>("comboBoxPluggedIn"); } }
        private Button ButtonNext { get { return Find<Button>("buttonNext"); } }
        private Button ButtonBack { get { return Find<Button>("buttonBack"); } }
        private Button ButtonCancel { get { return Find<Button>("buttonCancel"); } }

        /// <summary>
        /// Ends only once Next disables itself, which happens on the seventh function.
        /// </summary>
        private void GoToLastPage()
        {
            while (ButtonNext.Enabled)
            {
                ButtonNext.PerformClick();
            }
        }

        [Fact]
        public void OpensOnTheFirstFunctionWithItsCurrentValues()
        {
            // Seven pages, one per function, starting at FuncID 1.
            Assert.Equal(7, m_Wizard.Functions.Count);
            Assert.Equal(1, m_Wizard.SelectedFunction.FuncID);
            Assert.Equal("Optical disc drive", Find<GroupBox>("groupBoxFuncDesc").Text);
            Assert.Equal("On", PluggedIn.Text);
            Assert.Equal("Off", Battery.Text);
            Assert.False(ButtonBack.Enabled);
            Assert.True(ButtonNext.Enabled);
            Assert.Equal("Cancel", ButtonCancel.Text);
            Assert.False(Find<Button>("buttonHelp").Visible);

            // The header's title, right of the 32-pixel glyph and its margins (x 52), is drawn
            // whole, not cut short with an ellipsis.
            Application.DoEvents();
            float titleWidth;
            using (Graphics graphics = m_Wizard.CreateGraphics())
            {
                // The title is measured in the same font the header draws it with.
                titleWidth = graphics.MeasureString(m_Wizard.Title, m_Wizard.HeaderTitleFont).Width;
            }
            // A band one title-font line tall, starting 8 pixels down across the full width of the
            // wizard.
            Rectangle header = new Rectangle(0, 8, m_Wizard.Width, m_Wizard.HeaderTitleFont.Height);
            // The 0.8 factor allows for the gap between measured and drawn width. For example, a
            // 200-pixel measurement needs a dark pixel beyond x 212.
            Assert.True(RightmostDarkPixel(m_Wizard.RectangleToScreen(header)) > 52 + titleWidth * 0.8f);
        }

        [Fact]
        public void NextAndBackKeepEachPagesChoicesAndSwitchTheButtons()
        {
            // Index 0 shows "On" and index 1 shows "Off", as the checks after switching pages
            // show.
            Battery.SelectedIndex = 0;
            ButtonNext.PerformClick();
            Assert.Equal("i.LINK port", Find<GroupBox>("groupBoxFuncDesc").Text);
            Assert.True(ButtonBack.Enabled);
            PluggedIn.SelectedIndex = 1;

            // Going back and forward again must bring back the value chosen on each page.
            ButtonBack.PerformClick();
            Assert.Equal("On", Battery.Text);
            ButtonNext.PerformClick();
            Assert.Equal("Off", PluggedIn.Text);

            GoToLastPage();
            Assert.Equal(7, m_Wizard.SelectedFunction.FuncID);
            Assert.False(ButtonNext.Enabled);
            Assert.True(ButtonBack.Enabled);
            Assert.Equal("Finish", ButtonCancel.Text);
        }

        [Fact]
        public void FinishWritesEveryPagesChoicesAndCloses()
        {
            // Changes Battery on the first and last pages only, so page 2 keeps its stored value.
            Battery.SelectedIndex = 0;
            GoToLastPage();
            Battery.SelectedIndex = 0;
            ButtonCancel.PerformClick();

            Assert.False(m_Form.Visible);
            Dictionary<int, FuncParamIndex> param = ReadPowerSaver();
            Assert.Equal(0, param[1].DCIndex);
            Assert.Equal(0, param[7].DCIndex);
            // The untouched page 2 is still written, with its existing DC index of 1.
            Assert.Equal(1, param[2].DCIndex);
        }

        [Fact]
        public void CancelClosesAndWritesNothing()
        {
            ReadPowerSaver();
            string before = File.ReadAllText(StorePath);
            Battery.SelectedIndex = 0;
            ButtonNext.PerformClick();
            // While still labelled Cancel, the button closes the form and leaves the file as it
            // was. This holds even after a page switch has taken in page 1's choice.
            ButtonCancel.PerformClick();

            Assert.False(m_Form.Visible);
            Assert.Equal(before, File.ReadAllText(StorePath));
        }

        [Fact]
        public void BackOnTheFirstAndNextOnTheLastPageOnlyDisableThemselves()
        {
            // Back is forced on at the first page, so calling Back must only turn it off and stay
            // on the page.
            m_Wizard.BackEnabled = true;
            m_Wizard.Back();
            Assert.Equal(1, m_Wizard.SelectedFunction.FuncID);
            Assert.False(m_Wizard.BackEnabled);

            GoToLastPage();
            m_Wizard.NextEnabled = true;
            m_Wizard.Next();
            Assert.Equal(7, m_Wizard.SelectedFunction.FuncID);
            Assert.False(m_Wizard.NextEnabled);
        }

        [Fact]
        public void CancelledSwitchKeepsThePageAndStoresNothing()
        {
            // The handler cancels every page switch.
            m_Wizard.BeforeSwitchPages += delegate(object sender, CustomWizard.BeforeSwitchPagesEventArgs e) { e.Cancel = true; };
            Battery.SelectedIndex = 0;
            ButtonNext.PerformClick();

            Assert.Equal(1, m_Wizard.SelectedFunction.FuncID);
            // Reads the wizard's private data object to check the in-memory indices of function 1,
            // not the file.
            object dataIO = typeof(CustomWizard).GetField("m_DataIO", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(m_Wizard);
            List<int> index = new List<int>();
            dataIO.GetType().GetMethod("GetFuncParamIndex", new[] { typeof(int), typeof(List<int>) }).Invoke(dataIO, new object[] { 1, index });
            // The second index is still 1, not the 0 chosen in Battery, so a cancelled switch
            // stores nothing.
            Assert.Equal(1, index[1]);
        }
    }
}
