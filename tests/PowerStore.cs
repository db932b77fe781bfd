using System;
using System.IO;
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
        public static readonly Guid Balanced = new Guid("381b4222-f694-41f0-9685-ff5bb260df2e");
        public readonly string StorePath = Path.GetTempFileName();

        public PowerStore()
        {
            File.Delete(StorePath);
            Environment.SetEnvironmentVariable("SPM_POWER_STORE", StorePath);
        }

        public virtual void Dispose()
        {
            File.Delete(StorePath);
        }
    }
}
