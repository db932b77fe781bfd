using System;
using System.IO;

namespace Sony.Utilities.VPM.SPMCommon
{
    /// <summary>
    /// Paths of the files the parts share. Every part is installed in one folder, the folder of
    /// this assembly.
    /// </summary>
    public static class CommonPath
    {
        private static readonly string m_BaseDir = Path.GetDirectoryName(typeof(CommonPath).Assembly.Location);

        public static string SPMDamPath { get { return Path.Combine(m_BaseDir, "SPMDam.dll"); } }
        public static string SPMSettingPath { get { return Path.Combine(m_BaseDir, "SPMSetting.xml"); } }
        public static string SPMHelpPath { get { return Path.Combine(m_BaseDir, "SPMHelp.htm"); } }
        public static string SPMDefaultHelpPath { get { return Path.Combine(m_BaseDir, "SPMDefaultHelp.htm"); } }
        public static string SPMBatteryHelpPath { get { return Path.Combine(m_BaseDir, "SPMBatteryHelp.htm"); } }
        public static string SPMDefaultBatteryHelpPath { get { return Path.Combine(m_BaseDir, "SPMDefaultBatteryHelp.htm"); } }
    }
}
