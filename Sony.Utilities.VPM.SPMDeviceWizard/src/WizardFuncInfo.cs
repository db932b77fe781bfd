using System;
using Sony.Utilities.VPM.SPMCommon;

namespace Sony.Utilities.VPM.SPMDeviceWizard
{
    /// <summary>
    /// One page of the wizard: a function's ID and its info from the data access module.
    /// </summary>
    public class WizardFuncInfo
    {
        private int m_FuncID;
        private FunctionInfo m_FuncInfo;

        public WizardFuncInfo(int funcID, FunctionInfo info)
        {
            m_FuncID = funcID;
            m_FuncInfo = info;
        }

        public int FuncID
        {
            get { return m_FuncID; }
        }

        public FunctionInfo FuncInfo
        {
            get { return m_FuncInfo; }
        }
    }
}
