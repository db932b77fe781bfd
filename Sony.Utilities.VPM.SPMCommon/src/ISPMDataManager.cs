using System;
using System.Collections.Generic;

namespace Sony.Utilities.VPM.SPMCommon
{
    /// <summary>
    /// The data access module's contract. The Panel and the wizard create the implementation by
    /// path and type name and call it through this interface only.
    /// </summary>
    public interface ISPMDataManager
    {
        /// <summary>
        /// Clears funcInfoLst and fills it with every function of the settings document, keyed by
        /// function ID.
        /// </summary>
        bool GetFunctionInfo(Dictionary<Int32, FunctionInfo> funcInfoLst);

        /// <summary>
        /// Clears funcParamLst and fills it with each function's mains and battery positions
        /// among its display items for the given scheme.
        /// </summary>
        bool GetParameter(ref Guid schemeGuid, Dictionary<Int32, FuncParamIndex> funcParamLst);

        /// <summary>
        /// Writes the values standing at the given positions to the given scheme.
        /// </summary>
        bool SetParameter(ref Guid schemeGuid, Dictionary<Int32, FuncParamIndex> funcParamLst);

        /// <summary>
        /// Writes the default values of every predefined scheme.
        /// </summary>
        bool ResetDefault();
    }
}
