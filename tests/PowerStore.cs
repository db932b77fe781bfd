using System;
using System.Collections.Generic;
using System.IO;
using Sony.Utilities.VPM.SPMCommon;
using Xunit;

// The stand-ins keep their state in files named by process-wide environment variables.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Sony.Utilities.VPM.Tests
{
    /// <summary>
    /// Gives each test a fresh power scheme store, seeded from stubs/ on first use.
    /// </summary>
    public class PowerStore : IDisposable
    {
        public static readonly Guid PowerSaver = new Guid("a1841308-3541-4fab-bc81-f71556f20b4a");
        public readonly string StorePath = Path.GetTempFileName();

        public PowerStore()
        {
            File.Delete(StorePath);
            Environment.SetEnvironmentVariable("SPM_POWER_STORE", StorePath);
        }

        /// <summary>
        /// As DataIO and the Panel's Reset load it: by path and type name.
        /// </summary>
        protected static ISPMDataManager LoadDataManager()
        {
            return Activator.CreateInstanceFrom(CommonPath.SPMDamPath, "Sony.Utilities.VPM.SPMDam.DataManager").Unwrap() as ISPMDataManager;
        }

        protected static Dictionary<int, FuncParamIndex> ReadPowerSaver()
        {
            Guid scheme = PowerSaver;
            Dictionary<int, FuncParamIndex> param = new Dictionary<int, FuncParamIndex>();
            Assert.True(LoadDataManager().GetParameter(ref scheme, param));
            return param;
        }

        public virtual void Dispose()
        {
            File.Delete(StorePath);
        }
    }
}
