/*
 * Looks up localized strings by ID in the assembly's embedded StringTable resource. A lookup
 * exception yields an empty string; a missing ID yields ResourceManager's null.
 */
using System;
using System.Text;
using System.Resources;
using System.Windows.Forms;
using System.Reflection;
namespace Sony.Utilities.VPM.SPMPanel
{
    internal class StringTable
    {
        private const string RESOURCE_NAME = "Sony.Utilities.VPM.SPMPanel.StringTable";

        /// <summary>
        /// Static, so each StringTable construction replaces the manager shared by all instances.
        /// </summary>
        private static ResourceManager m_ResourceManager = null;

        public StringTable()
        {
            //ensure the resource has been bound.               
            m_ResourceManager = new ResourceManager(RESOURCE_NAME, Assembly.GetExecutingAssembly());
        }
        public string GetString(string stringID)
        {
            string result=string.Empty;
            try
            {
            result=m_ResourceManager.GetString(stringID);
            }
            catch (Exception)//ResourceManager will throw exception in some OS language
            {
            }
            return result;
        }
    }
}
