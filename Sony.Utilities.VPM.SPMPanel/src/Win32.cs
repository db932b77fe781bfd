/*
 * Collects the P/Invoke signatures, message, scroll, key, text-format and colour constants, and
 * the structs passed by reference to those calls, for this panel's controls. ComboBoxEx uses
 * MulDiv for DPI scaling and GetComboBoxInfo for the button width. It sends WM_VSCROLL and
 * WM_HSCROLL through SendMessage and draws text with SelectObject, SetTextColor, SetBkMode,
 * DrawText and DeleteObject. Two static fields, bHasHSCROLL and imLstHeight, are shared state read
 * in ComboBoxEx.OnGotFocus.
 */
using System;
using System.Runtime.InteropServices;

namespace Sony.Utilities.VPM.SPMPanel
{
    internal  class Win32
    {
        /// <summary>
        /// Message identifiers are fixed by the Windows API and must keep these values.
        /// </summary>
        public const int WM_MOUSEMOVE = 0x200;
        public const int WM_MOUSEHOVER = 0x02A1;
        public const int WM_MOUSELEAVE = 0x02A3;

        public const int WM_LBUTTONDOWN = 0x0201;
        public const int WM_LBUTTONUP = 0x202;
        public const int WM_LBUTTONDBLCLK = 0x203;
        public const int WM_RBUTTONDOWN = 0x0204;
        public const int WM_HSCROLL = 0x0114;
        public const int WM_VSCROLL = 0x0115;
        public const int WM_USER = 0x0400;
        /// <summary>
        /// ComboBoxEx.WndProc compares incoming messages against WM_KEYDOWN.
        /// </summary>
        public const int WM_KEYDOWN = 0x0100;
        public const int WM_KEYUP = 0x0101;
        public const int WM_NEXTDLGCTL = 0x28;
        public const int WM_PAINT = 0x000F;

        public const int LVM_FIRST = 0x1000;
        /// <summary>
        /// 0x1000 + 31 = 0x101F, the list-view message that returns the header control's handle.
        /// </summary>
        public const int LVM_GETHEADER = LVM_FIRST + 31;

        public const int HDM_FIRST = 0x1200;
        /// <summary>
        /// 0x1200 + 7 = 0x1207; the header fills the RECT passed with the ref RECT SendMessage
        /// overload.
        /// </summary>
        public const int HDM_GETITEMRECT = HDM_FIRST + 7;
        public const int HDM_SETIMAGELIST = HDM_FIRST + 8;

        /// <summary>
        /// 0x400 + 130 = 0x482, the property-sheet message that maps a page index to its window
        /// handle.
        /// </summary>
        public const int PSM_INDEXTOHWND = WM_USER + 130;

        /// <summary>
        /// 0x400 + 140 = 0x48C, in the WM_USER range that a window class defines for itself.
        /// </summary>
        public const int PSM_COMBOXCLICK = WM_USER + 140;

        /// <summary>
        /// Several values repeat: SB_HORZ and SB_LINEUP are both 0, SB_TOP and SB_LEFT are 6, and
        /// SB_BOTTOM and SB_RIGHT are 7. This is because WM_VSCROLL reads these wParam codes
        /// vertically and WM_HSCROLL horizontally. SB_HORZ selects a bar for GetScrollPos rather
        /// than giving a command.
        /// </summary>
        public const int SB_HORZ = 0;
        public const int SB_LINEUP = 0;
        public const int SB_LINEDOWN = 1;
        public const int SB_PAGEUP = 2;
        public const int SB_PAGEDOWN = 3;
        public const int SB_TOP = 6;
        public const int SB_LEFT = 6;
        public const int SB_BOTTOM = 7;
        public const int SB_RIGHT = 7;
        /// <summary>
        /// Closes a scroll sequence, which is why ComboBoxEx sends it after each scroll command.
        /// </summary>
        public const int SB_ENDSCROLL = 8;

        /// <summary>
        /// Compared with WM_KEYDOWN's wParam; VK_ENTER is this code's name for the Windows Return
        /// key, 13, and VK_ALT for key 18.
        /// </summary>
        public const int VK_TAB = 9;
        public const int VK_SHIFT = 0x10;
        public const int VK_ENTER = 13;
        public const int VK_ALT = 18;

        /// <summary>
        /// C# structs default to sequential layout, so field order is the order marshalled to
        /// GetComboBoxInfo. cbSize must be set to Marshal.SizeOf first, and rcButton then gives the
        /// drop-down button in client coordinates.
        /// </summary>
        public struct ComboBoxInfo
        {
            public Int32 cbSize;
            public RECT rcItem;
            public RECT rcButton;
            public IntPtr stateButton;
            public IntPtr hwndCombo;
            public IntPtr hwndEdit;
            public IntPtr hwndList;


        };

        /// <summary>
        /// Computes x*y/z with a 64-bit intermediate, rounded to the nearest integer, and returns
        /// -1 when z is 0 or the result overflows. For example, ScaleX(20) at 120 DPI gives
        /// 20*120/96 = 25.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern int MulDiv(int x, int y, int z);


        // Functions
        [DllImport("comctl32.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode, SetLastError = false)]
        public static extern IntPtr CreatePropertySheetPage([In] ref PROPSHEETPAGE psp);

        /// <summary>
        /// Frees a page handle made by CreatePropertySheetPage.
        /// </summary>
        [DllImport("comctl32.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr DestroyPropertySheetPage(IntPtr hPSPage);

        [DllImport("OLE32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        public static extern void ReleaseStgMedium(ref STGMEDIUM pmedium);

        /// <summary>
        /// Returns the same identifier for the same name in every process, or 0 on failure.
        /// </summary>
        [DllImport("USER32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        public static extern uint RegisterClipboardFormat(string lpszFormat);

        /// <summary>
        /// Returns false on failure; GetComboDropDownWidth does not check it.
        /// </summary>
        [DllImport("USER32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        public static extern bool GetComboBoxInfo(IntPtr hwndCombo, ref ComboBoxInfo info);

        /// <summary>
        /// lParam carries the RECT's address so the receiving window can write into it.
        /// </summary>
        [DllImport("USER32.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto)]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, Int32 wParam, ref RECT r);

        [DllImport("User32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        public static extern IntPtr GetParent(IntPtr ptrWnd);
        [DllImport("User32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        public static extern IntPtr FindWindowEx(IntPtr ptrParent, IntPtr ptrChild, string strClass, string strTitle);

        [DllImport("User32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        public static extern IntPtr FindWindow(string strClass, string strTitle);

        [DllImport("User32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        public static extern bool GetWindowRect(IntPtr ptrWnd, ref RECT rect);

        [DllImport("User32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        public static extern int GetWindowTextLength(IntPtr ptrWnd);

        [DllImport("User32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern int GetWindowText(IntPtr ptrWnd, [MarshalAs(UnmanagedType.LPWStr)] string strText, int iLenth);
        /// <summary>
        /// ComboBoxEx's scroll calls bind to this overload: their last argument is the integer 0,
        /// and the int message constants convert implicitly to UInt32.
        /// </summary>
        [DllImport("User32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        public static extern IntPtr SendMessage(IntPtr ptrWnd, UInt32 uintMsg, Int32 wParam, Int32 lParam);

        /// <summary>
        /// Queues the message and returns at once, whereas SendMessage waits for the window
        /// procedure.
        /// </summary>
        [DllImport("User32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        public static extern bool PostMessage(IntPtr ptrWnd, UInt32 uintMsg, Int32 wParam, Int32 lParam);
         [DllImport("User32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
         public static extern int SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

        /// <summary>
        /// Returns the previous value at nIndex.
        /// </summary>
        [DllImport("User32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
         public static extern Int64 SetWindowLong(IntPtr hWnd, int nIndex, Int32 dwNewLong);

        /// <summary>
        /// In the native short result, the high-order bit marks the key as down and the low bit as
        /// toggled.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto)]
        public static extern Int32 GetKeyState(Int32 keyCode);

        /// <summary>
        /// Non-zero means the update region is not empty; erase set to true makes the window erase
        /// its background first.
        /// </summary>
        [DllImport("User32.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto)]
        public static extern int GetUpdateRect(IntPtr hwnd, ref RECT rect, bool erase);

        /// <summary>
        /// BeginPaint and EndPaint must be paired with the same PAINTSTRUCT while handling
        /// WM_PAINT.
        /// </summary>
        [DllImport("User32.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto)]
        public static extern IntPtr BeginPaint(IntPtr hWnd, ref PAINTSTRUCT ps);

        [DllImport("User32.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto)]
        public static extern bool EndPaint(IntPtr hWnd, ref PAINTSTRUCT ps);

        /// <summary>
        /// nBar picks the bar, for example SB_HORZ (0).
        /// </summary>
        [DllImport("User32.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto)]
        public static extern int GetScrollPos(IntPtr hWnd, int nBar);

        [DllImport("user32.dll", ExactSpelling = true, CharSet = CharSet.Auto)]
        public static extern IntPtr GetDesktopWindow();

        /// <summary>
        /// Used with HtmlHelpCommands; HH_DISPLAY_TOPIC opens the file named by pszFile.
        /// </summary>
        [DllImport("hhctrl.ocx", CharSet = CharSet.Auto)]
        public static extern int HtmlHelp(IntPtr hwndCaller, [MarshalAs(UnmanagedType.LPTStr)] string pszFile, int uCommand, int dwData
);

        /// <summary>
        /// nCount is a character count, and -1 means the string ends at its null terminator. The
        /// return value is the text height, and the flags combine with |.
        /// </summary>
        [DllImport("User32.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto)]
        public static extern int DrawText(IntPtr hDC, [MarshalAs(UnmanagedType.LPTStr)] string pszDrawText, int nCount, ref RECT rect, DrawTextFomatFlag uiFormat);
        /// <summary>
        /// Returns the object it replaced, which must be selected back before the new one is
        /// deleted.
        /// </summary>
        [DllImport("Gdi32.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto)]
        public static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);
        [DllImport("Gdi32.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto)]
        public static extern int DeleteObject(IntPtr hgdiobj);
        /// <summary>
        /// TRANSPARENT (1) leaves the background behind the glyphs; OPAQUE (2) fills it with the
        /// background colour.
        /// </summary>
        [DllImport("Gdi32.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto)]
        public static extern int SetBkMode(IntPtr hdc, int iBkMode);
        /// <summary>
        /// Takes a COLORREF int laid out as 0x00BBGGRR and returns the previous colour.
        /// </summary>
        [DllImport("Gdi32.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto)]
        public static extern int SetTextColor(IntPtr hdc, int iColor);


        /// <summary>
        /// DT_TOP and DT_LEFT are 0, so they are what you get when no vertical or horizontal flag
        /// is given, and they cannot be tested as set bits.
        /// </summary>
        [Flags]
        public enum DrawTextFomatFlag : uint
        {
            DT_TOP = 0x00000000,
            DT_LEFT = 0x00000000,
            DT_CENTER = 0x00000001,
            DT_RIGHT = 0x00000002,
            DT_VCENTER = 0x00000004,
            DT_BOTTOM = 0x00000008,
            DT_WORDBREAK = 0x00000010,
            DT_SINGLELINE = 0x00000020,
            DT_EXPANDTABS = 0x00000040,
            DT_TABSTOP = 0x00000080,
            DT_NOCLIP = 0x00000100,
            DT_EXTERNALLEADING = 0x00000200,
            DT_CALCRECT = 0x00000400,
            DT_NOPREFIX = 0x00000800,
            DT_INTERNAL = 0x00001000,
            DT_EDITCONTROL = 0x00002000,
            DT_PATH_ELLIPSIS = 0x00004000,
            /// <summary>
            /// With DT_SINGLELINE, text wider than the rectangle is cut and ends in an ellipsis;
            /// this is the pair DrawStringEllipsis passes.
            /// </summary>
            DT_END_ELLIPSIS = 0x00008000,
            DT_MODIFYSTRING = 0x00010000,
            DT_RTLREADING = 0x00020000,
            DT_WORD_ELLIPSIS = 0x00040000,
            DT_NOFULLWIDTHCHARBREAK = 0x00080000,
            DT_HIDEPREFIX = 0x00100000,
            DT_PREFIXONLY = 0x00200000,
        }



        /// <summary>
        /// COLORREF values for SetTextColor. ComboBoxEx passes only COLOR_BLACK and COLOR_WHITE,
        /// whose bytes read the same in any channel order.
        /// </summary>
        public const int COLOR_BLACK = 0x00000000;
        public const int COLOR_WHITE = 0x00FFFFFF;
        public const int COLOR_RED = 0x00FF0000;
        public const int COLOR_GREEN = 0x0000FF00;
        public const int COLOR_BLUE = 0x000000FF;
        public const int COLOR_CYAN = 0x0000FFFF;
        public const int COLOR_MAGENTA = 0x00FF00FF;
        public const int COLOR_YELLOW = 0x00FFFF00;


        public const int TRANSPARENT = 1;
        public const int OPAQUE = 2;


        /// <summary>
        /// Right and bottom are exclusive edges, so right minus left is the width, as in
        /// GetComboDropDownWidth.
        /// </summary>
        public struct RECT
        {
            public Int32 left;
            public Int32 top;
            public Int32 right;
            public Int32 bottom;
        }

        public struct PAINTSTRUCT
        {
            public IntPtr hdc;
            public Int32 fErase;
            public RECT rcPaint;
            public Int32 fRestore;
            public Int32 fIncUpdate;
            /// <summary>
            /// The eight Int32 fields fill the 32-byte reserved block at the end of the native
            /// PAINTSTRUCT.
            /// </summary>
            public int Reserved1;
            public int Reserved2;
            public int Reserved3;
            public int Reserved4;
            public int Reserved5;
            public int Reserved6;
            public int Reserved7;
            public int Reserved8;
        }

        /// <summary>
        /// Window messages that reach a dialog procedure or are sent to a control.
        /// </summary>
        public enum WM : uint
        {
            /// <summary>
            /// Typed uint copies of WM_PAINT and WM_LBUTTONDOWN above, plus the dialog and notify
            /// messages.
            /// </summary>
            PAINT = 0x000F,
            INITDIALOG = 0x0110,
            NOTIFY = 0x004E,
            LBUTTONDOWN = 0x0201
        }

        /// <summary>
        /// Commands for HtmlHelp; HH_DISPLAY_TOPIC opens the file at its default topic.
        /// </summary>
        public enum HtmlHelpCommands : int
        {
            /// <summary>
            /// 0 displays the given topic, or the file's default topic when only a file is named.
            /// </summary>
            HH_DISPLAY_TOPIC = 0x0000
        }

        /// <summary>
        /// Shared by all ComboBoxEx instances. When true, OnGotFocus also scrolls down for a box
        /// near the parent's bottom edge.
        /// </summary>
        public static bool bHasHSCROLL = true;

        /// <summary>
        /// Copied into ComboBoxEx.ComboBoxHeight on each focus; its initial 21 equals that field's
        /// own starting value.
        /// </summary>
        public static int imLstHeight = 21;



    }
}
