using System.ServiceProcess;

namespace Sony.Utilities.VPM.SPMService
{
    /// <summary>
    /// Hosts the single SPMService instance under the Windows service control manager.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The main entry point for this service application.
        /// </summary>
        static void Main()
        {
            ServiceBase[] ServicesToRun;

            ServicesToRun = new ServiceBase[] 
			{ 
				new SPMService()
			};
            // Blocks until the service stops, so nothing placed after it runs while the service is
            // active.
            ServiceBase.Run(ServicesToRun);

        }
    }
}
