using System;
using System.Collections.Generic;

namespace Sony.Utilities.VPM.SPMCommon
{
    /// <summary>
    /// A predefined power scheme and the values it holds by default.
    /// </summary>
    public class PowerScheme
    {
        public Guid SchemeGUID = Guid.Empty;
        public List<SubGroup> SubGroups = new List<SubGroup>();
    }

    public class SubGroup
    {
        public Guid SubGroupGUID = Guid.Empty;
        public List<PowerSetting> PowerSettings = new List<PowerSetting>();
    }

    public class PowerSetting
    {
        public Guid PowerSettingGUID = Guid.Empty;
        public int ACValueIndex;
        public int DCValueIndex;
    }
}
