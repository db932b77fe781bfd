using System;
using System.Runtime.InteropServices;

namespace Sony.Utilities.VPM.SPMPanel
{
    /// <summary>
    /// The shell extension that the Power Options dialog loads: it adds the device settings page
    /// to the dialog's property sheet.
    /// </summary>
    [ComVisible(true)]
    [Guid("89abcc18-ef8a-498f-9581-473249317b38")]
    [ClassInterface(ClassInterfaceType.None)]
    public class PowerPropSheetExt : IShellPropSheetExt
    {
        private const int S_OK = 0;
        private const int E_NOTIMPL = unchecked((int)0x80004001);

        /// <summary>
        /// The page stays alive through KeepAlive until the sheet releases it (PSPCB.RELEASE).
        /// If the sheet refuses the page, the page is destroyed here.
        /// </summary>
        public int AddPages(LPFNADDPROPSHEETPAGE a, IntPtr lParam)
        {
            PowerPropertySheet sheet = new PowerPropertySheet();
            sheet.KeepAlive();

            // The template is sized in dialog units of its 8-point MS Shell Dlg font, 1.5 by
            // 1.625 pixels each at 96 DPI.
            PROPSHEETPAGE psp = sheet.GetPSP((short)(sheet.Width * 2 / 3), (short)(sheet.Height * 8 / 13));
            IntPtr hPage = Win32.CreatePropertySheetPage(ref psp);
            if (hPage != IntPtr.Zero && !a(hPage, lParam))
            {
                Win32.DestroyPropertySheetPage(hPage);
            }
            return S_OK;
        }

        /// <summary>
        /// Replacing the Control Panel's own pages is not supported.
        /// </summary>
        public int ReplacePage(uint uPageID, IntPtr lpfnReplacePage, IntPtr lParam)
        {
            return E_NOTIMPL;
        }
    }
}
