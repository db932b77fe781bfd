using System;
using System.Xml;

namespace Sony.Utilities.VPM.SPMCommon
{
    /// <summary>
    /// Read access to the settings document (CommonPath.SPMSettingPath).
    /// </summary>
    public class XmlSPMBase
    {
        private XmlDocument m_Document;

        private XmlSPMBase(XmlDocument document)
        {
            m_Document = document;
        }

        /// <summary>
        /// The document as it is on disk now, read anew on each access; null when it can't be read.
        /// </summary>
        public static XmlSPMBase Instance
        {
            get
            {
                try
                {
                    XmlDocument document = new XmlDocument();
                    document.Load(CommonPath.SPMSettingPath);
                    return new XmlSPMBase(document);
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// The node holding one Function node per function.
        /// </summary>
        public XmlNode GetFunctionsNode()
        {
            return m_Document.SelectSingleNode("/SPMSetting/Functions");
        }

        /// <summary>
        /// The node holding one SchemeItem node per predefined scheme.
        /// </summary>
        public XmlNode GetSpecSchemesNode()
        {
            return m_Document.SelectSingleNode("/SPMSetting/SpecSchemes");
        }

        /// <summary>
        /// Returns false, leaving strValue as it is, when the node has no such attribute.
        /// </summary>
        public bool GetAttributeValue(XmlNode xmlNode, string attributeName, ref string strValue)
        {
            XmlAttribute attribute = xmlNode.Attributes[attributeName];
            if (attribute == null)
            {
                return false;
            }
            strValue = attribute.Value;
            return true;
        }
    }
}
