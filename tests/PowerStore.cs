using System;
using System.Collections.Generic;
using System.Drawing;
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

        /// <summary>
        /// The x, from the area's left edge, of the rightmost dark (text) pixel that the screen
        /// shows in an area of it; -1 when there is none.
        /// </summary>
        protected static int RightmostDarkPixel(Rectangle area)
        {
            using (Bitmap shot = new Bitmap(area.Width, area.Height))
            {
                using (Graphics graphics = Graphics.FromImage(shot))
                {
                    graphics.CopyFromScreen(area.Location, Point.Empty, area.Size);
                }
                for (int x = shot.Width - 1; x >= 0; x--)
                {
                    for (int y = 0; y < shot.Height; y++)
                    {
                        if (shot.GetPixel(x, y).GetBrightness() < 0.3f)
                        {
                            return x;
                        }
                    }
                }
            }
            return -1;
        }

        public virtual void Dispose()
        {
            File.Delete(StorePath);
        }
    }
}
