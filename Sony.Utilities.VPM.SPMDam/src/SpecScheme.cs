/*
 * Builds a list of power schemes from the XML held by the XmlSPMBase singleton, walking
 * SchemeItem, then SubGroup, then PowerSetting nodes. Each level fills the list passed in by its
 * caller and returns false when a node lacks a needed attribute or a lower level fails, but it
 * keeps reading the remaining nodes. Only GetSpecScheme clears its list when an exception reaches
 * it.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Sony.Utilities.VPM.SPMCommon;

namespace  Sony.Utilities.VPM.SPMDam
{
    class SpecScheme
    {
        /// <summary>
        /// The caller's list is cleared first; it then holds only schemes whose GUID and every
        /// subgroup parsed, so a false result can still come with the valid schemes.
        /// </summary>
        public bool GetSpecScheme(List<PowerScheme> listPowerScheme)
        {
            bool bRet = true;
            try
            {
                string strValue = string.Empty;
                listPowerScheme.Clear();

                XmlSPMBase xmlBase = XmlSPMBase.Instance;
                // A null singleton reads nothing and returns true with an empty list.
                if (xmlBase != null)
                {
                    foreach (XmlNode xmlNodeScheme in xmlBase.GetSpecSchemesNode().SelectNodes("SchemeItem"))
                    {
                        PowerScheme powerScheme = new PowerScheme();
                        // GetSubGroup runs only when the GUID attribute was found, and it fills
                        // SubGroups before the GUID text is parsed.
                        if (xmlBase.GetAttributeValue(xmlNodeScheme, "SchemeGUID", ref strValue) &&
                            GetSubGroup(xmlNodeScheme, powerScheme.SubGroups))
                        {
                            // Malformed GUID text throws here, which sends control to the catch
                            // below.
                            powerScheme.SchemeGUID = new Guid(strValue);
                            listPowerScheme.Add(powerScheme);
                        }
                        else
                        {
                            bRet = false;
                        }
                    }
                }
            }
            catch (System.Exception)
            {
                // After an exception the list is emptied, so no partly built list is returned.
                listPowerScheme.Clear();
                bRet = false;
            }
            return bRet;
        }

        /// <summary>
        /// This appends to the given list without clearing it, and it catches its own exceptions,
        /// so subgroups added before a failure stay and GetSpecScheme only sees false.
        /// </summary>
        private bool GetSubGroup(XmlNode xmlNodeScheme, List<SubGroup> listSubGroup)
        {
            bool bRet = true;
            try
            {
                string strValue = string.Empty;
                XmlSPMBase xmlBase = XmlSPMBase.Instance;
                if (xmlBase != null)
                {
                    foreach (XmlNode xmlNodeSubGroup in xmlNodeScheme.SelectNodes("SubGroup"))
                    {
                        strValue = string.Empty;
                        SubGroup subGroup = new SubGroup();
                        if (xmlBase.GetAttributeValue(xmlNodeSubGroup, "SubGroupGUID", ref strValue) &&
                            GetPowerSetting(xmlNodeSubGroup, subGroup.PowerSettings))
                        {
                            subGroup.SubGroupGUID = new Guid(strValue);
                            listSubGroup.Add(subGroup);
                        }
                        else
                        {
                            bRet = false;
                        }
                    }
                }
            }
            catch (System.Exception)
            {
                bRet = false;
            }
            return bRet;
        }

        /// <summary>
        /// A setting needs all three attributes; AC and DC text is parsed with int.Parse, so "3"
        /// becomes 3, while non-numeric text throws and skips the rest of this subgroup.
        /// </summary>
        private bool GetPowerSetting(XmlNode xmlNodeSubGroup, List<PowerSetting> listPowerSetting)
        {
            bool bRet = true;
            try
            {
                string strPowerGuidValue = string.Empty;
                string strACValueIndex = string.Empty;
                string strDCValueIndex = string.Empty;
                XmlSPMBase xmlBase = XmlSPMBase.Instance;
                if (xmlBase != null)
                {
                    foreach (XmlNode xmlNodePowerSetting in xmlNodeSubGroup.SelectNodes("PowerSetting"))
                    {
                        strPowerGuidValue = string.Empty;
                        strACValueIndex = string.Empty;
                        strDCValueIndex = string.Empty;

                        PowerSetting powerSetting = new PowerSetting();
                        if (xmlBase.GetAttributeValue(xmlNodePowerSetting, "PowerSettingGUID", ref strPowerGuidValue) &&
                            xmlBase.GetAttributeValue(xmlNodePowerSetting, "ACValue", ref strACValueIndex) &&
                            xmlBase.GetAttributeValue(xmlNodePowerSetting, "DCValue", ref strDCValueIndex))
                        {
                            powerSetting.PowerSettingGUID = new Guid(strPowerGuidValue);
                            powerSetting.ACValueIndex = int.Parse(strACValueIndex);
                            powerSetting.DCValueIndex = int.Parse(strDCValueIndex);
                            // Adding comes after all three parses, so a failing parse never leaves
                            // a half-filled setting in the list.
                            listPowerSetting.Add(powerSetting);
                        }
                        else
                        {
                            bRet = false;
                        }
                    }
                }
            }
            catch (System.Exception)
            {
                // The false result makes GetSubGroup drop this subgroup.
                bRet = false;
            }
            return bRet;
        }
    }
}
