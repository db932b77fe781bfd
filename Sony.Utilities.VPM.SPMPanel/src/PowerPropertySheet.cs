/*
 * Shows a property-sheet page that lists the power functions of the scheme currently selected
 * elsewhere in the parent dialog, and lets the user change each function's parameters. On
 * activation, the page reads the text of the uppermost combo box in the sheet's first page and
 * matches it to a power scheme GUID by enumerating scheme friendly names. It then loads that
 * scheme's function ids through DataIO and fills the list with group headers and items. Each
 * item's combo box writes its selection back to DataIO and marks the sheet as changed. Apply and
 * Reset write or reload through DataIO and post a status message to a window found by its title.
 * The labels are owner-painted with GDI DrawText using m_Font.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using Sony.Utilities.VPM.SPMCommon;

namespace Sony.Utilities.VPM.SPMPanel
{
    public class PowerPropertySheet : SheetControlEx
    {
        /// <summary>
        /// Window class name that FindWindowEx uses to collect the combo boxes that are direct
        /// children of the sheet's first page.
        /// </summary>
        private const string WND_CLASS_COMBO_BOX = "ComboBox";
        /// <summary>
        /// Posted after Apply and Reset to the top-level window found by title, with both
        /// parameters zero.
        /// </summary>
        private const uint WM_CHECK_STATUS = 0x464;
        /// <summary>
        /// Sent to the property-sheet frame with this page's handle, so the frame registers that
        /// the page has unsaved changes.
        /// </summary>
        private const uint PSM_CHANGED = 0x468;

        #region Private Member

        /// <summary>
        /// Holds the function list and the selected parameter indexes for the current scheme:
        /// Intial loads them, combo changes update them and WriteScheme saves them.
        /// </summary>
        private DataIO        m_DataIO        = new DataIO();
        private StringTable   m_StringTable   = new StringTable();
        /// <summary>
        /// Replaced for every id inside GetFuncList, so between calls it holds the info of the last
        /// id that was read.
        /// </summary>
        private FunctionInfo  m_FuncInfo      = new FunctionInfo();
        
        /// <summary>
        /// Starts at 50 and is then overwritten in the constructor from the string table;
        /// OnSetActive counts the group box title against it in characters.
        /// </summary>
        private int GROUPBOX_TEXT_MAXLENGTH = 50;

        private String strLabelIntroduce    = String.Empty;
        private String strLabelDescription  = String.Empty;
        private String strLabelCurrentProfile = String.Empty;
        /// <summary>
        /// Stays empty until OnSetActive runs. Because OnSetActive reloads only when the name
        /// differs from this value, an empty scheme name read on first activation loads nothing.
        /// </summary>
        private String strLabelProfileName  = String.Empty;

        #endregion

        #region Windows Form Designer

        #region DPI に基づいてスケーリングするコード
        /// <summary>
        /// Converts a 96-DPI design coordinate to the current horizontal DPI with MulDiv, which
        /// computes x*dpi/96 with rounding; for example, 800 at 144 DPI gives 1200. Each call
        /// creates and disposes its own Graphics.
        /// </summary>
        private int ScaleX(int x)
        {
            using (Graphics graphics = CreateGraphics())
            {
                return Win32.MulDiv(x, (int)(graphics.DpiX), 96);
            }
        }

        /// <summary>
        /// Vertical counterpart of ScaleX, which uses DpiY; for example, 40 at 120 DPI gives 50.
        /// </summary>
        private int ScaleY(int y)
        {
            using (Graphics graphics = CreateGraphics())
            {
                return Win32.MulDiv(y, (int)(graphics.DpiY), 96);
            }
        }
        #endregion

        /// <summary>
        /// Applies each control's resources and then rescales its position and size with
        /// ScaleX/ScaleY; the texts come from the string table. The picture box takes one of three
        /// resource sets chosen from DpiX: above 144 and above 120 both take the 150 set, above 96
        /// takes the 125 set, and anything else takes the base set. Only its position is rescaled.
        /// Label_Introduce is stretched so that it ends at the group box's right edge, and the page
        /// size is 800x800 scaled.
        /// </summary>
        private void InitializeComponent() 
        {
            this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PowerPropertySheet));
            this.PwrPictureBox = new System.Windows.Forms.PictureBox();
            this.Label_CurrentProfile = new System.Windows.Forms.Label();
            this.Label_ProfileName = new System.Windows.Forms.Label();
			this.GroupBox_Device = new System.Windows.Forms.GroupBox();
			this.ListView_PowerLst = new Sony.Utilities.VPM.SPMPanel.ListViewEx();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.imLst = new System.Windows.Forms.ImageList(this.components);
            this.Label_Description = new System.Windows.Forms.Label();
            this.Button_Reset = new Sony.Utilities.VPM.SPMPanel.ButtonEx();
            this.Button_Help = new Sony.Utilities.VPM.SPMPanel.ButtonEx();
            this.LinkLabel_BatteryUseHelp = new Sony.Utilities.VPM.SPMPanel.LinkLabelEx();
            this.Button_TabTransition = new Button();
            this.Label_Introduce = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.PwrPictureBox)).BeginInit();
            this.GroupBox_Device.SuspendLayout();
            this.SuspendLayout();
            //
            // PwrPictureBox
            //
            #region Dpi

            int dpi;
            using (Graphics graphics = CreateGraphics())
            {
                dpi = (int)graphics.DpiX;
            }
            int compatibilityScale = 96;

            if (dpi > 144)
            {
                compatibilityScale = 192;
            }
            else if (dpi > 120)
            {
                compatibilityScale = 144;
            }
            else if (dpi > 96)
            {
                compatibilityScale = 120;
            }

            switch (compatibilityScale)
            {
                case 120:                   
					resources.ApplyResources(this.PwrPictureBox, "PwrPictureBox125");
                    this.PwrPictureBox.Name="PwrPictureBox125";
                    break;
                case 144:                 
					resources.ApplyResources(this.PwrPictureBox, "PwrPictureBox150");
                    this.PwrPictureBox.Name="PwrPictureBox150";
                    break;
                case 192:
					resources.ApplyResources(this.PwrPictureBox, "PwrPictureBox150");
                    this.PwrPictureBox.Name="PwrPictureBox150";
                    break;
                default:
					resources.ApplyResources(this.PwrPictureBox, "PwrPictureBox");
                    this.PwrPictureBox.Name="PwrPictureBox";
                    break;
            }
            #endregion

            this.PwrPictureBox.AccessibleDescription = null;
            this.PwrPictureBox.AccessibleName = null;

            this.PwrPictureBox.Top = ScaleY(this.PwrPictureBox.Top);
            this.PwrPictureBox.Left = ScaleX(this.PwrPictureBox.Left);
            this.PwrPictureBox.BackgroundImage = null;
            this.PwrPictureBox.Font = null;
            this.PwrPictureBox.ImageLocation = null;
            this.PwrPictureBox.TabStop = true;
            //
            // Label_CurrentProfile
            //
            this.Label_CurrentProfile.AccessibleDescription = null;
            this.Label_CurrentProfile.AccessibleName = null;
            resources.ApplyResources(this.Label_CurrentProfile, "Label_CurrentProfile");
            this.Label_CurrentProfile.Left = ScaleX(this.Label_CurrentProfile.Left);
            this.Label_CurrentProfile.Top = ScaleY(this.Label_CurrentProfile.Top);
            this.Label_CurrentProfile.Width = ScaleX(this.Label_CurrentProfile.Width);
            this.Label_CurrentProfile.Height = ScaleY(this.Label_CurrentProfile.Height);
            this.Label_CurrentProfile.Font = null;
            this.Label_CurrentProfile.Name = "Label_CurrentProfile";
            this.Label_CurrentProfile.Paint += new PaintEventHandler(this.Label_CurrentProfile_Paint);
            //
            // Label_ProfileName
            //
            this.Label_ProfileName.AccessibleDescription = null;
            this.Label_ProfileName.AccessibleName = null;
			resources.ApplyResources(this.Label_ProfileName, "Label_ProfileName");
            this.Label_ProfileName.Left = ScaleX(this.Label_ProfileName.Left);
            this.Label_ProfileName.Top = ScaleY(this.Label_ProfileName.Top);
            this.Label_ProfileName.Width = ScaleX(this.Label_ProfileName.Width);
            this.Label_ProfileName.Height = ScaleY(this.Label_ProfileName.Height);
            this.Label_ProfileName.AutoEllipsis = true;
            this.Label_ProfileName.Font = null;
            this.Label_ProfileName.Name = "Label_ProfileName";
            this.Label_ProfileName.Paint += new PaintEventHandler(this.Label_ProfileName_Paint);
            //
            // GroupBox_Device
            //
            this.GroupBox_Device.AccessibleDescription = null;
            this.GroupBox_Device.AccessibleName = null;
			resources.ApplyResources(this.GroupBox_Device, "GroupBox_Device");
            this.GroupBox_Device.Left = ScaleX(this.GroupBox_Device.Left);
            this.GroupBox_Device.Top = ScaleY(this.GroupBox_Device.Top);
            this.GroupBox_Device.Width = ScaleX(this.GroupBox_Device.Width);
            this.GroupBox_Device.Height = ScaleY(this.GroupBox_Device.Height);
            this.GroupBox_Device.BackgroundImage = null;
            this.GroupBox_Device.Controls.Add(this.ListView_PowerLst);
            this.GroupBox_Device.Controls.Add(this.Label_Description);
            this.GroupBox_Device.Font = null;
            this.GroupBox_Device.Name = "GroupBox_Device";
            this.GroupBox_Device.TabStop = false;
            //
            // ListView_PowerLst
            //
            this.ListView_PowerLst.AccessibleDescription = null;
            this.ListView_PowerLst.AccessibleName = null;
            resources.ApplyResources(this.ListView_PowerLst, "ListView_PowerLst");
            this.ListView_PowerLst.Left = ScaleX(this.ListView_PowerLst.Left);
            this.ListView_PowerLst.Top = ScaleY(this.ListView_PowerLst.Top);
            this.ListView_PowerLst.Width = ScaleX(this.ListView_PowerLst.Width);
            this.ListView_PowerLst.Height = ScaleY(this.ListView_PowerLst.Height);
            this.ListView_PowerLst.BackgroundImage = null;
            this.ListView_PowerLst.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                this.columnHeader1,
                this.columnHeader2,
                this.columnHeader3});
            this.ListView_PowerLst.Font = null;
            this.ListView_PowerLst.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            this.ListView_PowerLst.MultiSelect = false;
            this.ListView_PowerLst.Name = "ListView_PowerLst";
            this.ListView_PowerLst.OwnerDraw = true;
            this.ListView_PowerLst.SmallImageList = this.imLst;
            this.ListView_PowerLst.TabStop = false;
            this.ListView_PowerLst.UseCompatibleStateImageBehavior = false;
            this.ListView_PowerLst.View = System.Windows.Forms.View.Details;
            this.ListView_PowerLst.ColumnWidthChanged += new System.Windows.Forms.ColumnWidthChangedEventHandler(this.ListView_PowerLst_ColumnWidthChanged);
            //
            // columnHeader1
            //
            this.columnHeader1.Text = m_StringTable.GetString("IDS_COLUMNHEADER1_TEXT");
            //
            // columnHeader2
            //
            this.columnHeader2.Text = m_StringTable.GetString("IDS_COLUMNHEADER2_TEXT");
            //
            // columnHeader3
            //
            this.columnHeader3.Text = m_StringTable.GetString("IDS_COLUMNHEADER3_TEXT");
            //
            // imLst
            //
            this.imLst.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imLst.ImageStream")));
            this.imLst.TransparentColor = System.Drawing.Color.Transparent;
            this.imLst.Images.SetKeyName(0, "");
            this.imLst.Images.SetKeyName(1, "");
            //
            // Label_Description
            //
			this.Label_Description.AccessibleDescription = null;
            this.Label_Description.AccessibleName = null;
            resources.ApplyResources(this.Label_Description, "Label_Description");
            this.Label_Description.Left = ScaleX(this.Label_Description.Left);
            this.Label_Description.Top = ScaleY(this.Label_Description.Top);
            this.Label_Description.Width = ScaleX(this.Label_Description.Width);
            this.Label_Description.Height = ScaleY(this.Label_Description.Height);
            this.Label_Description.Font = null;
            this.Label_Description.Name = "Label_Description";
            this.Label_Description.Paint += new PaintEventHandler(this.Label_Description_Paint);
            //
            // Button_Reset
            //
            this.Button_Reset.AccessibleDescription = null;
            this.Button_Reset.AccessibleName = null;
            resources.ApplyResources(this.Button_Reset, "Button_Reset");
            this.Button_Reset.Left = ScaleX(this.Button_Reset.Left);
            this.Button_Reset.Top = ScaleY(this.Button_Reset.Top);
            this.Button_Reset.Width = ScaleX(this.Button_Reset.Width);
            this.Button_Reset.Height = ScaleY(this.Button_Reset.Height);
            this.Button_Reset.Text = m_StringTable.GetString("IDS_BUTTON_RESET");
            this.Button_Reset.BackgroundImage = null;
            this.Button_Reset.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.ActiveCaption;
            this.Button_Reset.Name = "Button_Reset";
            this.Button_Reset.UseVisualStyleBackColor = true;
            this.Button_Reset.Click += new EventHandler(this.Button_Reset_Click);
            //
            // Button_Help
            //
            this.Button_Help.AccessibleDescription = null;
            this.Button_Help.AccessibleName = null;
            resources.ApplyResources(this.Button_Help, "Button_Help");
            this.Button_Help.Left = ScaleX(this.Button_Help.Left);
            this.Button_Help.Top = ScaleY(this.Button_Help.Top);
            this.Button_Help.Width = ScaleX(this.Button_Help.Width);
            this.Button_Help.Height = ScaleY(this.Button_Help.Height);
            this.Button_Help.Text = m_StringTable.GetString("IDS_BUTTON_HELP");
            this.Button_Help.BackgroundImage = null;
            this.Button_Help.Name = "Button_Help";
            this.Button_Help.UseVisualStyleBackColor = true;
            this.Button_Help.Click += new EventHandler(this.Button_Help_Click);
            //
            // LinkLabel_BatteryUseHelp
            //
            this.LinkLabel_BatteryUseHelp.AccessibleDescription = null;
            this.LinkLabel_BatteryUseHelp.AccessibleName = null;
            resources.ApplyResources(this.LinkLabel_BatteryUseHelp, "LinkLabel_BatteryUseHelp");
            this.LinkLabel_BatteryUseHelp.Left = ScaleX(this.LinkLabel_BatteryUseHelp.Left);
            this.LinkLabel_BatteryUseHelp.Top = ScaleY(this.LinkLabel_BatteryUseHelp.Top);
            this.LinkLabel_BatteryUseHelp.Width = ScaleX(this.LinkLabel_BatteryUseHelp.Width);
            this.LinkLabel_BatteryUseHelp.Height = ScaleY(this.LinkLabel_BatteryUseHelp.Height);
            this.LinkLabel_BatteryUseHelp.Text = m_StringTable.GetString("IDS_LINKLABEL_TEXT");
            this.LinkLabel_BatteryUseHelp.Name = "LinkLabel_BatteryUseHelp";
            this.LinkLabel_BatteryUseHelp.TabStop = true;
            this.LinkLabel_BatteryUseHelp.LinkClicked += new LinkLabelLinkClickedEventHandler(this.LinkLabel_BatteryUseHelp_LinkClicked);
            //
            // Button_TabTransition
            //
            this.Button_TabTransition.AccessibleDescription = null;
            this.Button_TabTransition.AccessibleName = null;
            resources.ApplyResources(this.Button_TabTransition, "Button_TabTransition");
            this.Button_TabTransition.Left = ScaleX(this.Button_TabTransition.Left);
            this.Button_TabTransition.Top = ScaleY(this.Button_TabTransition.Top);
            this.Button_TabTransition.Width = ScaleX(this.Button_TabTransition.Width);
            this.Button_TabTransition.Height = ScaleY(this.Button_TabTransition.Height);
            this.Button_TabTransition.BackgroundImage = null;
            this.Button_TabTransition.Font = null;
            this.Button_TabTransition.Name = "Button_TabTransition";
            this.Button_TabTransition.UseVisualStyleBackColor = true;
            //
            // Label_Introduce
            //
            this.Label_Introduce.AccessibleDescription = null;
            this.Label_Introduce.AccessibleName = null;
            resources.ApplyResources(this.Label_Introduce, "Label_Introduce");
            this.Label_Introduce.Left = ScaleX(this.Label_Introduce.Left);
            this.Label_Introduce.Top = ScaleY(this.Label_Introduce.Top);
            this.Label_Introduce.Width = this.GroupBox_Device.Right - this.Label_Introduce.Left;
            this.Label_Introduce.Height = ScaleY(this.Label_Introduce.Height);
            this.Label_Introduce.Name = "Label_Introduce";
            this.Label_Introduce.Paint += new PaintEventHandler(this.Label_Introduce_Paint);
            //
            // PowerPropertySheet
            //
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.BackColor = System.Drawing.SystemColors.Window;
            this.BackgroundImage = null;
            int x = ScaleX(800);
            int y = ScaleY(800);
            this.Size = new System.Drawing.Size(x, y);
            this.Controls.Add(this.Label_Introduce);
            this.Controls.Add(this.PwrPictureBox);
            this.Controls.Add(this.Label_ProfileName);
            this.Controls.Add(this.Label_CurrentProfile);
            this.Controls.Add(this.GroupBox_Device);
            this.Controls.Add(this.LinkLabel_BatteryUseHelp);
            this.Controls.Add(this.Button_Reset);
            this.Controls.Add(this.Button_Help);
            this.Controls.Add(this.Button_TabTransition);
            this.Name = "PowerPropertySheet";
            this.SheetTitle = m_StringTable.GetString("IDS_POWERPROPERTYSHEET_TITLE");
            this.Font = new Font(m_StringTable.GetString("IDS_UI_FONT"), Convert.ToSingle(m_StringTable.GetString("IDS_UI_FONTSIZE")),
                                                    FontStyle.Regular);
            this.Paint += new PaintEventHandler(this.PowerPropertySheet_Paint);        
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            ((System.ComponentModel.ISupportInitialize)(this.PwrPictureBox)).EndInit();
            this.GroupBox_Device.ResumeLayout(false);
            this.GroupBox_Device.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// PowerPropertySheetコンストラクタ
        /// </summary>
        public PowerPropertySheet() {
            // Runs before any control is created, so that the controls built below are drawn with
            // visual styles.
            Application.EnableVisualStyles();

            // m_StringTable is a field initializer, so it already exists when InitializeComponent
            // reads column and button texts from it.
            InitializeComponent();

            // Convert.ToInt32 throws if the table entry is not an integer string, and then the
            // page is not constructed.
            GROUPBOX_TEXT_MAXLENGTH = Convert.ToInt32(m_StringTable.GetString("GROUPBOX_TEXT_MAXLENGTH"));

            // A font separate from this.Font; DrawText and DrawTextEx make a new GDI font from it
            // on every paint.
            m_Font = new Font(m_StringTable.GetString("IDS_UI_FONT"), Convert.ToSingle(m_StringTable.GetString("IDS_UI_FONTSIZE")),
                                        FontStyle.Regular);

            // The Paint handlers draw these cached strings rather than the labels' Text. The
            // profile name is filled in later by OnSetActive.
            strLabelIntroduce   = m_StringTable.GetString("IDS_LABEL4_TEXT");
            strLabelCurrentProfile = m_StringTable.GetString("IDS_LABEL1_TEXT");
            strLabelDescription = m_StringTable.GetString("IDS_LABEL3_TEXT");
        }

        /// <summary>
        /// Power Panel 画面更新
        /// </summary>
        /// <returns>true: 成功 false: 失敗</returns>
        private bool UpdateUI() {
            bool isSuccessful = true;

            // On the first load the list is only filled. On later loads the old function items are
            // deleted first, so that rebuilding does not duplicate rows.
            if (!this.m_bInitial) {
                this.GetFuncList();
                this.ListView_PowerLst.ReDrawItems();
                this.m_bInitial = true;
            }
            else {
                this.ListView_PowerLst.DelFunctionItem();
                this.GetFuncList();
                this.ListView_PowerLst.ReDrawItems();
            }

            // Sets the row image height from the shared Win32.imLstHeight after the list is
            // rebuilt; the width stays at 16.
            this.imLst.ImageSize = new Size(16, Win32.imLstHeight);

            return (isSuccessful);
        }

        /// <summary>
        /// Draws a 1-pixel frame on the page surface around Label_ProfileName. Growing the
        /// rectangle by one pixel left and up, with one more pixel of width and height, places the
        /// outline just outside the label on every side, because DrawRectangle covers X through
        /// X+Width.
        /// </summary>
        private void PowerPropertySheet_Paint(object sender, PaintEventArgs e)
        {
            Pen p                       = new Pen(SystemColors.AppWorkspace, 1f);
            p.DashStyle                 = System.Drawing.Drawing2D.DashStyle.Solid;

            Rectangle rect = new Rectangle(Label_ProfileName.Location.X, Label_ProfileName.Location.Y,
                                            Label_ProfileName.Width, Label_ProfileName.Height);
            rect.X -= 1;
            rect.Width += 1;
            rect.Y -= 1;
            rect.Height += 1;
            e.Graphics.DrawRectangle(p, rect);
            p.Dispose();
        }

        /// <summary>
        /// Each of these label handlers draws its cached string over the label's client area with
        /// word wrapping.
        /// </summary>
        private void Label_Introduce_Paint(object sender, PaintEventArgs e) {
            Graphics grpContext = e.Graphics;
            Rectangle rect      = Label_Introduce.ClientRectangle;

            DrawText(grpContext, strLabelIntroduce, rect);
        }

        private void Label_CurrentProfile_Paint(object sender, PaintEventArgs e) {
            Graphics grpContext = e.Graphics;
            Rectangle rect      = Label_CurrentProfile.ClientRectangle;

            DrawText(grpContext, strLabelCurrentProfile, rect);
        }
        private void Label_Description_Paint(object sender, PaintEventArgs e)
        {
            Graphics grpContext = e.Graphics;
            Rectangle rect      = Label_Description.ClientRectangle;

            DrawText(grpContext, strLabelDescription, rect);
        }

        /// <summary>
        /// The profile name is drawn on one line, so a long scheme name ends in an ellipsis instead
        /// of wrapping.
        /// </summary>
        private void Label_ProfileName_Paint(object sender, PaintEventArgs e) {
            Graphics grpContext = e.Graphics;
            Rectangle rect      = Label_ProfileName.ClientRectangle;

            DrawTextEx(grpContext, strLabelProfileName, rect);
        }

		/// <summary> 
        /// DrawText
        /// </summary>
        /// <param name="graphic">Graphic</param>
        /// <param name="strLabel">String</param>
        /// <param name="rect">Rectangle</param>
        private void DrawText(Graphics graphic, string strLabel, Rectangle rect)
        {
            // Gets the HDC, selects a new HFONT made from m_Font and draws with a transparent
            // background. Afterwards the old font is selected back before DeleteObject, because a
            // font still selected into a DC is not freed. The HDC is released last, so the
            // Graphics can be used again.
            IntPtr hdc      = graphic.GetHdc();
            IntPtr hfont    = m_Font.ToHfont();
            IntPtr hfontold = Win32.SelectObject(hdc, hfont);

            Win32.SetBkMode(hdc, Win32.TRANSPARENT);

            Win32.RECT stc_Rect = new Win32.RECT();
            stc_Rect.left = rect.Left;
            stc_Rect.right = rect.Right;
            stc_Rect.top = rect.Top;
            stc_Rect.bottom = rect.Bottom;
            // DT_WORDBREAK wraps the text at word boundaries inside the rectangle; an empty string
            // draws nothing.
            Win32.DrawText(hdc, strLabel, strLabel.Length, ref stc_Rect, Win32.DrawTextFomatFlag.DT_WORDBREAK);

            Win32.SelectObject(hdc, hfontold);
            Win32.DeleteObject(hfont);
            graphic.ReleaseHdc(hdc);
        }

        /// <summary>  
        /// DrawTextEX
        /// </summary>
        /// <param name="graphic">Graphic</param>
        /// <param name="strLabel">String</param>
        /// <param name="rect">Rectangle</param>
        private void DrawTextEx(Graphics graphic, string strLabel, Rectangle rect) {
            IntPtr handle   = graphic.GetHdc();
            IntPtr hfont    = m_Font.ToHfont();
            IntPtr hfontold = Win32.SelectObject(handle, hfont);

            Win32.SetBkMode(handle, Win32.TRANSPARENT);

            Win32.RECT stcRect = new Win32.RECT();
            // Indents the text 5 pixels from the label's left edge. DT_VCENTER takes effect only
            // together with DT_SINGLELINE, and DT_END_ELLIPSIS cuts the text to fit the width.
            stcRect.left = rect.Left + 5;
            stcRect.right = rect.Right;
            stcRect.top = rect.Top;
            stcRect.bottom = rect.Bottom;
            Win32.DrawText(handle, strLabel, strLabel.Length, ref stcRect,
                Win32.DrawTextFomatFlag.DT_VCENTER | Win32.DrawTextFomatFlag.DT_SINGLELINE | Win32.DrawTextFomatFlag.DT_END_ELLIPSIS);

            Win32.SelectObject(handle, hfontold);
            Win32.DeleteObject(hfont);
            graphic.ReleaseHdc(handle);
        }

        #endregion Public Methods
        #region Private Method

        /// <summary>
        /// グループ、機能、機能パラメータのリストデータを取得する。
        /// </summary>
        private void GetFuncList() {
            // A group header is added whenever an id's group differs from the previous id's group,
            // so only adjacent ids share a header. For example, groups A, A, B, A give the headers
            // A, B, A.
            string preGroup = null;

            if (this.m_FuncIDLst != null) {
                for (int i = 0; i < this.m_FuncIDLst.Length; i++) {
                    int id = this.m_FuncIDLst[i];

                    // An id for which no info is returned is skipped without a row or header.
                    this.m_FuncInfo = m_DataIO.GetFuncInfo(id);

                    if(null != this.m_FuncInfo) {
                        if (preGroup != this.m_FuncInfo.Group) {
                            preGroup = this.m_FuncInfo.Group;
                            this.ListView_PowerLst.AddGroupItem(preGroup);
                        }

                        if (preGroup == this.m_FuncInfo.Group) {
                            List<int> lstInt = new List<int>();
                            // Fills lstInt with the id's parameter indexes; the item gets these
                            // and the change handler, so its combo box reports back through
                            // Combobox_SelectedIndexChanged.
                            this.m_DataIO.GetFuncParamIndex(id, lstInt);

                            this.ListView_PowerLst.AddFunctionItem(id, this.m_FuncInfo, lstInt, new EventHandler(Combobox_SelectedIndexChanged));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// コンボボックスの選択が変わったら、選択された機能パラメータを保持し、変更を通知する。
        /// </summary>
        /// <param name="sender">ComboBox</param>
        /// <param name="e">SelectedIndexChanged event</param>
        private void Combobox_SelectedIndexChanged(object sender, EventArgs e) {
            // The combo box's Tag holds its list item. The two selected indexes are stored in
            // DataIO only when GetSelectedIndex succeeds, but the sheet is notified and m_Modified
            // set for any ComboBox sender.
            ComboBox cmbBox = sender as ComboBox;

            if (cmbBox != null) {
                ListViewEx.ListViewFuncItem funcItem = cmbBox.Tag as ListViewEx.ListViewFuncItem;

                if (funcItem != null) {
                    int acIndex = 0;
                    int dcIndex = 0;
                    if (funcItem.GetSelectedIndex(ref acIndex, ref dcIndex)) {
                        this.m_DataIO.SetFuncParamIndex(funcItem.FuncId, acIndex, dcIndex);
                    }
                }

                // The property-sheet frame is the parent of this page's dialog window; wParam
                // carries this page's handle.
                Win32.SendMessage(Win32.GetParent(m_Win32DlgHandle), PSM_CHANGED, m_Win32DlgHandle.ToInt32(), 0);
                this.m_Modified = true;
            }
        }

        /// <summary>
        /// Passes every message to the base class unchanged.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
        }

        /// <summary>
        /// 設定済みの値を書き込む。
        /// </summary>
        protected override void OnApply() {

            ComboBoxEx cmbBox = null;

            // An open drop-down is closed with a button-down message, and focus is moved to the
            // list before the scheme is written. With no control of the page focused there is
            // nothing to close.
            if (this.ActiveControl != null && typeof(ComboBoxEx) == this.ActiveControl.GetType()) {
                // The exact type is compared, so a control derived from ComboBoxEx does not take
                // this path.
                cmbBox = (ComboBoxEx)this.ActiveControl;

                if (cmbBox.DroppedDown) {
                    Win32.SendMessage(this.ActiveControl.Handle, (uint)Win32.WM.LBUTTONDOWN, 0, 0);
                }
                ListView_PowerLst.Focus();
            }

            // The scheme GUID is resolved again from the dialog's current text, so the write
            // targets the scheme selected at the time of Apply.
            Guid schemeGuid = Guid.Empty;
            GetSelectedSchemeGuid(ref schemeGuid);
            this.m_DataIO.WriteScheme(ref schemeGuid);

            IntPtr hWnd = IntPtr.Zero;
            // Matches a top-level window by its exact title. PostMessage does not wait for that
            // window, and nothing is posted if no such window exists.
            hWnd = Win32.FindWindow(null, "Sony Power Management");
            if (hWnd != IntPtr.Zero) {
                Win32.PostMessage(hWnd, WM_CHECK_STATUS, 0, 0);
            }

            // The base Apply runs only after the scheme has been written.
            base.OnApply();
        }

        /// <summary>
        /// Returns 0 for every deactivation without checking the page's values.
        /// </summary>
        protected override int OnKillActive()
        {
            return 0;
        }

        /// <summary>
        /// Reloads the list and title only when the selected scheme name has changed since the last
        /// activation; otherwise the page keeps its current rows.
        /// </summary>
        protected override int OnSetActive() {
            string newName = string.Empty;
            this.GetSelectedSchemeText(ref newName);

            // Removes NUL characters left in the window-text buffer, so that both the comparison
            // and the title length count only real characters.
            newName = newName.Trim(new char[] { '\0' });

            if (newName != strLabelProfileName) {
                strLabelProfileName = newName;
                string newGourpTitle = m_StringTable.GetString("IDS_GROUPBOX_TITLE_FRONT") + newName + m_StringTable.GetString("IDS_GROUPBOX_TITLE_AFTER");
                if (newGourpTitle.Length <= GROUPBOX_TEXT_MAXLENGTH) {
                    this.GroupBox_Device.Text = newGourpTitle;
                }
                else {
                    // Shortens only the scheme name so the whole title fits. With a limit of 50
                    // and a 58-character title, 11 characters are cut from the end of the name and
                    // "..." is added, so the final title is 50 characters.
                    newName = newName.Substring(0, newName.Length - (newGourpTitle.Length - GROUPBOX_TEXT_MAXLENGTH) - "...".Length);
                    newName += "...";
                    this.GroupBox_Device.Text = m_StringTable.GetString("IDS_GROUPBOX_TITLE_FRONT") + newName + m_StringTable.GetString("IDS_GROUPBOX_TITLE_AFTER");
                }

                Guid schemeGuid = Guid.Empty;
                GetSelectedSchemeGuid(ref schemeGuid);
                // The returned ids are stored before UpdateUI, because GetFuncList reads them from
                // m_FuncIDLst.
                this.m_FuncIDLst = this.m_DataIO.Intial(ref schemeGuid);

                UpdateUI();

                // Splits the visible list width 36% / 32% / remainder with integer division; for
                // example, a width of 500 gives 180, 160 and 160, and the last column absorbs any
                // rounding.
                this.columnHeader1.Width = this.ListView_PowerLst.DisplayRectangle.Width * 36 / 100;
                this.columnHeader2.Width = this.ListView_PowerLst.DisplayRectangle.Width * 32 / 100;
                this.columnHeader3.Width = this.ListView_PowerLst.DisplayRectangle.Width - columnHeader1.Width - columnHeader2.Width;
            }

            return base.OnSetActive();
        }

        /// <summary>
        /// Tries the full name first; if that fails, retries with the text cut at the last '['.
        /// schemeGuid is written only when a lookup succeeds and is otherwise left as passed in.
        /// </summary>
        private Boolean GetSelectedSchemeGuid(ref Guid schemeGuid) {
            bool isSuccess = true;

            String strName = string.Empty;
            isSuccess = GetSelectedSchemeText(ref strName);

            if (isSuccess) {
                Guid guid = Guid.Empty;
                isSuccess = GetSchemeByName(strName, ref guid);
                
                if (!isSuccess) {
                    //もう一度取得
                    //活性化しているスキームのスキーム名の後に[OS]と付加される仕様により
                    //本来のスキーム名を取得しなおす。
                    int pos1 = strName.LastIndexOf("[");
                    int pos2 = strName.LastIndexOf("]");

                    // Requires a '[' after the first character and a ']' that comes after it; a
                    // name that starts with '[' is not retried.
                    if (0 < pos1 && 0 < pos2 && pos2 - pos1 > 0) {

                        //前後のスペースを含んで取得
                        string strName2 = strName.Remove(pos1);

                        isSuccess = GetSchemeByName(strName2, ref guid);
                    }
                }

                if (isSuccess) {
                    schemeGuid = guid;
                }
            }

            return isSuccess;
        }

        /// <summary>
        /// Desriptionをもとに対応するGUIDを取得する
        /// </summary>
        /// <param name="strName">description内容</param>
        /// <param name="schemeGuid">対応するGUID</param>
        /// <returns></returns>
        private Boolean GetSchemeByName(string strName, ref Guid schemeGuid)
        {
            // Scans every power scheme for a friendly name matching strName. Any exception, such
            // as a failed native call, turns into a false result.
            Boolean isSuccess = false;
            try
            {
                int pos = strName.IndexOf("[");
                bool hasBracketSuffix = false;
                // hasBracketSuffix is true only when the name has a '[' and ends with ']' once NUL
                // characters are trimmed.
                if (strName.Trim(new char[] { '\0' }).EndsWith("]") && pos >= 0)
                {
                    hasBracketSuffix = true;
                }
                Guid EnumPowerGuid = Guid.Empty;
                string strDescription = string.Empty;
                uint sizeGuid = 0;
                uint index = 0;

                // Size of a Guid in bytes, passed as the buffer size for each enumerated scheme
                // GUID.
                sizeGuid = Convert.ToUInt32(Marshal.SizeOf(typeof(Guid)));

                // PowerEnumerate returns 0 while index names an existing scheme, so the loop stops
                // at the first nonzero result.
                for (index = 0; (PowerAPIs.PowerEnumerate(IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, (uint)PowerAPIs.IDTypes.ACCESS_SCHEME,
                    index, ref EnumPowerGuid, ref sizeGuid) == 0); index++)
                {
                    uint BufferSize = 0;
                    strDescription = string.Empty;

                    // The first call passes no buffer and only reads the needed size into
                    // BufferSize; the second call reads the name into memory of that size.
                    if (PowerAPIs.PowerReadFriendlyName(IntPtr.Zero, ref EnumPowerGuid, IntPtr.Zero, IntPtr.Zero,
                        IntPtr.Zero, ref BufferSize) == 0)
                    {
                        IntPtr memory = Marshal.AllocHGlobal((int)BufferSize);
                        uint res = PowerAPIs.PowerReadFriendlyName(IntPtr.Zero, ref EnumPowerGuid, IntPtr.Zero, IntPtr.Zero,
                            memory, ref BufferSize);
                        // The string is built before the memory is freed. PtrToStringUni stops at
                        // the first NUL.
                        strDescription = Marshal.PtrToStringUni(memory);
                        Marshal.FreeHGlobal(memory);

                        if (res == (uint)ERROR_CODE.ERROR_SUCCESS)
                        {
                            // Success, and schemeGuid, come only from an exact match or from a
                            // match with the bracket suffix stripped.
                            if (strName.IndexOf(strDescription.Trim(new char[] { '\0' })) >= 0)
                            {
                                if (strName.Trim(new char[] { '\0' }) == strDescription.Trim(new char[] { '\0' })) {
                                    isSuccess = true;
                                    schemeGuid = EnumPowerGuid;
                                    break;
                                }                                
                                if (hasBracketSuffix)
                                {
                                    // Compares the description with the text before the last '[',
                                    // minus one more character. For example, "Office [X]" gives
                                    // Substring(0, 7 - 1) = "Office", so the character just before
                                    // the bracket, here a space, is dropped.
                                    if (strDescription.Trim(new char[] { '\0' }) == strName.Trim(new char[] { '\0' }).Substring(0, strName.LastIndexOf("[") - 1))
                                    {
                                        isSuccess = true;
                                        schemeGuid = EnumPowerGuid;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                isSuccess = false;
            }
            return isSuccess;
        }
        /// <summary>
        /// 活性化状態の電源スキーム名を取得する。
        /// </summary>
        /// <param name="strSchemeName"></param>
        /// <returns></returns>
        private bool GetSelectedSchemeText(ref String strSchemeName) {
            // The page's parent is the sheet frame, and PSM_INDEXTOHWND with index 0 gives the
            // first page's window. That page's direct ComboBox children are scanned, and the one
            // whose bottom edge is highest on screen supplies the scheme name.
            bool isSuccessfull = true;

            long posTop = long.MaxValue;
            IntPtr hWnd = IntPtr.Zero;

            IntPtr hWndParent = Win32.GetParent(m_Win32DlgHandle);

            //Get a window handle to the dialog box.
            if (IntPtr.Zero == hWndParent) {
                isSuccessfull = false;
            }

            IntPtr hWndForm = IntPtr.Zero;

            //Get parent dialog box.
            if (isSuccessfull) {
                hWndForm = Win32.SendMessage(hWndParent, Win32.PSM_INDEXTOHWND, 0, 0);
            }

            //Check whether the dialog box is destroyed.
            if (IntPtr.Zero == hWndForm) {
                isSuccessfull = false;
            }

            if (isSuccessfull) {
                Win32.RECT rect = new Win32.RECT();
                IntPtr hWndBuffer = Win32.FindWindowEx(hWndForm, IntPtr.Zero, WND_CLASS_COMBO_BOX, String.Empty);

                while (IntPtr.Zero != hWndBuffer) {
                    Win32.GetWindowRect(hWndBuffer, ref rect);

                    // The comparison is strict, so when two combo boxes share a bottom edge, the
                    // first one found is kept.
                    if (rect.bottom < posTop) {
                        posTop = rect.bottom;
                        hWnd   = hWndBuffer;
                    }
                    hWndBuffer = Win32.FindWindowEx(hWndForm, hWndBuffer, WND_CLASS_COMBO_BOX, String.Empty);
                }

                if (IntPtr.Zero == hWnd) {
                    isSuccessfull = false;
                }
            }

            if (isSuccessfull) {
                int iLen                   = Win32.GetWindowTextLength(hWnd);
                // The buffer is one character longer than the text length to leave room for the
                // terminating NUL. Only spaces are trimmed here; callers trim the NUL characters.
                string strWndText          = new string(' ', iLen + 1);
                Win32.GetWindowText(hWnd, strWndText, iLen + 1);
                strSchemeName = strWndText.Trim();
            }
            return isSuccessfull;
        }
        
        private void ListView_PowerLst_ColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
        {
            // Sets the shared Win32.bHasHSCROLL flag when the three columns together are wider
            // than the list's client area.
            if ((this.columnHeader1.Width + this.columnHeader2.Width + this.columnHeader3.Width) >
                this.ListView_PowerLst.ClientRectangle.Width)
                Win32.bHasHSCROLL = true;
            else
                Win32.bHasHSCROLL = false;
        }
        
        /// <summary>
        /// PowerPanel 心理組のヘルプにタッチしたら、このイベントが呼び出される。
        /// HTMLファイルを、SPMHelpPath、SPMDefaultHelpPathの順に存在を確認し表示する。
        /// </summary>
        /// <param name="sender">Button_Help</param>
        /// <param name="e">Click event</param>
        private void Button_Help_Click(object sender, EventArgs e) {
            try {
				// Opens the first help file that exists. If neither exists, nothing is shown, and
				// any exception is ignored.
				if (File.Exists(CommonPath.SPMHelpPath)) {
					Win32.HtmlHelp(Win32.GetDesktopWindow(), CommonPath.SPMHelpPath,
                                    (int)Win32.HtmlHelpCommands.HH_DISPLAY_TOPIC, 0);
				}
				else if (File.Exists(CommonPath.SPMDefaultHelpPath)) {
					Win32.HtmlHelp(Win32.GetDesktopWindow(), CommonPath.SPMDefaultHelpPath,
                                    (int)Win32.HtmlHelpCommands.HH_DISPLAY_TOPIC, 0);
				}
			}
			catch(Exception) {
			}
            // Focus returns to the button, and the base class's m_FocusFlag is cleared.
            this.Button_Help.Focus();
            this.m_FocusFlag = false;
        }

        /// <summary>
        /// PowerPanelのデフォルトに戻すボタン（LoadDefault）を押下したらこのイベントが呼び出す
        /// </summary>
        /// <param name="sender">Button_Reset</param>
        /// <param name="e">Click event</param>
        private void Button_Reset_Click(object sender, EventArgs e)
        {
            try
            {
                DialogResult dialogResult;
                // The reset runs only when the user confirms with OK.
                string message = this.m_StringTable.GetString("IDS_RESET_CONFIRM");
                string title = this.m_StringTable.GetString("IDS_RESETMESSAGEBOX_TITLE");
                dialogResult = MessageBox.Show(message, title, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation);
                if (DialogResult.OK == dialogResult)
                {
					// Loads the data manager type from the assembly at SPMDamPath on every click
					// and uses it through ISPMDataManager.
					object dataMgtObj        = Activator.CreateInstanceFrom(CommonPath.SPMDamPath,
					                                      "Sony.Utilities.VPM.SPMDam.DataManager").Unwrap();
                    ISPMDataManager dataManager = dataMgtObj as ISPMDataManager;
                    
                    try
                    {
                        // Any failure from here on is ignored, and the list stays as it was before
                        // the click.
                        dataManager.ResetDefault();

                        IntPtr hWnd = IntPtr.Zero;
                        hWnd = Win32.FindWindow(null, "Sony Power Management");
                        if (hWnd != IntPtr.Zero) {
                            Win32.PostMessage(hWnd, WM_CHECK_STATUS, 0, 0);
                        }

                        Guid schemeGuid = Guid.Empty;
                        GetSelectedSchemeGuid(ref schemeGuid);

                        // strLabelProfileName is not changed here, so a later activation with the
                        // same scheme does not reload again.
                        m_FuncIDLst = m_DataIO.Intial(ref schemeGuid);
                        UpdateUI();
                        // Posted rather than sent, so the scroll to the top is handled from the
                        // message queue after this handler returns and the list has been rebuilt.
                        Win32.PostMessage(this.ListView_PowerLst.Handle, (uint)WINMSG.WM_VSCROLL, Win32.SB_TOP, 0);
                    }
                    catch (Exception) {
                    }
                }

                // Runs whether the user chose OK or Cancel.
                this.Button_Reset.Focus();
                this.m_FocusFlag = false;
            }
            catch (Exception) {
            }
        }

        /// <summary>
        /// PowerPanel 心理組のバッテリーを長く使うためのヒントへ遷移するリンク
        /// HTMLファイルを、SPMBatteryHelpPath、SPMDefaultBatteryHelpPathの順に存在を確認し表示する。
        /// </summary>
        /// <param name="sender">LinkLabel_BatteryUseHelp</param>
        /// <param name="e">LinkLabelLinkClicked event</param>
        private void LinkLabel_BatteryUseHelp_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            try {
                // Same lookup order as the help button: the specific battery help file first, then
                // the default one.
                if (File.Exists(CommonPath.SPMBatteryHelpPath)) {
                    Win32.HtmlHelp(Win32.GetDesktopWindow(), CommonPath.SPMBatteryHelpPath,
                                (int)Win32.HtmlHelpCommands.HH_DISPLAY_TOPIC, 0);
                }
                else if (File.Exists(CommonPath.SPMDefaultBatteryHelpPath)) {
                    Win32.HtmlHelp(Win32.GetDesktopWindow(), CommonPath.SPMDefaultBatteryHelpPath,
                                (int)Win32.HtmlHelpCommands.HH_DISPLAY_TOPIC, 0);
                }
            }
            catch (Exception) {
            }
            this.LinkLabel_BatteryUseHelp.Focus();
        }
        #endregion Private Method
        #region Private Members
        private System.Windows.Forms.Label Label_CurrentProfile;
        private System.Windows.Forms.Label Label_ProfileName;
		private System.Windows.Forms.Label Label_Description;
        private System.Windows.Forms.Label Label_Introduce;
        private Sony.Utilities.VPM.SPMPanel.ButtonEx Button_Reset;
        private Sony.Utilities.VPM.SPMPanel.ButtonEx Button_Help;
		private System.Windows.Forms.Button Button_TabTransition;
		private Sony.Utilities.VPM.SPMPanel.LinkLabelEx LinkLabel_BatteryUseHelp;
		private System.Windows.Forms.GroupBox GroupBox_Device;
		private System.Windows.Forms.PictureBox PwrPictureBox;
		private System.Windows.Forms.ImageList imLst;
		private System.ComponentModel.IContainer components;
		private Sony.Utilities.VPM.SPMPanel.ListViewEx ListView_PowerLst;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader3;
        /// <summary>
        /// Null until the first OnSetActive load, and GetFuncList adds nothing while it is null.
        /// </summary>
        private int[] m_FuncIDLst;
        /// <summary>
        /// Makes UpdateUI delete existing function items only on calls after the first.
        /// </summary>
        private bool m_bInitial     = false;
        /// <summary>
        /// Font used only by the GDI label drawing, and created in the constructor after
        /// InitializeComponent.
        /// </summary>
        private Font m_Font;

        #endregion Private Members
    }
}
