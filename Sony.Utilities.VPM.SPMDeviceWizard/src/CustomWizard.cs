using System;
using System.Text;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using System.Collections.Generic;

using Sony.Utilities.VPM.SPMCommon;
using Sony.Utilities.VPM.SPMPanel;

namespace Sony.Utilities.VPM.SPMDeviceWizard
{
    /// <summary>
    /// CustomWizard steps through the device functions one at a time and lets the user
    /// choose the setting used on battery and when plugged in for each of them.
    /// </summary>
    public partial class CustomWizard : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Sizes are in 96-DPI units and go through ScaleX/ScaleY before use.
        /// </summary>
        private const int HEADER_AREA_HEIGHT = 56;
        private const int HEADER_GLYPH_SIZE = 32;
        private const int HEADER_TEXT_PADDING = 8;
        private const int FOOTER_AREA_HEIGHT = 40;
        /// <summary>
        /// Background mode given to SetBkMode, so DrawText does not paint a background behind the
        /// description.
        /// </summary>
        private const int TRANSPARENT = 1;

        // The image displayed in the title area
        private Icon m_HeaderImage; // = null
        // The font used to display the description
        private Font m_HeaderFont; // = null
        // The font used to display the title
        private Font m_HeaderTitleFont; // = null
        // The title of the page
        private String m_Title = String.Empty;
        // The long description of the page
        private String m_Description = String.Empty;
        // Selected functionality
        private WizardFuncInfo m_SelectedFunc;

        /// <summary>
        /// Holds the scheme data between Intial and WriteScheme. Every page's choices are stored
        /// here until finish.
        /// </summary>
        private DataIO m_DataIO = new DataIO();
        /// <summary>
        /// The order of this list is the page order. Index 0 is the first page, and the last entry
        /// turns Cancel into Finish.
        /// </summary>
        private List<WizardFuncInfo> m_FuncLst = new List<WizardFuncInfo>();
        private StringTable m_StringTable = new StringTable();

        public CustomWizard()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            // This only fills the list. The first page is activated in OnLoad, after Load has
            // rescaled the controls.
            InitializeWizardFunctions();

            // Reset description label for no selection
            Description = m_StringTable.GetString("IDS_FUNCDESC_HEADER");

            buttonBack.Text = m_StringTable.GetString("IDS_BUTTON_PREVIOUS");
            buttonNext.Text = m_StringTable.GetString("IDS_BUTTON_NEXT");

            labelBattery.Text = m_StringTable.GetString("IDS_STATEDESC_DC");
            labelPluggedIn.Text = m_StringTable.GetString("IDS_STATEDESC_AC");

            // The header and footer are painted by hand and depend on the size, so the control is
            // double buffered and redrawn on every resize.
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.DoubleBuffer, true);
            this.SetStyle(ControlStyles.ResizeRedraw, true);
            this.SetStyle(ControlStyles.UserPaint, true);
            this.Dock = DockStyle.Fill;

            // Focus on the first tab-able control
            FocusFirstTabIndex(this);
        }

        /// <summary>
        /// Builds one WizardFuncInfo per id, in the order Intial returns them. A null result leaves
        /// Functions empty, and then no page is ever activated.
        /// </summary>
        private void InitializeWizardFunctions()
        {
            int[] funcLst = m_DataIO.Intial(ref GUID_POWERSAVER);
            if (null == funcLst)
            {
                return;
            }

            FunctionInfo comInfo;
            foreach(int funcID in funcLst)
            {
                comInfo = m_DataIO.GetFuncInfo(funcID);
                Functions.Add(new WizardFuncInfo(funcID, comInfo));
            }
        }

        #region Public Method
        [Description("Gets or sets the image displayed on the header of the standard pages.")]
        [DefaultValue(null)]
        [Category("Wizard")]
        public Icon HeaderImage
        {
            get
            {
                return this.m_HeaderImage;
            }

            set
            {
                if (m_HeaderImage != value)
                {
                    m_HeaderImage = value;
                    Invalidate();                    
                }
            }
        }

        [Description("Gets or sets the font used to display the description of a standard page.")]
        [Category("Appearance")]
        public Font HeaderFont
        {
            get
            {
                // With no font of its own, the description follows the control's Font.
                if(m_HeaderFont == null)
                   return this.Font;

                return m_HeaderFont;
            }
            set
            {
                if(m_HeaderFont != value)
                {
                    m_HeaderFont = value;
                    Invalidate();
                }
            }
        }
        /// <summary>
        /// Lets the designer persist the font only when one was set, not the inherited fallback.
        /// </summary>
        protected bool ShouldSerializeHeaderFont()
        {
            return (m_HeaderFont != null);
        }
        [Description("Gets or sets the font used to display the title of a standard page.")]
        [Category("Appearance")]
        public Font HeaderTitleFont
        {
            get
            {
                // The default title font is the control's family, 2 points larger and bold. For
                // example, a 9pt font gives 11pt bold.
                if(m_HeaderTitleFont == null)
                    return new Font(Font.FontFamily, Font.Size + 2.0f, FontStyle.Bold);

                return m_HeaderTitleFont;
            }

            set
            {
                if(m_HeaderTitleFont != value)
                {
                    m_HeaderTitleFont = value;
                    Invalidate(); 
                }
            }
        }
        protected bool ShouldSerializeHeaderTitleFont()
        {
            return (m_HeaderTitleFont != null);
        }

        [Description("Gets or sets the title of the wizard page.")]
        [DefaultValue("")]
        [Category("Wizard")]
        public String Title
        {
            get
            {
                return m_Title;
            }
            set
            {
                // Null is stored as empty, so painting always measures and draws a real string.
                if (value == null)
                    value = String.Empty;

                if (m_Title != value)
                {
                    m_Title = value;
                    Invalidate();
                }
            }
        }

        [Description("Gets or sets the description of the wizard page.")]
        [DefaultValue("")]
        [Category("Wizard")]
        public String Description
        {
            get
            {
                return m_Description;
            }
            set
            {
                if (value == null)
                    value = String.Empty;

                if (m_Description != value)
                {
                    m_Description = value;
                    Invalidate();
                }
            }
        }

        public List<WizardFuncInfo> Functions
        {
          get
          {
              return m_FuncLst;
          }
        }
        public WizardFuncInfo SelectedFunction
        {
            get
            {
                return m_SelectedFunc;
            }
            set
            {
                ActivateFunction(value);
            }
        }

        internal int SelectedIndex
        {
            get
            {
                // Gives -1 when nothing is selected, because IndexOf(null) finds no entry.
                return Functions.IndexOf(SelectedFunction);
            }
            set
            {
                // reset the function list
                if (Functions.Count == 0)
                {
                    // ActivateFunction(int) ignores negative indexes, so this call and a value of
                    // -1 leave the selection as it is.
                    ActivateFunction(-1);
                    return;
                }

                // Out-of-range values are ignored silently rather than throwing.
                if (value < -1 || value >= Functions.Count)
                {
                    return;
                }

                ActivateFunction(value);
            }
        }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public bool NextEnabled
        {
            get
            {
                return buttonNext.Enabled;
            }
            set
            {
                buttonNext.Enabled = value;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool BackEnabled
        {
            get
            {
                return buttonBack.Enabled;
            }
            set
            {
                buttonBack.Enabled = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public bool CancelEnabled
        {
            get
            {
                return buttonCancel.Enabled;
            }
            set
            {
                buttonCancel.Enabled = value;
            }
        }

        [Description("Gets or sets the visible state of the help button. ")]
        [Category("Behavior")]
        [DefaultValue(false)]
        public bool HelpVisible
        {
            get
            {
                return buttonHelp.Visible;
            }
            set
            {
                buttonHelp.Visible = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public String NextText
        {
            get
            {
                return buttonNext.Text;
            }
            set
            {
                buttonNext.Text = value;
            }
        }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public String BackText
        {
            get
            {
                return buttonBack.Text;
            }
            set
            {
                buttonBack.Text = value;
            }
        }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public String CancelText
        {
            get
            {
                return buttonCancel.Text;
            }
            set
            {
                buttonCancel.Text = value;
            }
        }
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public String HelpText
        {
            get
            {
                return buttonHelp.Text;
            }
            set
            {
                buttonHelp.Text = value;
            }
        }
        #endregion

        #region Public Operations

        /// <summary>
        /// Moves to the next page.
        /// </summary>
        public void Next()
        {
            // On the last page, Next only disables itself and stays put.
            if (SelectedIndex == (Functions.Count - 1))
            {
                buttonNext.Enabled = false;
                return;
            }

            // Moving goes through OnBeforeSwitchPages, which lets handlers cancel and saves the
            // current page's choices.
            OnBeforeSwitchPages(
                new BeforeSwitchPagesEventArgs(SelectedIndex, SelectedIndex + 1));
        }

        /// <summary>
        /// Moves to the previous page.
        /// </summary>
        public void Back()
        {
            // On the first page, Back only disables itself and stays put.
            if (SelectedIndex == 0)
            {
                buttonBack.Enabled = false;
                return;
            }

            OnBeforeSwitchPages(
                new BeforeSwitchPagesEventArgs(SelectedIndex, SelectedIndex - 1));
        }
        #endregion

        #region Implementation

        

        private void ActivateFunction(int index)
        {
            // Out-of-range indexes are ignored, which is what lets SelectedIndex and
            // OnBeforeSwitchPages pass unchecked values.
            if (index < 0 || index >= Functions.Count)
                return;

            WizardFuncInfo func = Functions[index];
            ActivateFunction(func);
        }

        private void ActivateFunction(WizardFuncInfo func)
        {
            // Make sure we actually contain this page
            if (!Functions.Contains(func))
            {
                // If we don't, bail
                return;
            }

            // Set before anything else, because SelectedIndex below is computed from this field.
            m_SelectedFunc = func;

            // Fill in the settings of the selected function
            if (m_SelectedFunc != null)
            {
                // change the behavior of cancel to finish
                if (SelectedIndex >= (Functions.Count - 1))
                {
                    // The text and DialogResult must change together. buttonCancel_Click chooses
                    // between finish and cancel by DialogResult alone.
                    buttonCancel.Text = m_StringTable.GetString("IDS_BUTTON_FINISH");
                    buttonCancel.DialogResult = DialogResult.OK;
                }
                else
                {
                    buttonCancel.Text = m_StringTable.GetString("IDS_BUTTON_CANCEL");
                    buttonCancel.DialogResult = DialogResult.Cancel;
                }

                int acIndex = 0;
                int batteryIndex = 0;
                int funcID = func.FuncID;
                FunctionInfo comInfo = func.FuncInfo;
                
                // Both indexes must lie within the DCDisplayItems and ACDisplayItems counts.
                // Setting a ComboBox SelectedIndex past its items throws
                // ArgumentOutOfRangeException.
                m_DataIO.GetFuncParamIndex(funcID, ref acIndex, ref batteryIndex);

                // Items are added in DisplayItems order, so a combo position is the same index
                // that SetFuncParamIndex stores.
                comboBoxBattery.Items.Clear();
                foreach (DisplayItem dc in comInfo.DCDisplayItems)
                {
                    // fill in string to add to combobox
                    comboBoxBattery.Items.Add(dc.Label);
                }
                comboBoxBattery.SelectedIndex = batteryIndex;

                comboBoxPluggedIn.Items.Clear();
                foreach (DisplayItem ac in comInfo.ACDisplayItems)
                {
                    // fill in string to add to combobox
                    comboBoxPluggedIn.Items.Add(ac.Label);
                }
                comboBoxPluggedIn.SelectedIndex = acIndex;

                groupBoxFuncDesc.Text = comInfo.Name;

            }

            // Enable back button
            if (SelectedIndex > 0)
            {
                buttonBack.Enabled = true;
            }
            else
            {
                buttonBack.Enabled = false;
            }

            // Check if we are done or not.
            if (SelectedIndex < (Functions.Count - 1))
            {
                buttonNext.Enabled = true;
            }
            else
            {
                if (!DesignMode && Functions.Count > 1)
                    buttonBack.Enabled = true;

                buttonNext.Enabled = false;
            }

            // Figure out what should be focussed - if we have an active control,
            // pass that to FocusFirstTabIdex.  Otherwise give focus to the wizard page
            // itself.  This handles the tab order focus.
            Control active = this.ActiveControl;
            if (active != null)
                FocusFirstTabIndex(active);
            else
                FocusFirstTabIndex(this);

            // Force a painting so that the labels update.
            Invalidate();
        }

        /// <summary>
        /// Sets input focus to the first control that has a smaller TabIndex than any other
        /// control in the tree.
        /// </summary>
        private void FocusFirstTabIndex(Control ctrl)
        {
            // Both branches end with ctrl receiving focus. firstControl only takes part in the
            // TabIndex comparison.
            Control firstControl = GetNextControl(ctrl, true);

            if (firstControl != null && ctrl.CanFocus && ctrl.TabIndex < firstControl.TabIndex)
            {
                firstControl = ctrl;
                firstControl.Focus();
                return;
            }
            ctrl.Focus();
        }

        public delegate void BeforeSwitchPagesEventHandler(object sender, BeforeSwitchPagesEventArgs e);
        public delegate void AfterSwitchPagesEventHandler(object sender, AfterSwitchPagesEventArgs e);

        /// <summary>
        /// Occurs before the wizard pages are switched, giving the user a
        /// chance to validate.
        /// </summary>
        [Description("Occurs before the wizard pages are switched, giving the user a chance to validate.")]
        [Category("Wizard")]
        public event BeforeSwitchPagesEventHandler BeforeSwitchPages;

        /// <summary>
        /// Occurs after the wizard pages are switched, giving the user a
        /// chance to setup the new page.
        /// </summary>
        [Description("Occurs after the wizard pages are switched, giving the user a chance to setup the new page.")]
        [Category("Wizard")]
        public event AfterSwitchPagesEventHandler AfterSwitchPages;

        /// <summary>
        /// Occurs when wizard is canceled, giving the user a
        /// chance to validate.
        /// </summary>
        [Description("Occurs when wizard is canceled, giving the user a chance to validate.")]
        [Category("Wizard")]
        public event CancelEventHandler Cancel;
        
        /// <summary>
        /// Occurs when wizard is finished, giving the user a
        /// chance to do extra stuff.
        /// </summary>
        [Description("Occurs when wizard is finished, giving the user a chance to do extra stuff.")]
        [Category("Wizard")]
        public event EventHandler Finish;

        /// <summary>
        /// Occurs when the user clicks the help button.
        /// </summary>
        [Description("Occurs when the user clicks the help button.")]
        [Category("Wizard")]
        public event EventHandler Help;

        /// <summary>
        /// Sends the OnBeforeSwitchPages event.  Final step of the Next() and Back()
        /// methods.
        /// </summary>
        protected virtual void OnBeforeSwitchPages(BeforeSwitchPagesEventArgs e)
        {
            // Handlers run before anything is saved. They may cancel, and then the combo choices
            // on this page are not stored, or they may change NewIndex.
            if (BeforeSwitchPages != null)
                BeforeSwitchPages(this, e);

            if (e.Cancel)
            {
                return;
            }

            // save the parameter first.
            int acIndex = comboBoxPluggedIn.SelectedIndex;
            int batteryIndex = comboBoxBattery.SelectedIndex;
            // Must come before ActivateFunction. After the switch, SelectedFunction and the combos
            // belong to the new page.
            m_DataIO.SetFuncParamIndex(SelectedFunction.FuncID, acIndex, batteryIndex);

            // We pull out e.NewIndex here because the BeforeSwitchPages
            // event may have changed it to adjust focus.
            ActivateFunction(e.NewIndex);
            // The same args object is passed on, so AfterSwitchPages handlers see any NewIndex a
            // handler changed.
            OnAfterSwitchPages(e);
        }

        /// <summary>
        /// Sends the OnAfterSwitchPages event.  Final step of the Next() and
        /// Back() methods.
        /// </summary>
        protected virtual void OnAfterSwitchPages(AfterSwitchPagesEventArgs e)
        {
            if (AfterSwitchPages != null)
                AfterSwitchPages(this, e);
        }

        /// <summary>
        /// Sends the OnCancel event.  Rebroadcasts the cancel event to the
        /// form that owns the wizard.
        /// </summary>
        protected virtual void OnCancel(CancelEventArgs e)
        {
            if (Cancel != null)
                Cancel(this, e);

            // Resetting DialogResult to None keeps the parent form open after the button's Cancel
            // result.
            if (e.Cancel)
            {
                ParentForm.DialogResult = DialogResult.None;
                return;
            }
            ParentForm.Close();
        }

        /// <summary>
        /// Sends the OnFinish event.  Rebroadcasts the finish event to the
        /// form that owns the wizard.
        /// </summary>
        protected virtual void OnFinish(EventArgs e)
        {
            // Handlers run before saving and cannot stop the finish.
            if (Finish != null)
                Finish(this, e);

            // save the parameter first.
            int acIndex = comboBoxPluggedIn.SelectedIndex;
            int batteryIndex = comboBoxBattery.SelectedIndex;
            m_DataIO.SetFuncParamIndex(SelectedFunction.FuncID, acIndex, batteryIndex);

            // Writes every page's stored choices at once. Nothing reaches the scheme before this
            // call.
            m_DataIO.WriteScheme(ref GUID_POWERSAVER);

            IntPtr hWnd = IntPtr.Zero;
                
            // get handle ptr to main dialog
            hWnd = FindWindow(null, "Sony Power Management");

            if (hWnd != IntPtr.Zero)
            {
                // Posted without waiting, so the main window refreshes after this form has closed.
                // The number must stay in step with what that window handles.
                PostMessage(hWnd, 0x464, 0, 0);
            }


            ParentForm.Close();
        }

        /// <summary>
        /// Sends the OnHelp event.  Rebroadcasts the help event to the
        /// form that owns the wizard.
        /// </summary>
        protected virtual void OnHelp(EventArgs e)
        {
            if (Help != null)
                Help(this, e);
        }

        #region Internal message handlers

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // With an empty list no page is shown, and the combos stay empty.
            if (Functions.Count > 0)
            {
                ActivateFunction(0);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Rectangle headerBackground = ClientRectangle;
            Rectangle headerGlyphBounds = Rectangle.Empty;
            Rectangle headerTitleBounds = Rectangle.Empty;
            Rectangle headerDescriptionBounds = Rectangle.Empty;
            StringFormat headerFormat = StringFormat.GenericDefault;

            headerFormat.LineAlignment = StringAlignment.Near;
            headerFormat.Alignment = StringAlignment.Near;
            headerFormat.Trimming = StringTrimming.EllipsisCharacter;

            // The etched line takes the bottom of the header band. The white fill is then
            // shortened by the border height so the line stays visible.
            headerBackground.Height = HEADER_AREA_HEIGHT;
            ControlPaint.DrawBorder3D(e.Graphics, headerBackground, Border3DStyle.Etched, Border3DSide.Bottom);
            headerBackground.Height -= SystemInformation.Border3DSize.Height;
            headerBackground.Width = ScaleX(headerBackground.Width);
            headerBackground.Height = ScaleY(headerBackground.Height);
            e.Graphics.FillRectangle(SystemBrushes.Window, headerBackground);

            // A 12-unit margin around the glyph. At 144 DPI it becomes 18, and the 32 glyph
            // becomes 48.
            int barMargins = 12;
            barMargins = ScaleX(barMargins);              
            int scaledGlyphSize = ScaleX(HEADER_GLYPH_SIZE);
            headerGlyphBounds.Location = new Point(barMargins, barMargins);
            headerGlyphBounds.Size = new Size(scaledGlyphSize, scaledGlyphSize);

            Icon icon = HeaderImage;
            Font descriptionFont = HeaderFont;
            Font titleFont = HeaderTitleFont;

            // Without an icon, a focus rectangle marks the glyph's place.
            if (icon == null)
            {
                ControlPaint.DrawFocusRectangle(e.Graphics, headerGlyphBounds);
            }
            else
            {
                e.Graphics.DrawIcon(icon, headerGlyphBounds);
            }

            // A width of 0 measures without wrapping. The height is rounded up so descenders are
            // not clipped.
            int titleTopOffset = (int)Math.Ceiling(e.Graphics.MeasureString(m_Title, titleFont, 0, headerFormat).Height);
            titleTopOffset = ScaleY(titleTopOffset);
            int labelLeft = headerGlyphBounds.Right + ScaleX(HEADER_TEXT_PADDING); 
            int labelTop = ScaleY(8);
            headerTitleBounds.Location = new Point(labelLeft, labelTop);
            int lableRight = headerGlyphBounds.Right + ScaleX(HEADER_TEXT_PADDING);
            headerTitleBounds.Size = new Size(Width - lableRight, titleTopOffset);
            headerDescriptionBounds.Location = headerTitleBounds.Location;
            // The description starts 4 units below the title's measured height and runs to the
            // bottom of the header band.
            headerDescriptionBounds.Y += (titleTopOffset + ScaleY(4));
            headerDescriptionBounds.Size = new Size(Width - headerGlyphBounds.Right
                - ScaleX(16), ScaleY(HEADER_AREA_HEIGHT) - headerDescriptionBounds.Y);

            e.Graphics.DrawString(m_Title, titleFont, SystemBrushes.WindowText,
                headerTitleBounds, headerFormat);
            e.Graphics.DrawString(m_Description, descriptionFont, SystemBrushes.WindowText,
                headerDescriptionBounds, headerFormat);
            // Without a title font set, HeaderTitleFont made a new font for this paint.
            if (m_HeaderTitleFont == null)
            {
                titleFont.Dispose();
            }

            Rectangle footerBackground = ClientRectangle;
            // The footer band is the bottom FOOTER_AREA_HEIGHT units. At 96 DPI with Height 360,
            // it spans Y 320 to 360.
            footerBackground.Y = ScaleY(Height) - ScaleY(FOOTER_AREA_HEIGHT);
            footerBackground.Height = ScaleY(FOOTER_AREA_HEIGHT);
            ControlPaint.DrawBorder3D(e.Graphics, footerBackground, Border3DStyle.Etched,
                       Border3DSide.Top);
            
            // draw line separately
            float dpiX;
            using (Graphics graphics = CreateGraphics())
            {
                dpiX = graphics.DpiX;
            }
            if (dpiX > 96.0)
            {
                // line above the buttons
                Pen aPen = new Pen(Color.Black);
                // The line sits three quarters of the way from the plugged-in combo down to the
                // Back button. For example, combo bottom 200 and Back top 240 give y 230.
                e.Graphics.DrawLine(aPen, 0, comboBoxPluggedIn.Bottom + (buttonBack.Top - comboBoxPluggedIn.Bottom) * 3 / 4, this.Width, comboBoxPluggedIn.Bottom + (buttonBack.Top - comboBoxPluggedIn.Bottom) * 3 / 4);

                // line below the header
                e.Graphics.DrawLine(aPen, 0, headerDescriptionBounds.Bottom - 1, this.Width, headerDescriptionBounds.Bottom - 1);
                aPen.Dispose();
            }

            // Called last, so Paint handlers draw over the header and footer.
            base.OnPaint(e);
        }

        #endregion

        #endregion

        #region class WizardPageDesigner
        // Designer for the wizard pages
        internal class WizardPageDesigner : ParentControlDesigner
        {
            #region SelectionRules

            /// <summary>
            /// In the designer, pages can be selected but not moved or resized.
            /// </summary>
            public override SelectionRules SelectionRules
            {
                get{ return (SelectionRules.Visible | SelectionRules.Locked); }
            }

            #endregion
        }
        #endregion

        #region class WizardDesigner
        internal class WizardDesigner : ParentControlDesigner
        {
            #region WndProc

            /// <summary>
            /// In the designer, clicks on Next and Back page through the wizard instead of
            /// selecting the button. While the wizard is the primary selection, no left click or
            /// double-click reaches the base designer.
            /// </summary>
            protected override void WndProc(ref Message msg)
            {
                // WM_LBUTTONDOWN or WM_LBUTTONDBLCLK
                if(msg.Msg == 0x0201 || msg.Msg == 0x0203)
                {
                    ISelectionService selSvc = (ISelectionService)GetService(typeof(ISelectionService));

                    if(selSvc.PrimarySelection is CustomWizard)
                    {
                        CustomWizard wizard = (CustomWizard)selSvc.PrimarySelection;

                        // Each half is cast through short so negative coordinates keep their sign.
                        // For example, LParam 0x00140030 gives x 48 and y 20 in client
                        // coordinates.
                        int loWord = unchecked((short)(int)msg.LParam);
                        int hiWord = unchecked((short)(((int)msg.LParam & 0xFFFF0000) >> 16));
                        Point mouseLoc = new Point(loWord, hiWord);

                        if(msg.HWnd == wizard.buttonNext.Handle)
                        {
                            if(wizard.buttonNext.Enabled == true)
                            {
                                Rectangle rect = wizard.buttonNext.ClientRectangle;

                                // The press must fall inside the button's client area, which is
                                // the same frame the coordinates are in.
                                if(rect.Contains(mouseLoc) == true)
                                {
                                    wizard.Next();
                                }
                            }
                        }

                        else if(msg.HWnd == wizard.buttonBack.Handle)
                        {
                            if(wizard.buttonBack.Enabled == true)
                            {
                                Rectangle rect = wizard.buttonBack.ClientRectangle;

                                if(rect.Contains(mouseLoc) == true)
                                {
                                    wizard.Back();
                                }
                            }
                        }
                        return;
                    }
                }

                base.WndProc(ref msg);
            }

            #endregion

            protected override bool DrawGrid
            {
                get { return false; }
            }
        }
        #endregion

        #region class BeforeSwitchPagesEventArgs
        /// <summary>
        /// Holds information for the AfterSwitchPages event.
        /// </summary>
        public class AfterSwitchPagesEventArgs : EventArgs
        {
            /// <summary>
            /// Internal Constructor.  Should not be created outside the library.
            /// </summary>
            internal AfterSwitchPagesEventArgs(int oldIndex, int newIndex)
            {
                // AfterSwitchPages receives a BeforeSwitchPagesEventArgs instance, so NewIndex
                // there reflects any change made before the switch.
                this.oldIndex = oldIndex;
                this.newIndex = newIndex;
            }

            private int oldIndex;
            /// <summary>
            /// Protected so that the derived NewIndex setter can redirect the switch.
            /// </summary>
            protected int newIndex;

            /// <summary>
            /// Gets the index of the old page.
            /// </summary>
            public int OldIndex
            {
                get
                {
                    return oldIndex;
                }
            }

            /// <summary>
            /// Gets the index of the new page.
            /// </summary>
            public int NewIndex
            {
                get
                {
                    return newIndex;
                }
            }
        }

        /// <summary>
        /// Holds information for the BeforeSwitchPages event.
        /// </summary>
        public class BeforeSwitchPagesEventArgs : AfterSwitchPagesEventArgs
        {
            /// <summary>
            /// Internal Constructor.  Should not be created outside the library.
            /// </summary>
            internal BeforeSwitchPagesEventArgs(int oldIndex, int newIndex)
      : base(oldIndex, newIndex)
            {
            }

            /// <summary>
            /// False by default, so a switch goes ahead unless a handler sets it.
            /// </summary>
            private bool cancel;

            /// <summary>
            /// Gets or sets a value indicating whether the switch should be aborted.  When
            /// Cancel is set to false, Next() or Back will still be in progress when the
            /// event finishes.
            /// </summary>
            public bool Cancel
            {
                get
                {
                    return cancel;
                }
                set
                {
                    cancel = value;
                }
            }

            /// <summary>
            /// Gets or sets the index of the new page.  Use this to determine a different
            /// page to jump to.
            /// </summary>
            public new int NewIndex
            {
                get
                {
                    return newIndex;
                }
                set
                {
                    newIndex = value;
                }
            }
        }
        #endregion

        #region Structure and enum for drawing text

        // Format flags for DrawText
        public enum DrawTextFomatFlag : uint
        {
            /// <summary>
            /// Win32 DrawText flags. Top and left are 0, meaning the default when no other
            /// alignment bit is set.
            /// </summary>
            DT_TOP = 0X00000000,
            DT_LEFT = 0X00000000,
            DT_CENTER = 0X00000001,
            DT_RIGHT = 0X00000002,
            DT_VCENTER = 0X00000004,
            DT_BOTTOM = 0X00000008,
            DT_WORDBREAK = 0X00000010,
            DT_SINGLELINE = 0X00000020,
            DT_EXPANDTABS = 0X00000040,
            DT_TABSTOP = 0X00000080,
            DT_NOCLIP = 0X00000100,
            DT_EXTERNALLEADING = 0X00000200,
            DT_CALCRECT = 0X00000400,
            DT_NOPREFIX = 0X00000800,
            DT_INTERNAL = 0X00001000,
            DT_EDITCONTROL = 0X00002000,
            DT_PATH_ELLIPSIS = 0X00004000,
            DT_END_ELLIPSIS = 0X00008000,
            DT_MODIFYSTRING = 0X00010000,
            DT_RTLREADING = 0X00020000,
            DT_WORD_ELLIPSIS = 0X00040000,
            DT_NOFULLWIDTHCHARBREAK = 0X00080000,
            DT_HIDEPREFIX = 0X00100000,
            DT_PREFIXONLY = 0X00200000
        }

        /// <summary>
        /// Contains the coordinates of a rectangle. The left member contains the x-coordinate of the upper left corner
        /// of the rectangle. The top member contains the y-coordinate of the upper left corner of the rectangle. The 
        /// right member contains the x-coordinate of the lower right corner of the rectangle. The bottom member contains 
        /// the y-coordinate of the lower right corner of the rectangle.
        /// </summary>
        public struct RECT
        {
            /// <summary>
            /// x-coordinate of the upper left corner of the rectangle
            /// </summary>
            public int left;
            /// <summary>
            /// y-coordinate of the upper left corner of the rectangle
            /// </summary>
            public int top;
            /// <summary>
            /// x-coordinate of the lower right corner of the rectangle
            /// </summary>
            public int right;
            /// <summary>
            /// y-coordinate of the lower right corner of the rectangle
            /// </summary>
            public int bottom;
        }

        #endregion

        /// <summary>
        /// FindWindow with a null class matches a window by title alone.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr FindWindow(string strClass, string strTitle);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool PostMessage(IntPtr ptrWnd, uint uintMsg, int wParam, int lParam);

        [DllImport("Gdi32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);

        [DllImport("Gdi32.dll", CharSet = CharSet.Auto)]
        public static extern Int32 DeleteObject(IntPtr hgdiobj);

        /// <summary>
        /// CharSet.Auto makes the string and nCount use the same character width, so
        /// strLabel.Length is a valid count.
        /// </summary>
        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        public static extern Int32 DrawText(IntPtr hDC, [MarshalAs(UnmanagedType.LPTStr)] String pszDrawText, Int32 nCount, ref RECT rect, DrawTextFomatFlag uiFormat);

        [DllImport("Gdi32.dll", CharSet = CharSet.Auto)]
        public static extern int SetBkMode(IntPtr hdc, int iBkMode);

        private int ScaleX(int x)
        {
            // Converts from 96 DPI to the screen's DPI. At 96 the value is unchanged, and at 120
            // DPI 100 becomes 125.
            using (Graphics graphics = CreateGraphics())
            {
                return Program.MulDiv(x, (int)(graphics.DpiX), 96);
            }
        }

        private int ScaleY(int y)
        {
            using (Graphics graphics = CreateGraphics())
            {
                return Program.MulDiv(y, (int)(graphics.DpiY), 96);
            }
        }

        private void DrawTextEx(Graphics graphic, String strLabel, Rectangle rect)
        {
            // draw the text for the main function group box control
            IntPtr hdc = graphic.GetHdc();
            // ToHfont creates a GDI font that this method has to delete itself.
            IntPtr hfont = this.Font.ToHfont();

            IntPtr hgdiobj = SelectObject(hdc, hfont);

            // The order matters. GDI calls run between GetHdc and ReleaseHdc, when the Graphics
            // object must not be used.
            SetBkMode(hdc, TRANSPARENT);

            // Convert the drawing area to a Win32 rectangle
            RECT winrect = new RECT();
            winrect.left = rect.Left;
            winrect.right = rect.Right;
            winrect.top = rect.Top;
            winrect.bottom = rect.Bottom;

            // DT_WORDBREAK wraps the text at the right edge of winrect. The bottom edge still
            // clips.
            DrawText(hdc, strLabel, strLabel.Length, ref winrect, DrawTextFomatFlag.DT_WORDBREAK);

            // The previous object is selected back before the font is deleted, so the font is no
            // longer in the DC when it is freed.
            SelectObject(hdc, hgdiobj);
            DeleteObject(hfont);
            graphic.ReleaseHdc(hdc);
        }

        // lines of help text used to describe the current page. 
        private void groupBoxFuncDesc_Paint(object sender, PaintEventArgs e)
        {
            // Draw String
            if (SelectedFunction == null || String.IsNullOrEmpty(SelectedFunction.FuncID.ToString()))
            {
                return;
            }

            // FuncID is used as a direct index into m_DescStringLst.
            String strLabel = m_StringTable.GetString(m_DescStringLst[SelectedFunction.FuncID]);
            // With no text for the key, only the group box frame and caption show.
            if (String.IsNullOrEmpty(strLabel))
            {
                return;
            }

            // The left inset of 8 and the top inset of 18, below the caption, are scaled. Width
            // and height come from the group box, which CustomWizard_Load has already scaled.
            Rectangle rect = new Rectangle(ScaleX(groupBoxFuncDesc.ClientRectangle.X + 8), ScaleY(groupBoxFuncDesc.ClientRectangle.Y + 18), groupBoxFuncDesc.Width - 16, groupBoxFuncDesc.Height);
            DrawTextEx(e.Graphics, strLabel, rect);
        }

        /// <summary>
        /// Runs once, from base.OnLoad, before OnLoad activates the first page. Each control's
        /// bounds are scaled from 96 DPI to the screen's DPI in place, so a second run would scale
        /// them twice.
        /// </summary>
        private void CustomWizard_Load(object sender, EventArgs e)
        {
            int width = ScaleX(this.Size.Width);
            int height = ScaleY(this.Size.Height);
            
            this.Size = new Size(width, height);

            groupBoxFuncDesc.Left = ScaleX(groupBoxFuncDesc.Left);
            groupBoxFuncDesc.Top = ScaleY(groupBoxFuncDesc.Top);
            groupBoxFuncDesc.Width = ScaleX(groupBoxFuncDesc.Width);
            groupBoxFuncDesc.Height = ScaleY(groupBoxFuncDesc.Height);

            labelBattery.Left = ScaleX(labelBattery.Left);
            labelBattery.Top = ScaleY(labelBattery.Top);
            labelBattery.Width = ScaleX(labelBattery.Width);
            labelBattery.Height = ScaleY(labelBattery.Height);

            labelPluggedIn.Left = ScaleX(labelPluggedIn.Left);
            labelPluggedIn.Top = ScaleY(labelPluggedIn.Top);
            labelPluggedIn.Width = ScaleX(labelPluggedIn.Width);
            labelPluggedIn.Height = ScaleY(labelPluggedIn.Height);

            comboBoxBattery.Left = ScaleX(comboBoxBattery.Left);
            comboBoxBattery.Top = ScaleY(comboBoxBattery.Top);
            comboBoxBattery.Width = ScaleX(comboBoxBattery.Width);
            comboBoxBattery.Height = ScaleY(comboBoxBattery.Height);

            comboBoxPluggedIn.Left = ScaleX(comboBoxPluggedIn.Left);
            comboBoxPluggedIn.Top = ScaleY(comboBoxPluggedIn.Top);
            comboBoxPluggedIn.Width = ScaleX(comboBoxPluggedIn.Width);
            comboBoxPluggedIn.Height = ScaleY(comboBoxPluggedIn.Height);

            buttonHelp.Left = ScaleX(buttonHelp.Left);
            buttonHelp.Top = ScaleY(buttonHelp.Top);
            buttonHelp.Width = ScaleX(buttonHelp.Width);
            buttonHelp.Height = ScaleY(buttonHelp.Height);

            buttonCancel.Left = ScaleX(buttonCancel.Left);
            buttonCancel.Top = ScaleY(buttonCancel.Top);
            buttonCancel.Width = ScaleX(buttonCancel.Width);
            buttonCancel.Height = ScaleY(buttonCancel.Height);

            buttonNext.Left = ScaleX(buttonNext.Left);
            buttonNext.Top = ScaleY(buttonNext.Top);
            buttonNext.Width = ScaleX(buttonNext.Width);
            buttonNext.Height = ScaleY(buttonNext.Height);

            buttonBack.Left = ScaleX(buttonBack.Left);
            buttonBack.Top = ScaleY(buttonBack.Top);
            buttonBack.Width = ScaleX(buttonBack.Width);
            buttonBack.Height = ScaleY(buttonBack.Height);
        }
    }
}
