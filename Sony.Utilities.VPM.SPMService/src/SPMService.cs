using System;
using System.ServiceModel;
using System.ServiceProcess;

namespace Sony.Utilities.VPM.SPMService
{
    /// <summary>
    /// The Windows service: offers IDeviceOperation over WCF while it runs. The binding and the
    /// address are in the service's App.config.
    /// </summary>
    public class SPMService : ServiceBase
    {
        private ServiceHost m_ServiceHost;

        public SPMService()
        {
            this.ServiceName = "SPMService";
        }

        protected override void OnStart(string[] args)
        {
            m_ServiceHost = new ServiceHost(typeof(DeviceOperation));
            m_ServiceHost.Open();
        }

        protected override void OnStop()
        {
            if (m_ServiceHost != null)
            {
                m_ServiceHost.Close();
                m_ServiceHost = null;
            }
        }
    }
}
