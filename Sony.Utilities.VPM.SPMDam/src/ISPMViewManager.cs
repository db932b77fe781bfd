/*
 * Declares a dual COM interface with a fixed GUID that reports a function count, fills a scheme
 * GUID by reference and reads per-index AC/DC value records.
 */
using System;
using System.Runtime.InteropServices;

namespace Sony.Utilities.VPM.SPMDam
{
    public struct FuncValueInfo
    {
        public int funcID;
        public int acValue;
        public int dcValue;
    }
    [Guid("8D6FBED8-A767-4b0e-B53E-520E6B602003")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ISPMViewManager
    {
        Int32 GetFuncCount();
        bool SUSGetParam(ref System.Guid schemeGuid);
        bool GetFuncCurValue(Int32 funcIndex, ref FuncValueInfo funcLabelInfo);
    }
}
