/*
 * Holds the wizard's shared static data: the power scheme GUID used when loading functions and
 * when saving on finish, and the description keys for each function.
 */
using System;
using System.Windows.Forms;

using Sony.Utilities.VPM.SPMCommon;

namespace Sony.Utilities.VPM.SPMDeviceWizard
{
    public partial class CustomWizard
    {
        /// <summary>
        /// Passed by ref to m_DataIO.Intial when functions are loaded, and to WriteScheme in
        /// OnFinish.
        /// </summary>
        private static Guid GUID_POWERSAVER = new Guid("a1841308-3541-4fab-bc81-f71556f20b4a");

        /// <summary>
        /// groupBoxFuncDesc_Paint indexes this array directly by FuncID, so each key's position
        /// must equal its function ID; slot 0 is unused.
        /// </summary>
        private static string[] m_DescStringLst = new string[] { String.Empty, 
                                                                 "IDS_FUNCDESC_OPT",        // OPT
                                                                 "IDS_FUNCDESC_ILINK",      // iLink
                                                                 "IDS_FUNCDESC_MSCARDSLOT",    // MS card slot
                                                                 "IDS_FUNCDESC_PCCARDSLOT",    // PC card slot
                                                                 "IDS_FUNCDESC_MODEM",      // Modem
                                                                 "IDS_FUNCDESC_COLORQUANLITY",      // Color Quanlity
                                                                 "IDS_FUNCDESC_REFRESHRATE"    // Refresh Rate
                                                               };
    }
}
