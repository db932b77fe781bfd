using System;
using System.Collections.Generic;

namespace Sony.Utilities.VPM.SPMCommon
{
    /// <summary>
    /// One choice offered for a function: the text shown and the power setting value it stands for.
    /// </summary>
    public class DisplayItem
    {
        public string Label = string.Empty;
        public int Value;
    }

    /// <summary>
    /// One function of the settings document: its name, its group in the list and its choices
    /// under mains (AC) and battery (DC) power, with the power setting it is kept in.
    /// </summary>
    public class FunctionInfo
    {
        public string Name = string.Empty;
        public string Group = string.Empty;
        public Guid SubGroupGUID = Guid.Empty;
        public Guid PowerSettingGUID = Guid.Empty;
        public List<DisplayItem> ACDisplayItems = new List<DisplayItem>();
        public List<DisplayItem> DCDisplayItems = new List<DisplayItem>();
    }

    /// <summary>
    /// A function's current positions among its AC and DC display items.
    /// </summary>
    public class FuncParamIndex
    {
        public int ACIndex;
        public int DCIndex;
    }
}
