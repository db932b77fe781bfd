/*
 * Hosts a Windows Forms user control as one page of a Win32 property sheet. GetPSP fills a
 * PROPSHEETPAGE that points to an in-memory dialog template, the managed dialog procedure and the
 * page callback. On WM_INITDIALOG the control is reparented into the native page dialog. From then
 * on, sheet notifications pass through PropPageDialogProc into OnNotify, which calls the
 * overridable OnSetActive, OnKillActive and OnApply and reroutes Tab and Enter so focus moves
 * between this control's children and the sheet. KeepAlive pins the instance in a static list
 * until the page's release callback removes it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using WM = Sony.Utilities.VPM.SPMPanel.Win32.WM;


namespace Sony.Utilities.VPM.SPMPanel
{
    public class SheetControlEx : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Instances added by KeepAlive stay referenced here until PropSheetPageProc receives
        /// PSPCB.RELEASE, so the control and its delegates remain reachable while native code may
        /// still call them.
        /// </summary>
        static ArrayList arrKeepAlive = new ArrayList();
        /// <summary>
        /// Unmanaged dialog template, built once by GetDialogTemplate and freed in Dispose.
        /// </summary>
        IntPtr m_DlgTemplate = IntPtr.Zero;
        /// <summary>
        /// GetPSP copies this into pszTitle, so a new SheetTitle only reaches pages built after it
        /// is set.
        /// </summary>
        String m_Title = "VAIO Power Management";

        public String SheetTitle
        {
            get
            {
                return m_Title;
            }

            set
            {
                m_Title = value;
            }
        }
        /// <summary>
        /// Mask for the high bit of GetKeyState's result, which is set while the key is held down.
        /// </summary>
        const int SHIFTED = 0x8000;
        
        private System.ComponentModel.IContainer components;

        PROPSHEETPAGE m_Psp;
        /// <summary>
        /// The delegates handed to native code are kept in fields so they live as long as this
        /// object.
        /// </summary>
        DialogProc m_DlgProc;
        PropSheetCallback m_Callback;
        /// <summary>
        /// m_TabFlag is set by ProcessTabKey when focus reaches the edge of this page, which tells
        /// the TRANSLATEACCELERATOR handler to pass focus on to the sheet. m_Shift records whether
        /// Shift was held for the current Tab.
        /// </summary>
        bool m_TabFlag;
        bool m_Shift;

        /// <summary>
        /// Set on WM_INITDIALOG. OnNotify accepts only notifications sent from this window or its
        /// parent.
        /// </summary>
        internal IntPtr m_Win32DlgHandle = IntPtr.Zero;
        internal bool m_FocusFlag;
        /// <summary>
        /// Must be true for PSN.APPLY to call OnApply, and it is cleared afterwards.
        /// </summary>
        internal bool m_Modified;
        /// <summary>
        /// Its Icon, when present, becomes the page's tab icon in GetPSP.
        /// </summary>
        internal NotifyIcon m_SheetIcon;

        public SheetControlEx()
        {
            this.InitializeComponent();
            // Each delegate is created once, so every GetPSP call passes the same instances.
            this.m_DlgProc = new DialogProc(PropPageDialogProc);
            this.m_Callback = new PropSheetCallback(PropSheetPageProc);
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            // The template is unmanaged memory, so it is freed whether or not disposing is true.
            if (m_DlgTemplate != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(m_DlgTemplate);
                m_DlgTemplate = IntPtr.Zero;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// cX and cY size the template only on the first call, because the template is cached.
        /// DLGINDIRECT makes the sheet read pResource as an in-memory template, and USECALLBACK
        /// enables PropSheetPageProc. The returned struct is also kept in m_Psp.
        /// </summary>
        public PROPSHEETPAGE GetPSP(short cX, short cY)
        {
            this.m_Psp = new PROPSHEETPAGE();
            this.m_Psp.dwSize = Marshal.SizeOf(typeof(PROPSHEETPAGE));
            this.m_Psp.hInstance = IntPtr.Zero;
            this.m_Psp.dwFlags = PSP.DLGINDIRECT | PSP.USECALLBACK;
            this.m_Psp.pResource = GetDialogTemplate(cX, cY);
            this.m_Psp.lParam = IntPtr.Zero;
            this.m_Psp.pszTitle = this.m_Title;
            if (this.m_SheetIcon.Icon != null)
            {
                this.m_Psp.hIcon = this.m_SheetIcon.Icon.Handle;
            }
            else
            {
                this.m_Psp.hIcon = IntPtr.Zero;
            }
            this.m_Psp.pfnDlgProc = m_DlgProc;
            this.m_Psp.pfnCallback = m_Callback;

            // USEHICON and USETITLE are added only when an icon handle or a title exists.
            if (this.m_Psp.hIcon != IntPtr.Zero)
            {
                this.m_Psp.dwFlags |= PSP.USEHICON;
            }
            if (this.m_Psp.pszTitle != null)
            {
                this.m_Psp.dwFlags |= PSP.USETITLE;
            }
            return m_Psp;
        }

        /// <summary>
        /// Allocates one block holding the DLGTEMPLATE followed by the font name. DS.SETFONT means
        /// font data follows the header, here 8 points and a null-terminated UTF-16 name. Later
        /// calls return the cached pointer and ignore new sizes.
        /// </summary>
        private IntPtr GetDialogTemplate(short cX, short cY)
        {
            if (m_DlgTemplate != IntPtr.Zero)
                return m_DlgTemplate;

            DLGTEMPLATE dlgtemp = new DLGTEMPLATE();
            dlgtemp.cx = cX;
            dlgtemp.cy = cY;
            dlgtemp.style = DS.SETFONT;
            dlgtemp.fontPointSize = 8;
            byte [] fontInfo = StringToByteArray("MS Shell Dlg");
            int size = Marshal.SizeOf(typeof(DLGTEMPLATE));

            m_DlgTemplate = Marshal.AllocHGlobal(size + fontInfo.Length);
            Marshal.StructureToPtr(dlgtemp, m_DlgTemplate, false);
            // The font bytes start right after the struct, at offset size.
            Marshal.Copy(fontInfo, 0, (IntPtr)((long)m_DlgTemplate + size), fontInfo.Length);
            return m_DlgTemplate;
        }


        /// <summary>
        /// Returns true when the message is handled. WM_INITDIALOG must come first, because it
        /// makes this control a child of hwndDlg and stores the handle that the notification
        /// handling uses. WM_PAINT refreshes the managed control but returns false so default
        /// painting still runs.
        /// </summary>
        public bool PropPageDialogProc(IntPtr hwndDlg, uint msg, IntPtr wParam, IntPtr lParam)
        {
            int pResult;
            switch ((WM)msg)
            {
                case WM.INITDIALOG:
                    this.m_Win32DlgHandle = hwndDlg;
                    Win32.SetParent(this.Handle, m_Win32DlgHandle);
                    break;

                case WM.NOTIFY:
                    // When OnNotify returns false, no result is written to the dialog.
                    if (!this.OnNotify(wParam, lParam, out pResult))
                    {
                        break;
                    }
                    // Returning true below makes the sheet read pResult from the dialog's
                    // message-result slot.
                    Win32.SetWindowLong(m_Win32DlgHandle, (int)DWL.MSGRESULT, pResult);
                    break;

                case WM.PAINT:
                    this.Refresh();
                    return false;
                default:
                    return false;
            }
            return true;

        }

        protected virtual bool OnNotify(IntPtr wParam, IntPtr lParam, out int pResult)
        {
            // Only the common header is read first; its code picks the case below.
            NMHDR pnmh = (NMHDR)Marshal.PtrToStructure(lParam, typeof(NMHDR));
            pResult = 0;
            if (pnmh.hwndFrom != this.m_Win32DlgHandle && pnmh.hwndFrom != Win32.GetParent(this.m_Win32DlgHandle))
            {
                return false;
            }
            switch ((PSN)(int)pnmh.code)
            {
                case PSN.SETACTIVE:
                    // The value from OnSetActive is passed straight through as the notification
                    // result.
                    pResult = this.OnSetActive();
                    break;
                case PSN.KILLACTIVE:
                    // A nonzero result keeps this page active; m_FocusFlag is set when Enter was
                    // pressed on a ButtonEx, and OnKillActive returns nonzero to refuse leaving.
                    if (this.m_FocusFlag)
                    {
                        pResult = 1;
                    }
                    else
                    {
                        pResult = 0;
                    }
                    if (this.OnKillActive() != 0)
                    {
                        pResult = 1;
                    }
                    break;
                case PSN.APPLY:
                    // OnApply runs only for a modified page; the result is 0 either way.
                    if (this.m_Modified)
                    {
                        this.OnApply();
                        this.m_Modified = false;
                    }
                    pResult = 0;
                    break;
                case PSN.QUERYINITIALFOCUS:
                    pResult = 0;
                    break;
                case PSN.TRANSLATEACCELERATOR:

                    PSHNOTIFY psn;
                    MSG msg;
                    Control ctl = new Control();

                    // For this notification lParam is a PSHNOTIFY, and its own lParam points to
                    // the MSG being translated.
                    psn = (PSHNOTIFY)Marshal.PtrToStructure(lParam, typeof(PSHNOTIFY));
                    msg = (MSG)(Marshal.PtrToStructure(psn.lParam, typeof(MSG)));
                    pResult = 0;
                    if (ctl.ContainsFocus)
                    {
                        ctl.Focus();
                        ActiveControl = ctl;

                    }

                    try
                    {
                        // && binds tighter than ||, so key-down always matches, and key-up only
                        // when the active control is last in tab order.
                        if ((int)msg.wParam == Win32.VK_TAB && msg.message == Win32.WM_KEYDOWN || (int)msg.wParam == Win32.VK_TAB && msg.message == Win32.WM_KEYUP && GetNextControl(ActiveControl, true) == null)
                        {


                            // Shift is read at the time the Tab is processed. For example,
                            // Shift+Tab sets m_Shift and calls ProcessTabKey(false).
                            int sh = Win32.GetKeyState(Win32.VK_SHIFT);
                            if ((sh & SHIFTED) != 0)
                            {
                                m_Shift = true;


                            }
                            else
                            {

                                m_Shift = false;
                            }
                            // Moves focus inside this control and sets m_TabFlag when the page
                            // edge is reached.
                            ProcessTabKey(!m_Shift);
                            if (m_TabFlag)
                            {
                                if (m_Shift == false)
                                {

                                    // WM_NEXTDLGCTL with wParam 0 moves focus to the sheet's
                                    // next control, 1 to the previous. Sent only when
                                    // ProcessTabKey reported the page edge.
                                    Win32.SendMessage(Win32.GetParent(this.m_Win32DlgHandle), Win32.WM_NEXTDLGCTL, 0, 0);

                                }
                                else
                                {

                                    Win32.SendMessage(Win32.GetParent(this.m_Win32DlgHandle), Win32.WM_NEXTDLGCTL, 1, 0);
                                }

                            }
                            // Marks the Tab as handled so the sheet does not process it a second
                            // time.
                            pResult = (int)PSNRET.MESSAGEHANDLED;

                        }
                    }
                    catch (Exception)
                    {
                    }
                    // Return is handled on key-down only.
                    if ((int)msg.wParam == Win32.VK_ENTER && msg.message == Win32.WM_KEYDOWN)
                    {
                        // Enter goes through ProcessDialogKey, which sets m_FocusFlag when a
                        // ButtonEx is active.
                        this.ProcessDialogKey(Keys.Return);

                    }
                    break;
                case PSN.QUERYCANCEL:
                // These are accepted with result 0 and no further action.
                case PSN.WIZFINISH:
                case PSN.WIZNEXT:
                case PSN.WIZBACK:
                case PSN.HELP:
                case PSN.RESET:
                    break;
                default:
                    // Unlisted codes return false, so PropPageDialogProc writes no result.
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Gets the target from getNextFocusedControl and focuses it. The branch is chosen by
        /// m_Shift, not by forward, and the two agree when called from OnNotify. Going forward, a
        /// target with nothing after it is the last control, so m_TabFlag is set and m_FocusFlag
        /// cleared. Going backward, a null target means the start was passed, so ActiveControl is
        /// cleared and m_TabFlag set.
        /// </summary>
        protected override bool ProcessTabKey(bool forward)
        {
            Control ctl = getNextFocusedControl(this, forward);
            try
            {
                if (this.m_Shift == false)
                {
                    if (ctl != null)
                    {
                        if (GetNextControl(ctl, forward) == null)
                        {

                            m_TabFlag = true;
                            m_FocusFlag = false;
                        }
                        else
                        {

                            m_TabFlag = false;
                        }
                        return ctl.Focus();
                    }


                }
                else
                {
                    if (ctl == null)
                    {
                        this.ActiveControl = ctl;
                        m_TabFlag = true;
                        return true;

                    }

                    m_TabFlag = false;
                    return ctl.Focus();
                }
            }
            catch (Exception)
            {
            }
            // Reached when moving forward with no target, or after an exception.
            return base.ProcessTabKey(forward);
        }

        /// <summary>
        /// Returns the next control to be focused, skipping picture boxes.
        /// </summary>
        /// <param name="parent">parent control</param>
        /// <param name="forward">forward or backward search</param>
        /// <returns>control that is focusable</returns>
        private Control getNextFocusedControl(System.Windows.Forms.Control parent, bool forward)
        {

            // Three cases: with no active control the search starts from the beginning. When the
            // active control is last in tab order, forward wraps to the first match, while
            // backward takes the previous control directly without the PictureBox filter.
            // Otherwise the search starts from the active control.
            Control ctl;

            if (this.ActiveControl == null)
            {

                ctl = getNextFocusedControlCore(parent, null, forward);
            }
            else if (GetNextControl(ActiveControl, true) == null)
            {
                if (forward)
                {

                    ctl = getNextFocusedControlCore(parent, null, forward);
                }
                else
                {

                    ctl = GetNextControl(this.ActiveControl, forward);
                }
            }
            else
            {
                ctl = getNextFocusedControlCore(parent, this.ActiveControl, forward); 
            }
            return ctl;
        }
        /// <summary>
        /// Returns the first focusable control after the given control,
        /// skipping picture boxes.
        /// </summary>
        /// <param name="parent">parent control</param>
        /// <param name="ctl">control from which focus should be searched</param>
        /// <param name="forward">forward or backward search</param>
        /// <returns>control that is focusable</returns>
        private Control getNextFocusedControlCore(Control parent, Control ctl, bool forward)
        {
            while (parent.Parent != null)
            {
                parent = parent.Parent;
            }
            Control ctrl;
            // GetNextControl with a null start returns the first control in tab order going
            // forward, or the last going backward.
            ctrl = this.GetNextControl(ctl, forward);
            while (ctrl != null)
            {
                // Skips controls without TabStop, controls that cannot take focus and exact
                // PictureBox instances; subclasses of PictureBox are not skipped. Returns null
                // when nothing qualifies.
                if (ctrl.TabStop && ctrl.CanFocus && ctrl.GetType() != typeof(PictureBox))
                {

                    return ctrl;
                }
                ctrl = this.GetNextControl(ctrl, forward);
                
            }
            return null;
        }

        protected override bool ProcessDialogKey(System.Windows.Forms.Keys keyData)
        {
            // Only an exact ButtonEx matches. WM_LBUTTONDOWN is sent at position zero;
            // m_FocusFlag then makes the next KILLACTIVE keep the page active.
            if (this.ActiveControl != null && this.ActiveControl.GetType() == typeof(ButtonEx))
            {
                m_FocusFlag = true;
                Win32.SendMessage(this.ActiveControl.Handle, Win32.WM_LBUTTONDOWN, 0, 0);
            }
            else
            {
                m_FocusFlag = false;
            }
            // Every dialog key sets or clears m_FocusFlag before base handling runs.
            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// Called on PSN.APPLY only while m_Modified is true.
        /// </summary>
        protected virtual void OnApply()
        {
        }

        protected virtual int OnSetActive()
        {
            return 0;
        }

        /// <summary>
        /// A nonzero return keeps the page active on PSN.KILLACTIVE.
        /// </summary>
        protected virtual int OnKillActive()
        {
            return 0;
        }

        /// <summary>
        /// CREATE returns 1 so the sheet goes on creating the page. RELEASE drops this instance
        /// from the keep-alive list so it can be collected. Other messages return 0.
        /// </summary>
        public uint PropSheetPageProc(IntPtr hWnd, uint uMsg, IntPtr ppsp)
        {
            switch ((PSPCB)uMsg)
            {
                case PSPCB.CREATE:
                    return 1;
                case PSPCB.RELEASE:
                    arrKeepAlive.Remove(this);
                    break;
            }
            return 0;
        }
        
        /// <summary>
        /// Writes each character's low byte followed by a zero byte, then two zero bytes as
        /// terminator. Characters above 0xFF lose their high byte. Example: "AB" gives 6 bytes, 41
        /// 00 42 00 00 00; an empty string gives 2 zero bytes.
        /// </summary>
        public static byte[] StringToByteArray(string input)
        {
            char[] str= input.ToCharArray();
            int size = input.Length;
            byte[] newData = new byte[(size+1)*2];
            int index=0;
            for (int i = 0; i < size; i++)
            {
                newData[index++] = (byte)str[i];
                newData[index++] = 0;
            }
            newData[index++] = 0;
            newData[index] = 0;
            return newData;
        }
        
        /// <summary>
        /// Calling this twice adds two entries, and one RELEASE removes only one of them.
        /// </summary>
        public void KeepAlive()
        {
            arrKeepAlive.Add(this);
        }

        /// <summary>
        /// The notify icon is owned by components, so Dispose releases it; the page's design size
        /// is 376 by 360.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.m_SheetIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.SuspendLayout();
            this.m_SheetIcon.Text = "Ixrera";
            this.Name = "SheetControl";
            this.Size = new System.Drawing.Size(376, 360);
            this.ResumeLayout(false);

        }

    }
}
