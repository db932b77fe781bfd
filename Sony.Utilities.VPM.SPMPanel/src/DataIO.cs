/*
 * Holds function metadata and per-function AC/DC parameter indexes fetched from a data manager
 * that is loaded by reflection from a separate assembly path. Intial must run first: it fills both
 * dictionaries, returns the function IDs and sets m_bInitialized. ReadScheme and WriteScheme do
 * nothing until then. The Get and Set methods read and edit the cached indexes, and changes reach
 * the data manager only through WriteScheme.
 */
using System;
using System.Collections.Generic;
using Sony.Utilities.VPM.SPMCommon;

namespace Sony.Utilities.VPM.SPMPanel
{
    internal class DataIO
    {
        
        private bool m_bInitialized = false;
        private ISPMDataManager m_DamModle;
        private Dictionary<Int32, FunctionInfo> m_FuncInfoLst = new Dictionary<Int32, FunctionInfo>();
        private Dictionary<Int32, FuncParamIndex> m_FuncParamLst = new Dictionary<Int32, FuncParamIndex>();
 
        public DataIO()
        {
            try
            {
                // If loading fails, or the created object does not implement ISPMDataManager,
                // m_DamModle stays null and Intial later reports no data.
                m_DamModle = Activator.CreateInstanceFrom(CommonPath.SPMDamPath, "Sony.Utilities.VPM.SPMDam.DataManager").Unwrap() as ISPMDataManager;
            }
            catch (Exception)
            {
                
            }

        }
        /// <summary>
        /// Returns null when no data manager was loaded. Otherwise it returns the parameter
        /// dictionary's keys in its enumeration order.
        /// </summary>
        public Int32[] Intial( ref Guid guid)
        {
            Int32[] arrFunID=null;
            if (m_DamModle != null)
            {
                m_DamModle.GetFunctionInfo(m_FuncInfoLst);
                m_DamModle.GetParameter(ref guid, m_FuncParamLst);
                arrFunID = new Int32[m_FuncParamLst.Count];
                m_FuncParamLst.Keys.CopyTo(arrFunID, 0);
                m_bInitialized = true;
            }
            else
            {
                m_bInitialized = false;
            }
            return arrFunID;
        }



        public FunctionInfo GetFuncInfo(Int32 funID)
        {
            if (m_FuncInfoLst.ContainsKey(funID))
            {
                return m_FuncInfoLst[funID];
            }
            return null;
        }

        public void ReadScheme(ref Guid schemeGuid)
        {
            if (m_bInitialized)
            {
                // Refills the cached indexes from the scheme identified by the GUID.
                m_DamModle.GetParameter(ref schemeGuid, m_FuncParamLst);
            }
 
        }
        public void WriteScheme(ref Guid schemeGuid)
        {
            if (m_bInitialized)
            {
                m_DamModle.SetParameter(ref schemeGuid, m_FuncParamLst);
            }
        }
        /// <summary>
        /// The list is cleared and set to [AC, DC] only for a known ID; an unknown ID leaves it
        /// untouched and returns false.
        /// </summary>
        public bool GetFuncParamIndex(Int32 funID, List<Int32> idxLst)
        {
            bool result = false;
            if (m_FuncParamLst.ContainsKey(funID))
            {
                idxLst.Clear();
                idxLst.Add(m_FuncParamLst[funID].ACIndex);
                idxLst.Add(m_FuncParamLst[funID].DCIndex);
                result = true;
            }
            return result;

        }
        public bool GetFuncParamIndex(Int32 funID, ref Int32 acIndex, ref Int32 dcIndex)
        {
            bool result = false;
            if (m_FuncParamLst.ContainsKey(funID))
            {
                acIndex = m_FuncParamLst[funID].ACIndex;
                dcIndex = m_FuncParamLst[funID].DCIndex;
                result = true;
            }
            return result;
        }
        /// <summary>
        /// Unknown IDs are ignored. FuncParamIndex must be a reference type for these assignments
        /// to compile, so the edit changes the cached object in place.
        /// </summary>
        public void SetFuncParamIndex(Int32 funID, Int32 acIndex, Int32 dcIndex)
        {
            if (m_FuncParamLst.ContainsKey(funID))
            {
                m_FuncParamLst[funID].ACIndex = acIndex;
                m_FuncParamLst[funID].DCIndex = dcIndex;
            }

        }
    }
}
