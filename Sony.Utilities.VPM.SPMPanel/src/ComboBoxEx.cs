/*
 * Draws a flat, owner-painted drop-down list and scrolls its parent on focus so the box comes into
 * view. OnPaint paints the button area and then the border through PaintFlatDropDown and
 * PaintFlatControlBorder, and those call PaintText and DrawStringEllipsis for the selected text.
 * List rows arrive through ComboBoxEx_DrawItem, which uses the same GDI text routine. Both paint
 * paths switch between a plain white look and a highlighted look according to Focused, Enabled and
 * DroppedDown. The static DropDownButtonWidth is set in the constructor from a native combo box's
 * button width and is shared by every instance; it decides where the text area ends and the button
 * begins.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Drawing.Design;
namespace Sony.Utilities.VPM.SPMPanel
    {
    [ToolboxBitmap(typeof(System.Windows.Forms.ComboBox))]
    public class ComboBoxEx : System.Windows.Forms.ComboBox
	{
		private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Converts a 96-DPI pixel size to the screen DPI. A new Graphics is created and disposed
        /// on each call.
        /// </summary>
        private int ScaleX(int x)
        {
            using (Graphics graphics = this.CreateGraphics())
            {
                return Win32.MulDiv(x, (int)(graphics.DpiX), 96);
            }
        }
        /// <summary>
        /// Same conversion as ScaleX on the vertical axis; PaintFlatDropDown uses it to size the
        /// arrow. At 96 DPI ScaleY(3) is 3, and at 120 DPI it is MulDiv(3, 120, 96) = 4 (3.75
        /// rounded).
        /// </summary>
        private int ScaleY(int y)
        {
            using (Graphics graphics = this.CreateGraphics())
            {
                return Win32.MulDiv(y, (int)(graphics.DpiY), 96);
            }
        } 

        /// <summary>
        /// Returning true draws focus cues even when focus came from the mouse, not only from the
        /// keyboard.
        /// </summary>
        protected override bool ShowFocusCues
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Row height used by OnGotFocus to decide when to scroll the parent; each focus overwrites
        /// it with Win32.imLstHeight.
        /// </summary>
        private int ComboBoxHeight = 21;

        /// <summary>
        /// Supplies the font name and size read in InitializeComponent.
        /// </summary>
        private StringTable m_StringTable=new StringTable();

        public ComboBoxEx()
		{
            // DropDownButtonWidth is static, so each construction overwrites the value shared by
            // all instances: the native button width plus 2. It must be set before painting,
            // because the paint methods subtract it from Width.
            DropDownButtonWidth = ComboBoxEx.GetComboDropDownWidth()+2;
            InitializeComponent();
		}

		/// <summary>
		/// Font name and size come from the string resources, so both keys must exist and the size
		/// must parse as a number. OwnerDrawFixed sends list rows to ComboBoxEx_DrawItem, UserPaint
		/// sends the closed box to OnPaint, and DropDownList makes Text the selected item's text.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.SuspendLayout();

            this.Size = new System.Drawing.Size(105, 20);
            this.Name = "comboBox";
            this.Font = new System.Drawing.Font(m_StringTable.GetString("IDS_UI_FONT"), Convert.ToSingle(m_StringTable.GetString("IDS_UI_FONTSIZE")), System.Drawing.FontStyle.Regular);
            this.TabStop = true;

            this.DrawMode = DrawMode.OwnerDrawFixed;
            this.DrawItem += new DrawItemEventHandler(ComboBoxEx_DrawItem);
            this.MouseClick +=new MouseEventHandler(ComboBoxEx_MouseClick);
            this.DropDownStyle = ComboBoxStyle.DropDownList;
            this.FlatStyle = FlatStyle.Flat;
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);

			this.ResumeLayout(false);
            
		}



		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only managed disposal releases the component container; the base call runs in both
			// cases.
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

        /// <summary>
        /// The base procedure handles the message first, so the combo box has already processed the
        /// key before focus moves. When Enter is pressed, focus passes to Parent, which must not be
        /// null at that point.
        /// </summary>
        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            switch (m.Msg)
            {
                case Win32.WM_KEYDOWN:
                    if (m.WParam.ToInt32() == Win32.VK_ENTER)
                    {
                        this.Parent.Focus();
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Reading Handle forces the throwaway ComboBox to create its native window, which
        /// GetComboBoxInfo needs. The box is disposed right after, so each call creates and
        /// destroys one window. PaintFlatDropDown calls this on every unfocused paint.
        /// </summary>
        public static int GetComboDropDownWidth()
        {
            ComboBox combox=new ComboBox();
            int dropDownWidth = GetComboDropDownWidth(combox.Handle);
            combox.Dispose();
            return dropDownWidth;
        }
        /// <summary>
        /// cbSize must hold the struct size before the call. The width is the button rectangle's
        /// right minus left, for example 17 - 0 = 17.
        /// </summary>
        public static int GetComboDropDownWidth(IntPtr handle)
        {
            Win32.ComboBoxInfo info = new Win32.ComboBoxInfo();
            info.cbSize = System.Runtime.InteropServices.Marshal.SizeOf(info);
            Win32.GetComboBoxInfo(handle, ref info);
            int dropDownWidth = info.rcButton.right - info.rcButton.left;
            return dropDownWidth;

        }
        /// <summary>
        /// The button area is painted before the border, and base.OnPaint runs last so Paint
        /// handlers draw on top.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            PaintFlatDropDown(this,g);
            PaintFlatControlBorder(this,g);
            base.OnPaint(e);
            
        }
        /// <summary>
        /// Scrolls the parent one line at a time so the box lies inside the parent's client area.
        /// When Win32.bHasHSCROLL is true, the box also scrolls down if its top lies within one row
        /// plus a pixel of the client bottom. For example, with a client height of 200 and a row
        /// height of 21 the threshold is 178, so Y = 180 sends SB_LINEDOWN. Each scroll command is
        /// followed by SB_ENDSCROLL.
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
            ComboBoxHeight = Win32.imLstHeight;
            if (Win32.bHasHSCROLL)
            {
                if (this.Width == 0 && this.Location.Y == 0 || this.Width == 0 && this.Location.Y > ComboBoxHeight * 3 || this.Location.Y > this.Parent.ClientRectangle.Height - (ComboBoxHeight + 1))
                {
                    Win32.SendMessage(this.Parent.Handle, Win32.WM_VSCROLL, Win32.SB_LINEDOWN, 0);
                    Win32.SendMessage(this.Parent.Handle, Win32.WM_VSCROLL, Win32.SB_ENDSCROLL, 0);
                }
               
            }
            else
            {
                if ((this.Width == 0 && this.Location.Y == 0) || (this.Width == 0 && this.Location.Y > ComboBoxHeight * 3) )
                {
                    Win32.SendMessage(this.Parent.Handle, Win32.WM_VSCROLL, Win32.SB_LINEDOWN, 0);
                    Win32.SendMessage(this.Parent.Handle, Win32.WM_VSCROLL, Win32.SB_ENDSCROLL, 0);
            }
               
            }

            // A zero-width box near the top, less than three rows down, scrolls the parent up one
            // line.
            if (this.Width == 0 && this.Location.Y<ComboBoxHeight*3)
            {
                Win32.SendMessage(this.Parent.Handle, Win32.WM_VSCROLL, Win32.SB_LINEUP, 0);
                Win32.SendMessage(this.Parent.Handle, Win32.WM_VSCROLL, Win32.SB_ENDSCROLL, 0);
            }

            // SB_RIGHT scrolls the parent fully right, not by a line.
            if (this.Location.X > this.Parent.ClientRectangle.Width)
            {
                Win32.SendMessage(this.Parent.Handle, Win32.WM_HSCROLL, Win32.SB_RIGHT, 0);
                Win32.SendMessage(this.Parent.Handle, Win32.WM_HSCROLL, Win32.SB_ENDSCROLL, 0);
            }
            // ClientRectangle.X is 0, so this branch fires only for a negative X.
            if (this.Location.X < this.Parent.ClientRectangle.X)
            {
                Win32.SendMessage(this.Parent.Handle, Win32.WM_HSCROLL, Win32.SB_LEFT, 0);
                Win32.SendMessage(this.Parent.Handle, Win32.WM_HSCROLL, Win32.SB_ENDSCROLL, 0);
            }
            // Invalidate makes OnPaint switch to the focused look.
            this.Invalidate();
            this.Focus();

            base.OnGotFocus(e);
        }

 
        /// <summary>
        /// Holds 107 until a ComboBoxEx is constructed; all instances read and write this one
        /// value.
        /// </summary>
        static int DropDownButtonWidth = 107;
        /// <summary>
        /// The border covers only the text area, to the left of the button. An unfocused or
        /// disabled box gets a flat white edge, and a focused, enabled one gets a sunken 3D edge.
        /// </summary>
        private static void PaintFlatControlBorder(Control ctrl, Graphics g)
        {
            Rectangle rect = new Rectangle(0, 0, ctrl.Width - DropDownButtonWidth, ctrl.Height);

            // draw the focused or mouse over style.
            if (!(ctrl.Focused) || !(ctrl.Enabled))
            {
                ControlPaint.DrawBorder(g, rect, 
                                        Color.White, 
                                        ButtonBorderStyle.Solid);
            }
            else
            {
                ControlPaint.DrawBorder3D(g, rect, Border3DStyle.Sunken);
            }
        }

        /// <summary>
        /// The button rectangle is the right-most DropDownButtonWidth pixels. When unfocused, the
        /// arrow is centred on the native button width, which is 2 less. For example, with Width
        /// 105, a native width of 17 (so DropDownButtonWidth 19), Height 20 and 96 DPI, rect.X is
        /// 86 and the points are (91,9), (97,9) and (94,12), a 6-by-3 downward triangle. When
        /// focused, the text is highlighted unless the list is open.
        /// </summary>
        public void PaintFlatDropDown(Control ctrl, Graphics g)
        {
            Rectangle rect = new Rectangle((ctrl.Width - DropDownButtonWidth), 0, DropDownButtonWidth, ctrl.Height);
            if (!(ctrl.Focused) || !(ctrl.Enabled))
            {
                Int32 iBtnWidth = ComboBoxEx.GetComboDropDownWidth();
                Point[] ptsDropBtnArrow = new Point[3]{ new Point(rect.X + iBtnWidth / 2 - ScaleY(3), rect.Y + rect.Height / 2 - ScaleY(3) / 2), 
											  new Point( rect.X + iBtnWidth/ 2 + ScaleY(3),	rect.Y + rect.Height / 2 - ScaleY(3) / 2 ), 
											  new Point(  rect.X  + iBtnWidth / 2, rect.Y + rect.Height / 2 - ScaleY(3) / 2 + ScaleY(3))
											  };

                g.FillRectangle(Brushes.White, rect);
                g.DrawPolygon(Pens.Black, ptsDropBtnArrow);
                g.FillPolygon(SystemBrushes.WindowFrame, ptsDropBtnArrow);
                this.PaintText(this, g, true);
            }
            else
            {
                ControlPaint.DrawComboButton(g, rect, ButtonState.Normal);
                if (!(this.DroppedDown))
                {
                    this.PaintText(this, g, false);
                }
                else
                {
                    this.PaintText(this, g, true);
                }
            }
        }
        /// <summary>
        /// Text goes through GDI DrawText on a single line with a trailing ellipsis, inset 2 pixels
        /// from the left. bPaintText picks black when true and white when false. Null or empty
        /// text, or a width of 0 or less, draws nothing. Any exception leaves the text undrawn.
        /// </summary>
        private void DrawStringEllipsis(string strContent, Graphics graphic, Font font, Brush brush, Rectangle rect,bool bPaintText)
        {

            if (!(string.IsNullOrEmpty(strContent)) && rect.Width > 0)
            {
                try
                {
                    IntPtr hdc = graphic.GetHdc();
                    IntPtr hFont = font.ToHfont();
                    IntPtr hOldFont = Win32.SelectObject(hdc, hFont);
                    if (bPaintText)
                    {
                        Win32.SetTextColor(hdc, Win32.COLOR_BLACK);
                    }
                    else
                    {
                        Win32.SetTextColor(hdc, Win32.COLOR_WHITE);
                    }
                    Win32.SetBkMode(hdc, Win32.TRANSPARENT);
                    Win32.RECT winRect = new Win32.RECT();
                    winRect.left = rect.Left+2;
                    winRect.right = rect.Right;
                    winRect.top = rect.Top;
                    winRect.bottom = rect.Bottom;

                    Win32.DrawText(hdc, strContent, strContent.Length, ref winRect, Win32.DrawTextFomatFlag.DT_SINGLELINE | Win32.DrawTextFomatFlag.DT_END_ELLIPSIS);

                    // The old font is selected back before the HFONT is deleted, because GDI
                    // cannot delete a font that is still selected. The HDC must then be released
                    // before the Graphics is used again.
                    Win32.SelectObject(hdc, hOldFont);
                    Win32.DeleteObject(hFont);
                    graphic.ReleaseHdc(hdc);
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// Index is -1 when there is no item to draw, so only the background is painted. Items must
        /// be strings because of the cast.
        /// </summary>
        private void ComboBoxEx_DrawItem(object sender, DrawItemEventArgs e)
        {
            Graphics g = e.Graphics;
            e.DrawBackground();
            Rectangle rect = e.Bounds;

            if (e.Index >= 0)
            {
                String content = (string)this.Items[e.Index];

                if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
                {

                    g.FillRectangle(SystemBrushes.Highlight, rect);

                    DrawStringEllipsis(content, g, this.Font, Brushes.White, rect,false);

                    Pen myPen = new Pen(Color.Black, 1);
                    myPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                    // DrawRectangle covers Width+1 by Height+1 pixels, so shrinking by one keeps
                    // the dotted frame inside the bounds. For example, bounds 100×16 give a 99×15
                    // rectangle that spans pixels 0 to 99.
                    rect.Width = rect.Width - 1;
                    rect.Height = rect.Height - 1;
                    e.Graphics.DrawRectangle(myPen, rect);
                    myPen.Dispose();
                }
                else
                {
                    g.FillRectangle(Brushes.White, rect);
                    DrawStringEllipsis(content, g, this.Font, Brushes.Black, rect,true);
                }
            }
        }

        /// <summary>
        /// Repaints in the focused style and takes focus after any click.
        /// </summary>
        private void ComboBoxEx_MouseClick(object sender, MouseEventArgs e)
        {
            this.Invalidate();
            this.Focus();
        }
        /// <summary>
        /// The text area starts at x = 3 and ends 5 pixels before the button, then moves down 2 and
        /// narrows by 1. For example, with Width 105 and DropDownButtonWidth 19, rect (3,2,81,20)
        /// becomes (3,4,80,20). In highlighted mode the fill and focus frame start one pixel higher
        /// and are 15 tall, and the text goes back to Y = 4.
        /// </summary>
        private void PaintText(Control ctrl, Graphics g, bool bPlain)
        {


            if (ctrl.Width - DropDownButtonWidth - 4 > 0)
            {
                Rectangle rect = new Rectangle(3, 2, ctrl.Width - DropDownButtonWidth - 5, ctrl.Height);



                String content = this.Text;

                rect.Y+=2;
                rect.Width-=1;
                if (rect.Width > 0)
                {
                    if (bPlain)
                    {
                        g.FillRectangle(Brushes.White, rect);
                        DrawStringEllipsis(content, g, this.Font, Brushes.Black, rect,true);

                    }
                    else
                    {
                        rect.Y -= 1;
                        rect.Height -= 5;
                        g.FillRectangle(SystemBrushes.Highlight, rect);
                        ControlPaint.DrawFocusRectangle(g, rect);
                        rect.Y+=1;


                        DrawStringEllipsis(content, g, this.Font, Brushes.White, rect,false);
                    }
                }
            }
        }

    }
}
