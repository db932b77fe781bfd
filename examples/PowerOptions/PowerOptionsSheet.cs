using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Sony.Utilities.VPM.SPMPanel;

namespace Sony.Utilities.VPM.Examples
{
    /// <summary>
    /// Plays the Power Options dialog's part for the Panel, and no more: a property sheet whose
    /// first page holds the combo box with the selected scheme's name, the page that the Panel's
    /// shell extension adds, and the notifications the sheet sends to that page. The windows are
    /// those of the window stand-in (stubs/windows.c).
    /// </summary>
    public class PowerOptionsSheet
    {
        private const uint WM_INITDIALOG = 0x0110;
        private const uint WM_NOTIFY = 0x004E;
        private const uint GW_CHILD = 5;

        /// <summary>
        /// The head of the PROPSHEETPAGE that the page handle points to.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct PageHead
        {
            public int dwSize;
            public uint dwFlags;
            public IntPtr hInstance, pResource, hIcon, pszTitle, pfnDlgProc, lParam, pfnCallback;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct NMHDR
        {
            public IntPtr hwndFrom;
            public IntPtr idFrom;
            public int code;
        }

        private IntPtr m_SheetWindow;
        private IntPtr m_SchemeCombo;
        private IntPtr m_PageWindow;
        private IntPtr m_Page;
        private DialogProc m_DlgProc;
        private PropSheetCallback m_Callback;
        private LPFNADDPROPSHEETPAGE m_AddPage;
        private string m_Title = string.Empty;
        private Control m_PageControl;

        /// <summary>
        /// Makes the sheet with its first page, loads the Panel's page through the shell extension
        /// and activates it for the given scheme name.
        /// </summary>
        public PowerOptionsSheet(string schemeName)
        {
            m_SheetWindow = CreateWindowEx(0, "#32770", "Power Options", 0, 0, 0, 820, 900, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
            IntPtr firstPage = CreateWindowEx(0, "#32770", "Power Schemes", 0, 0, 0, 820, 900, m_SheetWindow, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
            m_SchemeCombo = CreateWindowEx(0, "ComboBox", string.Empty, 0, 10, 10, 300, 24, firstPage, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
            SetWindowText(m_SchemeCombo, schemeName);

            m_AddPage = new LPFNADDPROPSHEETPAGE(AddPage);
            IShellPropSheetExt extension = new PowerPropSheetExt();
            extension.AddPages(m_AddPage, IntPtr.Zero);
            if (m_Page == IntPtr.Zero)
            {
                throw new InvalidOperationException("The extension added no page.");
            }

            PageHead head = (PageHead)Marshal.PtrToStructure(m_Page, typeof(PageHead));
            m_DlgProc = (DialogProc)Marshal.GetDelegateForFunctionPointer(head.pfnDlgProc, typeof(DialogProc));
            m_Callback = (PropSheetCallback)Marshal.GetDelegateForFunctionPointer(head.pfnCallback, typeof(PropSheetCallback));
            if (head.pszTitle != IntPtr.Zero)
            {
                m_Title = Marshal.PtrToStringUni(head.pszTitle);
            }
            // DLGTEMPLATE: style, extended style, cdit, x, y, cx, cy; dialog units of 1.5 by 1.625 pixels.
            int width = Marshal.ReadInt16(head.pResource, 14) * 3 / 2;
            int height = Marshal.ReadInt16(head.pResource, 16) * 13 / 8;

            if (m_Callback(IntPtr.Zero, (uint)PSPCB.CREATE, m_Page) == 0)
            {
                throw new InvalidOperationException("The page refused to be created.");
            }
            m_PageWindow = CreateWindowEx(0, "#32770", m_Title, 0, 0, 0, width, height, m_SheetWindow, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
            m_DlgProc(m_PageWindow, WM_INITDIALOG, IntPtr.Zero, m_Page);
            m_PageControl = Control.FromHandle(GetWindow(m_PageWindow, GW_CHILD));
            Notify(PSN.SETACTIVE);
        }

        /// <summary>
        /// The control the page put into its dialog window.
        /// </summary>
        public Control PageControl
        {
            get { return m_PageControl; }
        }

        /// <summary>
        /// The page's title, shown on its tab.
        /// </summary>
        public string Title
        {
            get { return m_Title; }
        }

        /// <summary>
        /// The user goes to the first page, picks another scheme and comes back: as a native sheet
        /// does, the page's control is left visible and is painted anew, with its children, after
        /// it is active again.
        /// </summary>
        public void SelectScheme(string schemeName)
        {
            Notify(PSN.KILLACTIVE);
            SetWindowText(m_SchemeCombo, schemeName);
            Notify(PSN.SETACTIVE);
            m_PageControl.Invalidate(true);
        }

        /// <summary>
        /// Apply, and the first half of OK.
        /// </summary>
        public void Apply()
        {
            Notify(PSN.APPLY);
        }

        /// <summary>
        /// The sheet closes and releases the page.
        /// </summary>
        public void Close()
        {
            if (m_Page != IntPtr.Zero)
            {
                m_Callback(IntPtr.Zero, (uint)PSPCB.RELEASE, m_Page);
                DestroyPropertySheetPage(m_Page);
                m_Page = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Sends a property sheet notification to the page as the sheet does; returns the page's
        /// DWL_MSGRESULT.
        /// </summary>
        public int Notify(PSN code)
        {
            NMHDR header = new NMHDR();
            header.hwndFrom = m_SheetWindow;
            header.code = (int)code;
            IntPtr pointer = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(NMHDR)));
            try
            {
                Marshal.StructureToPtr(header, pointer, false);
                SetWindowLong(m_PageWindow, (int)DWL.MSGRESULT, 0);
                m_DlgProc(m_PageWindow, WM_NOTIFY, IntPtr.Zero, pointer);
                return (int)GetWindowLong(m_PageWindow, (int)DWL.MSGRESULT);
            }
            finally
            {
                Marshal.FreeHGlobal(pointer);
            }
        }

        private bool AddPage(IntPtr hPropSheetPage, IntPtr lParam)
        {
            m_Page = hPropSheetPage;
            return true;
        }

        [DllImport("user32.dll")]
        private static extern IntPtr CreateWindowEx(uint exStyle, string className, string windowName, uint style, int x, int y,
            int width, int height, IntPtr parent, IntPtr menu, IntPtr instance, IntPtr param);

        [DllImport("user32.dll")]
        private static extern bool SetWindowText(IntPtr hWnd, string text);

        [DllImport("user32.dll")]
        private static extern IntPtr GetWindow(IntPtr hWnd, uint cmd);

        [DllImport("user32.dll")]
        private static extern IntPtr SetWindowLong(IntPtr hWnd, int index, int value);

        [DllImport("user32.dll")]
        private static extern IntPtr GetWindowLong(IntPtr hWnd, int index);

        [DllImport("comctl32.dll")]
        private static extern bool DestroyPropertySheetPage(IntPtr hPage);
    }
}
