/*
 * An owner-drawn details list whose rows are group headers, each followed by its function rows,
 * with two combo boxes per function row placed over columns 1 and 2. AddGroupItem and
 * AddFunctionItem fill the lookup tables and ReDrawItems turns them into the Items list. After
 * that, painting drives layout: each DrawItem call moves that row's combo boxes into its cells.
 * Scrolling, wheel and column resizing first collapse or hide every combo box and then invalidate,
 * so the next paint puts them back in place. A NativeWindow on the header window repaints columns
 * with a hover style as the mouse moves.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Security.Permissions;
using System.Windows.Forms;
using Sony.Utilities.VPM.SPMCommon;
using System.Resources;

namespace Sony.Utilities.VPM.SPMPanel
{
    /// <summary>
    /// Sets OwnerDraw and Details view in InitializeComponent, so every row, cell and header is
    /// painted by the handlers below.
    /// </summary>
    public class ListViewEx : ListView
    {
        #region Inner Class

        /// <summary>
        /// A function row with three cells: the name, and two cells covered by combo boxes.
        /// </summary>
        internal class ListViewFuncItem : ListViewItem
        {
            private readonly string m_FuncName;
            private readonly int m_FuncId;
            /// <summary>
            /// Holds at most two combo boxes. Index 0 goes in column 1 and index 1 in column 2,
            /// because DrawFuncItem gives them columns in list order starting at 1.
            /// </summary>
            private List<ComboBox> m_ComboBoxLst = new List<ComboBox>(2);

            public ListViewFuncItem(int funcId, string funcName)
            {
                m_FuncId = funcId;
                m_FuncName = funcName;
                Text = funcName;
                // Adds two empty subitems so the row has three cells. DrawSubItem draws nothing
                // for empty text, which leaves those cells to the combo boxes.
                SubItems.Add(string.Empty);
                SubItems.Add(string.Empty);
            }

            public int FuncId
            {
                get { return m_FuncId; }
            }

            public List<ComboBox> ComboBoxLst
            {
                get { return m_ComboBoxLst; }
            }

            public string FuncName
            {
                get { return m_FuncName; }
            }

            /// <summary>
            /// Builds the cell rectangle by adding up the widths of the columns to its left.
            /// Example: column widths 150, 100, 100 and index 2 give X = Bounds.X - 1 + 250 and
            /// Width 100.
            /// </summary>
            public Rectangle GetSubRect(int index)
            {
                Rectangle rectangle = Bounds;
                rectangle.X = rectangle.X - 1;
                rectangle.Width = ListView.Columns[index].Width;
                if (index > 0)
                {
                    for (int i = 0; i < index; ++i)
                    {
                        rectangle.X += ListView.Columns[i].Width;
                    }
                }

                return rectangle;
            }

            /// <summary>
            /// Copies the first combo's selection to acIndex and the second's to dcIndex. The
            /// return value tells whether both combo boxes are attached.
            /// </summary>
            public bool GetSelectedIndex(ref int acIndex, ref int dcIndex)
            {
                bool result = false;
                if (m_ComboBoxLst.Count == 2)
                {
                    result = true;
                }

                acIndex = m_ComboBoxLst[0].SelectedIndex;
                dcIndex = m_ComboBoxLst[1].SelectedIndex;
                return result;
            }

            /// <summary>
            /// Ignores any combo past the second, so a row never gets more than two.
            /// </summary>
            public void AddCombobox(ComboBox combobox)
            {
                if (m_ComboBoxLst.Count < 2)
                {
                    m_ComboBoxLst.Add(combobox);
                }
            }

            public void Clear()
            {
                m_ComboBoxLst.Clear();
            }

            /// <summary>
            /// Lets foreach walk the combo boxes directly, as DrawFuncItem does.
            /// </summary>
            public IEnumerator<ComboBox> GetEnumerator()
            {
                return m_ComboBoxLst.GetEnumerator();
            }
        }

        /// <summary>
        /// A group header row; it keeps the IDs of the functions listed under it.
        /// </summary>
        internal class ListViewGroupItem : ListViewItem
        {
            private readonly string m_GroupName;

            public string GroupName
            {
                get { return m_GroupName; }
            }

            private List<int> m_FunIDLst = new List<int>();

            public ListViewGroupItem(string groupName)
            {
                m_GroupName = groupName;
                Text = groupName;
                SubItems.Add(string.Empty);
                SubItems.Add(string.Empty);
            }

            /// <summary>
            /// Keeps the IDs unique and sorted ascending after each add, so ReDrawItems lists a
            /// group's functions in ID order, whatever order they were added in.
            /// </summary>
            public void AddFuncID(int funcID)
            {
                if (!m_FunIDLst.Contains(funcID))
                {
                    m_FunIDLst.Add(funcID);
                    m_FunIDLst.Sort();
                }
            }

            public void Clear()
            {
                m_FunIDLst.Clear();
            }

            /// <summary>
            /// Lets foreach walk the sorted function IDs, as ReDrawItems does.
            /// </summary>
            public IEnumerator<int> GetEnumerator()
            {
                return m_FunIDLst.GetEnumerator();
            }
        }

        /// <summary>
        /// Attaches to the list view's header window to catch its mouse messages and repaint the
        /// column under the cursor.
        /// </summary>
        internal class HeaderControl : NativeWindow
        {
            /// <summary>
            /// Index of the column now drawn with the hover style, or -1 when none is.
            /// </summary>
            int iActiveItem = -1;

            public HeaderControl(ListViewEx listview)
            {
                ListviewEx = listview;
                // LVM_GETHEADER returns the header window's handle, and AssignHandle routes that
                // window's messages through WndProc below.
                System.IntPtr intptr = Win32.SendMessage(ListviewEx.Handle, Win32.LVM_GETHEADER, 0, 0);
                AssignHandle(intptr);
            }

            private ListViewEx ListviewEx;

            protected override void WndProc(ref Message m)
            {
                switch (m.Msg)
                {
                    case Win32.WM_MOUSEMOVE:
                        {
                            // Adds the horizontal scroll position to the cursor X before the hit
                            // test against the header item rectangles.
                            int x = Win32.GetScrollPos(ListviewEx.Handle, Win32.SB_HORZ);

                            Point cursor = Cursor.Position;
                            Point p = new Point(cursor.X + x, Cursor.Position.Y);
                            Win32.RECT rect = new Win32.RECT();
                            int idx = -1;

                            Graphics graphic = Graphics.FromHwnd(m.HWnd);

                            for (int column = 0; column < ListviewEx.Columns.Count; column++)
                            {
                                // HDM_GETITEMRECT gives the column's rectangle in header client
                                // coordinates. It is painted in those coordinates, and only the
                                // hit test uses the screen copy rc.
                                Win32.SendMessage(m.HWnd, Win32.HDM_GETITEMRECT, column, ref rect);
                                Rectangle r = new Rectangle(rect.left, rect.top, rect.right - rect.left, rect.bottom - rect.top);
                                Rectangle rc = ListviewEx.RectangleToScreen(r);

                                if (rc.Contains(p))
                                {
                                    // Repaints only when the cursor enters a column that is not
                                    // already hot, so moving inside one column causes no repaint.
                                    if (column != iActiveItem)
                                    {
                                        ListviewEx.m_bNormalHeader = false;
                                        ListviewEx.ListViewEx_DrawColumnHeaderBackColor(graphic, r, ListviewEx.m_bNormalHeader);
                                        ListviewEx.ListViewEx_DrawColumnHeaderText(graphic, r, column);
                                        idx = column;
                                    }
                                }
                                else
                                {
                                    // The column that was hot has lost the cursor: it goes back to
                                    // the normal style, and the hot index is cleared until a new
                                    // column takes it.
                                    if (column == iActiveItem)
                                    {
                                        ListviewEx.m_bNormalHeader = true;
                                        ListviewEx.ListViewEx_DrawColumnHeaderBackColor(graphic, r, ListviewEx.m_bNormalHeader);
                                        ListviewEx.ListViewEx_DrawColumnHeaderText(graphic, r, column);
                                        iActiveItem = -1;
                                    }
                                }
                            }

                            // Stays -1 when the cursor did not enter a new column in this pass, so
                            // the current hot index is kept.
                            if (-1 != idx)
                            {
                                iActiveItem = idx;
                            }

                            graphic.Dispose();
                            base.WndProc(ref m);
                            break;
                        }

                    // When the mouse leaves the header, every column is repainted with the normal
                    // style and no column stays hot.
                    case Win32.WM_MOUSELEAVE:
                        {
                            iActiveItem = -1;
                            // Sets the list view's HeaderStyle to Nonclickable.
                            ListviewEx.HeaderStyle = ColumnHeaderStyle.Nonclickable;
                            Graphics graphic = Graphics.FromHwnd(Handle);
                            Win32.RECT rect = new Win32.RECT();
                            for (int column = 0; column < ListviewEx.Columns.Count; column++)
                            {
                                Win32.SendMessage(m.HWnd, Win32.HDM_GETITEMRECT, column, ref rect);
                                Rectangle r = new Rectangle(rect.left, rect.top, rect.right - rect.left, rect.bottom - rect.top);
                                ListviewEx.m_bNormalHeader = true;
                                ListviewEx.ListViewEx_DrawColumnHeaderBackColor(graphic, r, ListviewEx.m_bNormalHeader);
                                ListviewEx.ListViewEx_DrawColumnHeaderText(graphic, r, column);
                            }

                            graphic.Dispose();
                            base.WndProc(ref m);
                            break;
                        }

                    // Swallows double-clicks: base.WndProc is not called, so the header's own
                    // double-click handling never runs.
                    case Win32.WM_LBUTTONDBLCLK:
                        {
                            break;
                        }

                    default:
                        {
                            base.WndProc(ref m);
                            break;
                        }
                }
            }
        }
        #endregion

        #region Component Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.OwnerDraw = true;
            this.View = View.Details;
            this.MultiSelect = false;
            this.Scrollable = true;
            this.DrawItem += new DrawListViewItemEventHandler(this.ListViewEx_DrawItem);
            this.DrawSubItem += new DrawListViewSubItemEventHandler(this.ListViewEx_DrawSubItem);
            this.DrawColumnHeader += new DrawListViewColumnHeaderEventHandler(this.ListViewEx_DrawColumnHeader);
            this.ColumnWidthChanged += new ColumnWidthChangedEventHandler(this.listViewEx_ColumnWidthChanged);
            this.ColumnWidthChanging += new ColumnWidthChangingEventHandler(this.listViewEx_ColumnWidthChanging);
            this.MouseWheel += new MouseEventHandler(this.ListViewEx_MouseWheel);
            this.KeyDown += new KeyEventHandler(this.listViewEx_KeyDown);
            this.Click += new System.EventHandler(this.ListViewEx_Click);
            this.DoubleBuffered = true;
            this.ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// Used by DrawFuncItem: a row whose top is not below this Y gets its combo boxes
        /// collapsed, not placed.
        /// </summary>
        private const int ROWHEIGHT = 21;
        private const int NAMECOLUMNWIDTH = 50;
        private const int COMBOBOXCOLUMNWIDTH = 100;

        private const int OFFSET_GROUPITEM = 10;
        /// <summary>
        /// Added to and then taken back from the first cell in DrawFuncItem, so the grid line
        /// covers the whole name cell.
        /// </summary>
        private const int OFFSET_FUNCITEM = 31;

        private string LCDVIDEO = string.Empty;
        private string OTHERDEVICES = string.Empty;
        private string ITEMS = string.Empty;
        private string PLUGGEDIN = string.Empty;
        private string RUNNINGONBATTERY = string.Empty;

        /// <summary>
        /// Group names in the order they were first added; ReDrawItems builds the rows in this
        /// order.
        /// </summary>
        private List<string> m_GroupNameLst = new List<string>();
        private Dictionary<string, ListViewGroupItem> m_GroupItemDic = new Dictionary<string, ListViewGroupItem>();
        /// <summary>
        /// m_FuncItemDic maps function ID to its row for ReDrawItems. m_FuncDrawItemDic maps the
        /// same IDs to rows with combo boxes, and the scroll, wheel and resize handlers walk it to
        /// hide or collapse those boxes.
        /// </summary>
        private Dictionary<int, ListViewFuncItem> m_FuncItemDic = new Dictionary<int, ListViewFuncItem>();
        private Dictionary<int, ListViewFuncItem> m_FuncDrawItemDic = new Dictionary<int, ListViewFuncItem>();

        private StringTable m_StringTable = new StringTable();

        private Pen m_GridLinePen = SystemPens.ButtonFace;
        private Brush m_Brush = new SolidBrush(Color.Black);

        private System.Drawing.Font m_Font;

        private HeaderControl m_Header;

        /// <summary>
        /// Header texts, the two group names that get icons, and the header font all come from the
        /// string table.
        /// </summary>
        public ListViewEx()
        {
            InitializeComponent();

            LCDVIDEO = m_StringTable.GetString("IDS_LISTVIEW_LCD");
            OTHERDEVICES = m_StringTable.GetString("IDS_LISTVIEW_OTHERDEVICES");
            ITEMS = m_StringTable.GetString("IDS_COLUMNHEADER1_TEXT");
            PLUGGEDIN = m_StringTable.GetString("IDS_COLUMNHEADER2_TEXT");
            RUNNINGONBATTERY = m_StringTable.GetString("IDS_COLUMNHEADER3_TEXT");
            // The font size comes from a resource string through Convert.ToSingle, which throws
            // FormatException when that string is not a number.
            m_Font = new System.Drawing.Font(m_StringTable.GetString("IDS_UI_FONT"), System.Convert.ToSingle(m_StringTable.GetString("IDS_UI_FONTSIZE")), System.Drawing.FontStyle.Regular);

            View = View.Details;
            DoubleBuffered = true;
            TabStop = false;
        }

        /// <summary>
        /// Creates a new header hook each time the handle is made, since a new list view handle
        /// comes with a new header window.
        /// </summary>
        protected override void OnHandleCreated(System.EventArgs e)
        {
            m_Header = new HeaderControl(this);
            if (m_Header.Handle != System.IntPtr.Zero)
            {
                // Sending a zero image list clears any image list on the header.
                Win32.SendMessage(m_Header.Handle, Win32.HDM_SETIMAGELIST, 0, 0);
            }

            base.OnHandleCreated(e);
        }

        /// <summary>
        /// Catches scroll messages, both from the scroll bars and from listViewEx_KeyDown.
        /// </summary>
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                case Win32.WM_VSCROLL:
                    {
                        // Collapses every combo box to 0×0 before the list scrolls. Invalidate
                        // then repaints, and DrawFuncItem sets each box's bounds again for its
                        // row's new place.
                        foreach (int id in m_FuncDrawItemDic.Keys)
                        {
                            foreach (ComboBox combo in m_FuncDrawItemDic[id].ComboBoxLst)
                            {
                                combo.Size = new Size(0, 0);
                            }
                        }

                        int smallPos = m.WParam.ToInt32();
                        if (smallPos == Win32.SB_ENDSCROLL)
                        {
                            Invalidate();
                        }
                        else
                        {
                            Invalidate();
                        }

                        // Takes focus back to the list, away from any combo box.
                        Focus();
                        break;
                    }

                case Win32.WM_HSCROLL:
                    {
                        foreach (int id in m_FuncDrawItemDic.Keys)
                        {
                            foreach (ComboBox combo in m_FuncDrawItemDic[id].ComboBoxLst)
                            {
                                combo.Size = new Size(0, 0);
                            }
                        }

                        int smallPos = m.WParam.ToInt32();
                        if (smallPos == Win32.SB_ENDSCROLL)
                        {
                            Invalidate();
                        }
                        else
                        {
                            Invalidate();
                        }

                        Focus();
                        break;
                    }
            }

            // Scroll messages also reach the base class, so the control scrolls as usual after the
            // steps above.
            base.WndProc(ref m);
        }

        protected override void OnLostFocus(System.EventArgs e)
        {
            base.OnLostFocus(e);
        }

        /// <summary>
        /// Does nothing when the name is already there, so adding a group twice keeps its first
        /// place and its function list.
        /// </summary>
        public void AddGroupItem(string groupName)
        {
            if (!m_GroupNameLst.Contains(groupName))
            {
                lock (m_GroupNameLst)
                {
                    m_GroupNameLst.Add(groupName);
                }

                ListViewGroupItem groupItem = new ListViewGroupItem(groupName);
                lock (m_GroupItemDic)
                {
                    m_GroupItemDic.Add(groupName, groupItem);
                }
            }
        }

        /// <summary>
        /// Builds a drop-down-only combo box filled with the item labels. selIdx must be -1 or a
        /// valid index into dispItem, or setting SelectedIndex throws.
        /// </summary>
        public ComboBoxEx GetComboBox(int funcID, List<DisplayItem> dispItem, int selIdx, System.EventHandler comboSelectChangeHandler)
        {
            ComboBoxEx combobox = new ComboBoxEx();
            foreach (DisplayItem item in dispItem)
            {
                combobox.Items.Add(item.Label);
            }

            combobox.SelectedIndex = selIdx;
            combobox.DropDownStyle = ComboBoxStyle.DropDownList;
            combobox.FlatStyle = FlatStyle.Popup;

            // SelectionChangeCommitted is raised for user choices only, so setting selIdx above
            // does not call the handler.
            combobox.SelectionChangeCommitted += comboSelectChangeHandler;

            return combobox;
        }

        /// <summary>
        /// Registers one function under its group, creating the group if needed, and gives it fresh
        /// AC and DC combo boxes. idxLst needs at least two entries: [0] selects in the AC box and
        /// [1] in the DC box. Calling it twice with the same funcID, without DelFunctionItem in
        /// between, throws at the final Add. ReDrawItems must run afterwards before the row shows
        /// up.
        /// </summary>
        public void AddFunctionItem(int funcID, FunctionInfo funcInfo, List<int> idxLst, System.EventHandler comboSelectChangeHandler)
        {
            string groupName = funcInfo.Group;

            if (!m_GroupNameLst.Contains(groupName))
            {
                AddGroupItem(groupName);
            }

            // True after the step above, since AddGroupItem adds a missing name.
            if (m_GroupNameLst.Contains(groupName))
            {
                ListViewGroupItem groupItem = m_GroupItemDic[groupName];
                groupItem.AddFuncID(funcID);
            }

            if (!m_FuncItemDic.ContainsKey(funcID))
            {
                m_FuncItemDic.Add(funcID, new ListViewFuncItem(funcID, funcInfo.Name));
            }

            ListViewFuncItem functionItem = m_FuncItemDic[funcID];
            // Empties the row's combo list, so the two boxes added below are the row's only combo
            // boxes.
            functionItem.Clear();

            // Tag points each combo box back to its row, so a shared change handler can tell which
            // function the sender belongs to.
            ComboBoxEx acCombobox = GetComboBox(funcID, funcInfo.ACDisplayItems, idxLst[0], comboSelectChangeHandler);
            acCombobox.Tag = functionItem;
            // Width 0 keeps the box out of sight until DrawFuncItem gives it real bounds.
            acCombobox.Width = 0;
            functionItem.AddCombobox(acCombobox);
            Controls.Add(acCombobox);

            ComboBoxEx dcCombobox = GetComboBox(funcID, funcInfo.DCDisplayItems, idxLst[1], comboSelectChangeHandler);
            dcCombobox.Tag = functionItem;
            dcCombobox.Width = 0;
            functionItem.AddCombobox(dcCombobox);
            Controls.Add(dcCombobox);

            // Stores the new combo box's height in Win32.imLstHeight.
            Win32.imLstHeight = dcCombobox.Height;

            // Recorded here so the scroll, wheel and resize handlers can reach these combo boxes.
            m_FuncDrawItemDic.Add(funcID, functionItem);
        }

        /// <summary>
        /// Resets all rows and removes and disposes every combo box child; call ReDrawItems
        /// afterwards to rebuild the Items list.
        /// </summary>
        public void DelFunctionItem()
        {
            m_GroupNameLst.Clear();
            m_GroupItemDic.Clear();
            m_FuncItemDic.Clear();
            m_FuncDrawItemDic.Clear();
            // Copies the children to an array first, so they can be disposed after Controls.Clear
            // without changing the collection during the loop.
            Control[] comboBoxes = new Control[Controls.Count];
            Controls.CopyTo(comboBoxes, 0);
            Controls.Clear();
            foreach (Control comboBox in comboBoxes)
            {
                comboBox.Dispose();
            }
        }

        /// <summary>
        /// Draws the row's grid lines and moves each of its combo boxes into its cell, numbering
        /// the cells from 1 after the name cell.
        /// </summary>
        private void DrawFuncItem(Graphics graphic, ListViewFuncItem funcItem)
        {
            int count = 0;
            // The offset steps below cancel each other, so the name cell's border is drawn on the
            // plain column-0 cell rectangle.
            Rectangle rect = funcItem.GetSubRect(count++);
            rect.X = rect.X + OFFSET_FUNCITEM;
            rect.Width = rect.Width - OFFSET_FUNCITEM;
            rect.Y = rect.Y + 1;
            rect.X -= OFFSET_FUNCITEM;
            rect.Width += OFFSET_FUNCITEM;
            rect.Y -= 1;
            graphic.DrawRectangle(m_GridLinePen, rect);

            // Rows whose top is at or above ROWHEIGHT are treated as hidden under the header.
            // Example: a row at Y 10 has its boxes squeezed to width 0 at Y 1; a row at Y 42 gets
            // them laid out.
            if (rect.Y > ROWHEIGHT)
            {
                // Each box is inset by 1 px from its cell, and the grid rectangle is then grown
                // back to sit around it.
                foreach (ComboBoxEx combo in funcItem)
                {
                    rect = funcItem.GetSubRect(count++);
                    rect.Y = rect.Y + 1;
                    rect.X += 1;
                    rect.Width -= 2;
                    rect.Height -= 1;
                    combo.Bounds = rect;
                    combo.Visible = true;
                    rect.Y -= 1;
                    rect.Width += 1;
                    rect.Height += 1;
                    graphic.DrawRectangle(m_GridLinePen, rect);
                }
            }
            else
            {
                // Width 0 hides the combo box while keeping it a child control, ready for the next
                // paint to place it.
                foreach (ComboBoxEx combo in funcItem)
                {
                    rect = funcItem.GetSubRect(count++);
                    rect.Width = 0;
                    rect.Y = 1;
                    combo.Bounds = rect;
                }
            }
        }

        /// <summary>
        /// Draws a group row: its icon when the label cell is wide enough, and a border around the
        /// whole row shifted 1 px left.
        /// </summary>
        private void DrawGroupItem(Graphics graphic, ListViewGroupItem groupItem)
        {
            Rectangle rect = groupItem.GetBounds(ItemBoundsPortion.Entire);
            Rectangle subRect = groupItem.GetBounds(ItemBoundsPortion.Label);
            Rectangle imgRect = groupItem.GetBounds(ItemBoundsPortion.Icon);

            imgRect.Y = imgRect.Y + 1;

            // Skips the icon when the label cell is 5 px wide or less.
            if (subRect.Width > 5)
            {
                ListViewEx_DrawIcon(graphic, groupItem, imgRect);
            }

            subRect.X = subRect.X + OFFSET_GROUPITEM;
            subRect.Width = subRect.Width - OFFSET_GROUPITEM;
            subRect.Y = subRect.Y + 1;
            rect.X = rect.X - 1;
            graphic.DrawRectangle(m_GridLinePen, rect);
        }

        /// <summary>
        /// Rebuilds Items from scratch: each group header row in insertion order, followed by its
        /// function rows in ascending ID. Every listed ID is already in m_FuncItemDic, because
        /// AddFunctionItem adds both together.
        /// </summary>
        public void ReDrawItems()
        {
            Items.Clear();
            foreach (string groupName in m_GroupNameLst)
            {
                Items.Add(m_GroupItemDic[groupName]);
                foreach (int funcID in m_GroupItemDic[groupName])
                {
                    Items.Add(m_FuncItemDic[funcID]);
                }
            }
        }

        /// <summary>
        /// Clears the background first, then lets the row type decide the rest.
        /// </summary>
        private void ListViewEx_DrawItem(object sender, DrawListViewItemEventArgs e)
        {
            e.DrawBackground();

            Graphics graphic = e.Graphics;

            ListViewFuncItem funcItem = (e.Item as ListViewFuncItem);
            if (funcItem != null)
            {
                DrawFuncItem(graphic, funcItem);
            }

            ListViewGroupItem groupItem = (e.Item as ListViewGroupItem);
            if (groupItem != null)
            {
                DrawGroupItem(graphic, groupItem);
            }
        }

        /// <summary>
        /// Draws each non-empty cell, in practice the name in column 0, indented 16 px and cut with
        /// an ellipsis.
        /// </summary>
        private void ListViewEx_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
        {
            // Empty cells are the combo-box cells; drawing nothing leaves the box as the only
            // content.
            if (string.IsNullOrEmpty(e.SubItem.Text))
            {
                return;
            }

            Rectangle rect = e.Bounds;
            rect.X = rect.X + 16;
            rect.Width = rect.Width - 16;
            // New event args are built because e.Bounds cannot be changed; DrawText then uses the
            // narrower rectangle.
            DrawListViewSubItemEventArgs eEx = new DrawListViewSubItemEventArgs(e.Graphics, rect, e.Item, e.SubItem, e.ItemIndex, e.ColumnIndex, e.Header, e.ItemState);
            eEx.DrawText(System.Windows.Forms.TextFormatFlags.EndEllipsis | System.Windows.Forms.TextFormatFlags.VerticalCenter);
        }

        /// <summary>
        /// Picks the hover or normal style by whether the cursor's screen position lies inside this
        /// header. This keeps system repaints in step with what HeaderControl draws.
        /// </summary>
        private void ListViewEx_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
        {
            Graphics g = e.Graphics;
            Rectangle rc = e.Bounds;
            Point cursor = Cursor.Position;

            if (!RectangleToScreen(rc).Contains(cursor))
            {
                m_bNormalHeader = true;
                ListViewEx_DrawColumnHeaderBackColor(g, rc, m_bNormalHeader);
            }
            else
            {
                m_bNormalHeader = false;
                ListViewEx_DrawColumnHeaderBackColor(g, rc, m_bNormalHeader);
            }

            e.DrawText(TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter);
        }

        /// <summary>
        /// Shared by this class and HeaderControl. Each writer passes it straight to
        /// ListViewEx_DrawColumnHeaderBackColor, so it only holds the style last painted.
        /// </summary>
        private bool m_bNormalHeader = false;

        /// <summary>
        /// true paints the normal header style and false the hovered style.
        /// </summary>
        private void ListViewEx_DrawColumnHeaderBackColor(Graphics g, Rectangle rc, bool bNormal)
        {
            // Normal style: a fill, three 3 px lines at the bottom edge, and an etched divider on
            // the right.
            if (bNormal)
            {
                Brush hotbackbrush = new System.Drawing.SolidBrush(Color.FromArgb(235, 234, 219));
                g.FillRectangle(hotbackbrush, rc);

                Pen shadow1 = new Pen(Color.FromArgb(226, 222, 205), 3);
                Pen shadow2 = new Pen(Color.FromArgb(214, 210, 194), 3);
                Pen shadow3 = new Pen(Color.FromArgb(203, 199, 184), 3);
                g.DrawLine(shadow1, rc.X, rc.Y + rc.Height - 3, rc.X + rc.Width, rc.Y + rc.Height - 3);
                g.DrawLine(shadow2, rc.X, rc.Y + rc.Height - 2, rc.X + rc.Width, rc.Y + rc.Height - 2);
                g.DrawLine(shadow3, rc.X, rc.Y + rc.Height - 1, rc.X + rc.Width, rc.Y + rc.Height - 1);
                hotbackbrush.Dispose();
                shadow1.Dispose();
                shadow2.Dispose();
                shadow3.Dispose();
                // Shortens the divider to keep it clear of the bottom lines. Example: height 24
                // makes a 17 px divider starting 3 px down.
                rc.Height -= 7;
                ControlPaint.DrawBorder3D(g, rc.X, rc.Y + 3, rc.Width, rc.Height, Border3DStyle.Etched, Border3DSide.Right);
            }
            else
            {
                g.FillRectangle(Brushes.White, rc);
                Pen uncheck1 = new Pen(Color.FromArgb(248, 169, 0), 3);
                Pen uncheck2 = new Pen(Color.FromArgb(252, 194, 71), 3);
                Pen uncheck3 = new Pen(Color.FromArgb(248, 179, 31), 3);
                g.DrawLine(uncheck1, rc.X, rc.Y + rc.Height - 3, rc.X + rc.Width, rc.Y + rc.Height - 3);
                g.DrawLine(uncheck2, rc.X + 2, rc.Y + rc.Height - 2, rc.X + rc.Width - 2, rc.Y + rc.Height - 2);
                g.DrawLine(uncheck3, rc.X + 3, rc.Y + rc.Height - 1, rc.X + rc.Width - 3, rc.Y + rc.Height - 1);
                uncheck1.Dispose();
                uncheck2.Dispose();
                uncheck3.Dispose();
            }
        }

        /// <summary>
        /// Draws a header's text outside a DrawColumnHeader event, for HeaderControl's repaints,
        /// using m_Font.
        /// </summary>
        private void ListViewEx_DrawColumnHeaderText(Graphics g, Rectangle rc, int columnIndex)
        {
            ColumnHeader tempColumn = new ColumnHeader();

            // Text comes from the string table by index, not from the column's own Text. An index
            // of 3 or more gets an empty string.
            switch (columnIndex)
            {
                case 0:
                    tempColumn.Text = ITEMS;
                    break;

                case 1:
                    tempColumn.Text = PLUGGEDIN;
                    break;

                case 2:
                    tempColumn.Text = RUNNINGONBATTERY;
                    break;

                default:
                    tempColumn.Text = string.Empty;
                    break;
            }

            // Builds throwaway event args only to reuse their DrawText method.
            DrawListViewColumnHeaderEventArgs eTmpHeader = new DrawListViewColumnHeaderEventArgs(g, rc, columnIndex, tempColumn, ListViewItemStates.Default, Control.DefaultForeColor, Control.DefaultBackColor, m_Font);
            eTmpHeader.DrawText(System.Windows.Forms.TextFormatFlags.EndEllipsis | System.Windows.Forms.TextFormatFlags.VerticalCenter);
        }

        /// <summary>
        /// After a resize, shows the boxes again; the repaint then places them to fit the new
        /// column widths.
        /// </summary>
        private void listViewEx_ColumnWidthChanged(object sender, System.Windows.Forms.ColumnWidthChangedEventArgs e)
        {
            foreach (int id in m_FuncDrawItemDic.Keys)
            {
                foreach (ComboBox combo in m_FuncDrawItemDic[id].ComboBoxLst)
                {
                    combo.Visible = true;
                }
            }

            Invalidate();
        }

        /// <summary>
        /// Hides every combo box while a column is being dragged, so none is left in a cell that no
        /// longer fits.
        /// </summary>
        private void listViewEx_ColumnWidthChanging(object sender, System.Windows.Forms.ColumnWidthChangingEventArgs e)
        {
            Focus();

            foreach (int id in m_FuncDrawItemDic.Keys)
            {
                foreach (ComboBox combo in m_FuncDrawItemDic[id].ComboBoxLst)
                {
                    combo.Visible = false;
                }
            }

            Invalidate();
        }

        /// <summary>
        /// Collapses every combo box before a wheel scroll; the repaint puts them back in their
        /// rows' new places.
        /// </summary>
        private void ListViewEx_MouseWheel(object sender, MouseEventArgs e)
        {
            foreach (int id in m_FuncDrawItemDic.Keys)
            {
                foreach (ComboBox combo in m_FuncDrawItemDic[id].ComboBoxLst)
                {
                    combo.Size = new Size(0, 0);
                }
            }

            Invalidate();
        }

        /// <summary>
        /// Turns Up, Down, PageUp and PageDown into a vertical scroll message pair sent to this
        /// control, so the keys pass through WndProc's combo-box handling.
        /// </summary>
        private void listViewEx_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Down:
                    // Each scroll step is followed by SB_ENDSCROLL.
                    Win32.SendMessage(this.Handle, Win32.WM_VSCROLL, Win32.SB_LINEDOWN, 0);
                    Win32.SendMessage(this.Handle, Win32.WM_VSCROLL, Win32.SB_ENDSCROLL, 0);
                    break;

                case Keys.Up:
                    Win32.SendMessage(this.Handle, Win32.WM_VSCROLL, Win32.SB_LINEUP, 0);
                    Win32.SendMessage(this.Handle, Win32.WM_VSCROLL, Win32.SB_ENDSCROLL, 0);
                    break;

                case Keys.PageDown:
                    Win32.SendMessage(this.Handle, Win32.WM_VSCROLL, Win32.SB_PAGEDOWN, 0);
                    Win32.SendMessage(this.Handle, Win32.WM_VSCROLL, Win32.SB_ENDSCROLL, 0);
                    break;

                case Keys.PageUp:
                    Win32.SendMessage(this.Handle, Win32.WM_VSCROLL, Win32.SB_PAGEUP, 0);
                    Win32.SendMessage(this.Handle, Win32.WM_VSCROLL, Win32.SB_ENDSCROLL, 0);
                    break;

                // Tab and Right are listed but do nothing here.
                case Keys.Tab:
                case Keys.Right:
                    break;
            }
        }

        /// <summary>
        /// Clicking the list takes focus from any combo box, as the scroll handlers do.
        /// </summary>
        private void ListViewEx_Click(object sender, System.EventArgs e)
        {
            Focus();
        }

        /// <summary>
        /// Draws a group icon sized for the screen DPI. Only groups named like the LCDVIDEO or
        /// OTHERDEVICES strings get one. Both icons are loaded from resources and disposed on each
        /// call.
        /// </summary>
        private void ListViewEx_DrawIcon(Graphics graphic, ListViewGroupItem groupItem, Rectangle rect)
        {
            System.Resources.ResourceManager resource = new System.Resources.ResourceManager("Sony.Utilities.VPM.SPMPanel.ListViewEx", typeof(SPMPanel.ListViewEx).Assembly);

            int horDPIValue;
            using (Graphics graphics = this.CreateGraphics())
            {
                horDPIValue = (int)graphics.DpiX;
            }
            int dpiValue = 96;

            // Puts the horizontal DPI into one of four steps. Example: 120 DPI is not above 120
            // but is above 96, so it maps to 120.
            if (horDPIValue > 144)
            {
                dpiValue = 192;
            }
            else if (horDPIValue > 120)
            {
                dpiValue = 144;
            }
            else if (horDPIValue > 96)
            {
                dpiValue = 120;
            }

            Icon icDisp = (Icon)resource.GetObject("icon_list_display_normal");
            Icon icOther = (Icon)resource.GetObject("icon_list_other_normal");

            Bitmap iconDisp = icDisp.ToBitmap();
            Bitmap iconOther = icOther.ToBitmap();

            // Icon size for each DPI step: 96 gets 16 px, 120 gets 20 px, and 144 and 192 both get
            // 24 px.
            int iconDimension = 0;
            switch (dpiValue)
            {
                case 120:
                    iconDimension = 20;
                    break;

                case 144:
                    iconDimension = 24;
                    break;

                case 192:
                    iconDimension = 24;
                    break;

                default: //default 96
                    iconDimension = 16;
                    break;
            }

            if (groupItem.GroupName == this.LCDVIDEO)
            {
                // Places the icon 6 px in and sets its top at half the cell height minus
                // five-eighths of its size. Example: height 21 and size 16 give Y + 10 - 10, the
                // cell's top.
                graphic.DrawImage(iconDisp, rect.X + 6, rect.Y + (rect.Height / 2) - (iconDimension * 5 / 8), iconDimension, iconDimension);
            }

            if (groupItem.GroupName == this.OTHERDEVICES)
            {
                graphic.DrawImage(iconOther, rect.X + 6, rect.Y + (rect.Height / 2) - (iconDimension * 5 / 8), iconDimension, iconDimension);
            }

            iconDisp.Dispose();
            iconOther.Dispose();
            icDisp.Dispose();
            icOther.Dispose();
        }
    }
}
