/*
 * Declares managed mirrors of Win32 and COM definitions for a property sheet page and shell
 * property sheet extension: callback delegates, constant enums, structs for marshaling, and the
 * IShellPropSheetExt interface. The types are plain data with no shared state. PROPSHEETPAGE
 * carries the DialogProc and PropSheetCallback delegates, and its PSP flags decide which fields
 * Windows reads, including a DLGTEMPLATE reached through pResource.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace Sony.Utilities.VPM.SPMPanel
{
    /// <summary>
    /// A Boolean return in a delegate marshals as a four-byte Win32 BOOL by default.
    /// </summary>
    public delegate Boolean DialogProc(IntPtr hwndDlg, uint uMsg, IntPtr wParam, IntPtr lParam);
    /// <summary>
    /// uMsg receives a PSPCB value.
    /// </summary>
    public delegate uint PropSheetCallback(IntPtr hwnd, uint uMsg, IntPtr ppsp);
    public delegate Boolean LPFNADDPROPSHEETPAGE(IntPtr hPropSheetPage, IntPtr lParam);
    /// <summary>
    /// Same shape as LPFNADDPROPSHEETPAGE, but its first argument is typed as a page struct pointer
    /// rather than a page handle.
    /// </summary>
    public delegate Boolean LPFNSVADDPROPSHEETPAGE(IntPtr psp, IntPtr lParam);

    /// <summary>
    /// Values 0x0200 to 0x02FF and 0x0300 to 0x03FF are ranges, not single formats.
    /// </summary>
    public enum CLIPFORMAT : uint {
      NONE = 0,
      TEXT = 1,
      BITMAP = 2,
      METAFILEPICT = 3,
      SYLK = 4,
      DIF = 5,
      TIFF = 6,
      OEMTEXT = 7,
      DIB = 8,
      PALETTE = 9,
      PENDATA = 10,
      RIFF = 11,
      WAVE = 12,
      UNICODETEXT = 13,
      ENHMETAFILE = 14,
      HDROP = 15,
      LOCALE = 16,
      MAX = 17,
      OWNERDISPLAY = 0x0080,
      DSPTEXT = 0x0081,
      DSPBITMAP = 0x0082,
      DSPMETAFILEPICT = 0x0083,
      DSPENHMETAFILE = 0x008E,
      PRIVATEFIRST = 0x0200,
      PRIVATELAST = 0x02FF,
      GDIOBJFIRST = 0x0300,
      GDIOBJLAST = 0x03FF
    }

    /// <summary>
    /// SETFONT tells Windows that a point size and typeface name follow the template header.
    /// </summary>
    public enum DS : uint {
      NONE = 0,
      SETFONT = 0x40,
      FIXEDSYS = 8
    }

    public enum WINMSG : int {
      WM_VSCROLL = 0x0115
    }

    public enum DSA_NEWOBJ_CTX : int {
      NONE = 0,
      PRECOMMIT = 1,
      COMMIT = 2,
      POSTCOMMIT = 3,
      CLEANUP = 4
    }

    public enum DVASPECT : uint {
      NONE = 0,
      CONTENT = 1,
      THUMBNAIL = 2,
      ICON = 4,
      DOCPRINT = 8
    }

    /// <summary>
    /// Slot where a dialog procedure stores its message result, such as a PSNRET value.
    /// </summary>
    public enum DWL : int {
      MSGRESULT = 0
    }

    /// <summary>
    /// The range runs downward from FIRST at -200 to LAST at -299. NMHDR.code holds these as uint,
    /// so compare after casting to int.
    /// </summary>
    public enum PSN : int {
      NONE = 0,
      FIRST = -200,
      LAST = -299,
      SETACTIVE = -200,
      KILLACTIVE = -201,
      APPLY = -202,
      RESET = -203,
      HELP = -205,
      WIZBACK = -206,
      WIZNEXT = -207,
      WIZFINISH = -208,
      QUERYCANCEL = -209,
      GETOBJECT = -210,
      TRANSLATEACCELERATOR = -212,
      QUERYINITIALFOCUS = -213
    }

    public enum PSNRET : uint {
      NOERROR = 0,
      INVALID = 1,
      INVALID_NOCHANGEPAGE = 2,
      MESSAGEHANDLED = 3
    }

    /// <summary>
    /// Bit flags ORed into PROPSHEETPAGE.dwFlags. For example, DLGINDIRECT makes pResource point to
    /// a DLGTEMPLATE, and USECALLBACK makes pfnCallback active.
    /// </summary>
    public enum PSP : uint {
      DEFAULT = 0,
      DLGINDIRECT = 1,
      USEHICON = 2,
      USEICONID = 4,
      USETITLE = 8,
      RTLREADING = 16,
      HASHELP = 32,
      USEREFPARENT = 64,
      USECALLBACK = 128,
      PREMATURE = 1024,
      HIDEHEADER = 2048,
      USEHEADERTITLE = 4096,
      USEHEADERSUBTITLE = 8192
    }

    public enum PSPCB : uint {
      ADDREF = 0,
      RELEASE = 1,
      CREATE = 2
    }

    /// <summary>
    /// NULL and NONE share the value 0.
    /// </summary>
    public enum TYMED : uint {
      NONE = 0,
      HGLOBAL = 1,
      FILE = 2,
      ISTREAM = 4,
      ISTORAGE = 8,
      GDI = 16,
      MFPICT = 32,
      ENHMF = 64,
      NULL = 0
    }

    /// <summary>
    /// An in-memory dialog template with no controls, menu, class or title. With DS.SETFONT the
    /// point size ends it and the typeface name follows it directly, so it is packed on two-byte
    /// boundaries as Windows lays it out.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    public struct DLGTEMPLATE {
      internal DS style;
      internal uint dwExtendedStyle;
      internal ushort cdit;
      /// <summary>
      /// x, y, cx and cy are dialog units, not pixels.
      /// </summary>
      internal short x;
      internal short y;
      internal short cx;
      internal short cy;
      internal ushort menu;
      internal ushort windowClass;
      internal ushort title;
      internal short fontPointSize;
    }

    public struct DSA_NEWOBJ_DISPINFO {
      internal uint dwSize;
      internal IntPtr hObjClassIcon;
      [MarshalAs(UnmanagedType.LPWStr)]
      internal string lpszWizTitle;
      [MarshalAs(UnmanagedType.LPWStr)]
      internal string lpszContDisplayName;
    }

    /// <summary>
    /// offsetName and offsetClass are byte offsets from the start of the enclosing block, not
    /// pointers.
    /// </summary>
    public struct DSOBJECT {
      internal uint dwFlags;
      internal uint dwProviderFlags;
      internal uint offsetName;
      internal uint offsetClass;
    }

    public struct FORMATETC {
      internal CLIPFORMAT cfFormat;
      internal IntPtr ptd;
      internal DVASPECT dwAspect;
      internal int lindex;
      internal TYMED tymed;
    }

    public struct MSG {
      internal IntPtr hwnd;
      internal uint message;
      internal IntPtr wParam;
      internal IntPtr lParam;
      internal uint time;
      internal POINT pt;
    }

    public struct NMHDR {
      internal IntPtr hwndFrom;
      internal IntPtr idFrom;
      internal uint code;
    }

    public struct POINT {
      internal int x;
      internal int y;
    }

    /// <summary>
    /// Delegates marshal as function pointers, so they must stay referenced while the page exists
    /// or the GC may collect them. Strings marshal as LPWStr, which matches the Unicode property
    /// sheet API.
    /// </summary>
    public struct PROPSHEETPAGE {
      internal int dwSize;
      internal PSP dwFlags;
      internal IntPtr hInstance;
      internal IntPtr pResource;
      internal IntPtr hIcon;
      [MarshalAs(UnmanagedType.LPWStr)]
      internal string pszTitle;
      internal DialogProc pfnDlgProc;
      internal IntPtr lParam;
      internal PropSheetCallback pfnCallback;
      internal int pcRefParent;
      [MarshalAs(UnmanagedType.LPWStr)]
      internal string pszHeaderTitle;
      [MarshalAs(UnmanagedType.LPWStr)]
      internal string pszHeaderSubTitle;
    }

    public struct PSHNOTIFY {
      internal NMHDR hdr;
      internal IntPtr lParam;
    }

    /// <summary>
    /// The single hGlobal field stands in for the union, so it fits a medium whose tymed is
    /// TYMED.HGLOBAL.
    /// </summary>
    public struct STGMEDIUM {
      internal uint tymed;
      internal IntPtr hGlobal;
      internal IntPtr pUnkForRelease;
    }


    /// <summary>
    /// Methods must stay in vtable order. PreserveSig returns each HRESULT as an int instead of
    /// throwing. AddPages gets a callback plus an lParam, which is passed back with each page
    /// handle.
    /// </summary>
    [ComImport()]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("000214e9-0000-0000-c000-000000000046")]
    public interface IShellPropSheetExt {
      [PreserveSig]
      int AddPages([MarshalAs(UnmanagedType.FunctionPtr)][In]LPFNADDPROPSHEETPAGE a, [In()]IntPtr lParam);
      [PreserveSig]
      int ReplacePage(uint uPageID, [In()]IntPtr lpfnReplacePage, [In()]IntPtr lParam);
    }

  }
