using System;
using System.Collections.Generic;
using System.Xml;
using Sony.Utilities.VPM.SPMCommon;

namespace Sony.Utilities.VPM.SPMDam
{
    /// <summary>
    /// Reads the functions from the settings document and keeps their values in the power schemes
    /// through the power functions. The Panel and the wizard load it by path and type name.
    /// </summary>
    public class DataManager : ISPMDataManager, ISPMViewManager
    {
        /// <summary>
        /// What SUSGetParam loaded, in the settings document's order; a function whose setting the
        /// scheme lacks has no entry.
        /// </summary>
        private Dictionary<Int32, FuncValueInfo> m_CurValueLst = new Dictionary<Int32, FuncValueInfo>();

        public DataManager()
        {
        }

        #region ISPMDataManager

        public bool GetFunctionInfo(Dictionary<Int32, FunctionInfo> funcInfoLst)
        {
            bool bRet = true;
            funcInfoLst.Clear();
            try
            {
                XmlSPMBase xmlBase = XmlSPMBase.Instance;
                if (xmlBase == null)
                {
                    return false;
                }
                string strValue = string.Empty;
                foreach (XmlNode xmlNodeFunc in xmlBase.GetFunctionsNode().SelectNodes("Function"))
                {
                    FunctionInfo funcInfo = new FunctionInfo();
                    xmlBase.GetAttributeValue(xmlNodeFunc, "ID", ref strValue);
                    Int32 funcID = int.Parse(strValue);
                    xmlBase.GetAttributeValue(xmlNodeFunc, "Name", ref funcInfo.Name);
                    xmlBase.GetAttributeValue(xmlNodeFunc, "Group", ref funcInfo.Group);
                    xmlBase.GetAttributeValue(xmlNodeFunc, "SubGroupGUID", ref strValue);
                    funcInfo.SubGroupGUID = new Guid(strValue);
                    xmlBase.GetAttributeValue(xmlNodeFunc, "PowerSettingGUID", ref strValue);
                    funcInfo.PowerSettingGUID = new Guid(strValue);
                    GetDisplayItems(xmlBase, xmlNodeFunc.SelectNodes("AC/Item"), funcInfo.ACDisplayItems);
                    GetDisplayItems(xmlBase, xmlNodeFunc.SelectNodes("DC/Item"), funcInfo.DCDisplayItems);
                    funcInfoLst[funcID] = funcInfo;
                }
            }
            catch (Exception)
            {
                bRet = false;
            }
            return bRet;
        }

        public bool GetParameter(ref Guid schemeGuid, Dictionary<Int32, FuncParamIndex> funcParamLst)
        {
            funcParamLst.Clear();
            Dictionary<Int32, FunctionInfo> funcInfoLst = new Dictionary<Int32, FunctionInfo>();
            if (!GetFunctionInfo(funcInfoLst))
            {
                return false;
            }
            foreach (KeyValuePair<Int32, FunctionInfo> func in funcInfoLst)
            {
                uint acValue, dcValue;
                if (ReadValue(ref schemeGuid, func.Value, out acValue, out dcValue))
                {
                    FuncParamIndex paramIndex = new FuncParamIndex();
                    paramIndex.ACIndex = func.Value.ACDisplayItems.FindIndex(delegate(DisplayItem item) { return item.Value == acValue; });
                    paramIndex.DCIndex = func.Value.DCDisplayItems.FindIndex(delegate(DisplayItem item) { return item.Value == dcValue; });
                    funcParamLst.Add(func.Key, paramIndex);
                }
            }
            return true;
        }

        /// <summary>
        /// A position outside a function's display items leaves that value as it is.
        /// </summary>
        public bool SetParameter(ref Guid schemeGuid, Dictionary<Int32, FuncParamIndex> funcParamLst)
        {
            bool bRet = true;
            Dictionary<Int32, FunctionInfo> funcInfoLst = new Dictionary<Int32, FunctionInfo>();
            if (!GetFunctionInfo(funcInfoLst))
            {
                return false;
            }
            foreach (KeyValuePair<Int32, FuncParamIndex> param in funcParamLst)
            {
                if (!funcInfoLst.ContainsKey(param.Key))
                {
                    continue;
                }
                FunctionInfo funcInfo = funcInfoLst[param.Key];
                Guid subGroupGuid = funcInfo.SubGroupGUID;
                Guid settingGuid = funcInfo.PowerSettingGUID;
                if (param.Value.ACIndex >= 0 && param.Value.ACIndex < funcInfo.ACDisplayItems.Count &&
                    PowerAPIs.PowerWriteACValueIndex(IntPtr.Zero, ref schemeGuid, ref subGroupGuid, ref settingGuid,
                        (uint)funcInfo.ACDisplayItems[param.Value.ACIndex].Value) != (uint)ERROR_CODE.ERROR_SUCCESS)
                {
                    bRet = false;
                }
                if (param.Value.DCIndex >= 0 && param.Value.DCIndex < funcInfo.DCDisplayItems.Count &&
                    PowerAPIs.PowerWriteDCValueIndex(IntPtr.Zero, ref schemeGuid, ref subGroupGuid, ref settingGuid,
                        (uint)funcInfo.DCDisplayItems[param.Value.DCIndex].Value) != (uint)ERROR_CODE.ERROR_SUCCESS)
                {
                    bRet = false;
                }
            }
            return bRet;
        }

        public bool ResetDefault()
        {
            List<PowerScheme> listPowerScheme = new List<PowerScheme>();
            bool bRet = new SpecScheme().GetSpecScheme(listPowerScheme);
            foreach (PowerScheme powerScheme in listPowerScheme)
            {
                Guid schemeGuid = powerScheme.SchemeGUID;
                foreach (SubGroup subGroup in powerScheme.SubGroups)
                {
                    Guid subGroupGuid = subGroup.SubGroupGUID;
                    foreach (PowerSetting powerSetting in subGroup.PowerSettings)
                    {
                        Guid settingGuid = powerSetting.PowerSettingGUID;
                        if (PowerAPIs.PowerWriteACValueIndex(IntPtr.Zero, ref schemeGuid, ref subGroupGuid, ref settingGuid,
                                (uint)powerSetting.ACValueIndex) != (uint)ERROR_CODE.ERROR_SUCCESS ||
                            PowerAPIs.PowerWriteDCValueIndex(IntPtr.Zero, ref schemeGuid, ref subGroupGuid, ref settingGuid,
                                (uint)powerSetting.DCValueIndex) != (uint)ERROR_CODE.ERROR_SUCCESS)
                        {
                            bRet = false;
                        }
                    }
                }
            }
            return bRet;
        }

        #endregion

        #region ISPMViewManager

        public Int32 GetFuncCount()
        {
            Dictionary<Int32, FunctionInfo> funcInfoLst = new Dictionary<Int32, FunctionInfo>();
            GetFunctionInfo(funcInfoLst);
            return funcInfoLst.Count;
        }

        public bool SUSGetParam(ref Guid schemeGuid)
        {
            m_CurValueLst.Clear();
            Dictionary<Int32, FunctionInfo> funcInfoLst = new Dictionary<Int32, FunctionInfo>();
            if (!GetFunctionInfo(funcInfoLst))
            {
                return false;
            }
            Int32 funcIndex = 0;
            foreach (KeyValuePair<Int32, FunctionInfo> func in funcInfoLst)
            {
                uint acValue, dcValue;
                if (ReadValue(ref schemeGuid, func.Value, out acValue, out dcValue))
                {
                    FuncValueInfo valueInfo = new FuncValueInfo();
                    valueInfo.funcID = func.Key;
                    valueInfo.acValue = (int)acValue;
                    valueInfo.dcValue = (int)dcValue;
                    m_CurValueLst.Add(funcIndex, valueInfo);
                }
                funcIndex++;
            }
            return m_CurValueLst.Count > 0;
        }

        /// <summary>
        /// funcIndex counts the functions in the settings document's order; false for one the last
        /// SUSGetParam did not load.
        /// </summary>
        public bool GetFuncCurValue(Int32 funcIndex, ref FuncValueInfo funcLabelInfo)
        {
            if (!m_CurValueLst.ContainsKey(funcIndex))
            {
                return false;
            }
            funcLabelInfo = m_CurValueLst[funcIndex];
            return true;
        }

        #endregion

        private void GetDisplayItems(XmlSPMBase xmlBase, XmlNodeList xmlNodeItems, List<DisplayItem> displayItems)
        {
            string strValue = string.Empty;
            foreach (XmlNode xmlNodeItem in xmlNodeItems)
            {
                DisplayItem item = new DisplayItem();
                xmlBase.GetAttributeValue(xmlNodeItem, "Label", ref item.Label);
                xmlBase.GetAttributeValue(xmlNodeItem, "Value", ref strValue);
                item.Value = int.Parse(strValue);
                displayItems.Add(item);
            }
        }

        private bool ReadValue(ref Guid schemeGuid, FunctionInfo funcInfo, out uint acValue, out uint dcValue)
        {
            Guid subGroupGuid = funcInfo.SubGroupGUID;
            Guid settingGuid = funcInfo.PowerSettingGUID;
            dcValue = 0;
            return PowerAPIs.PowerReadACValueIndex(IntPtr.Zero, ref schemeGuid, ref subGroupGuid, ref settingGuid,
                       out acValue) == (uint)ERROR_CODE.ERROR_SUCCESS &&
                   PowerAPIs.PowerReadDCValueIndex(IntPtr.Zero, ref schemeGuid, ref subGroupGuid, ref settingGuid,
                       out dcValue) == (uint)ERROR_CODE.ERROR_SUCCESS;
        }
    }
}
