using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using Xunit;

namespace Sony.Utilities.VPM.Tests
{
    /// <summary>
    /// The service's contract as a client sees it: same name and namespace.
    /// </summary>
    [ServiceContract(Namespace = "http://Sony.Utilities.VPM.SPMService", Name = "IDeviceOperation")]
    public interface IDeviceOperationClient
    {
        [OperationContract]
        bool EnableDeviceClass(Guid guidClass, bool devEnable);
        [OperationContract]
        bool EnableDeviceClassGeneral(Guid guidClass, bool devEnable);
        [OperationContract]
        bool EnableDevice(string deviceId, bool devEnable);
        [OperationContract]
        bool EnableDeviceGeneral(string deviceId, bool devEnable);
        [OperationContract]
        bool ScanDevList();
    }

    /// <summary>
    /// SPMService started under mono-service, the service host, on a device table of its own;
    /// stopped as the host stops it (SIGTERM).
    /// </summary>
    public class ServiceFixture : IDisposable
    {
        public readonly string DeviceStore = Path.GetTempFileName();
        private readonly Process m_Service;
        public readonly IDeviceOperationClient Client;

        public ServiceFixture()
        {
            string outDir = Path.GetDirectoryName(typeof(ServiceFixture).Assembly.Location);
            File.Delete(DeviceStore);
            ProcessStartInfo start = new ProcessStartInfo("mono-service", "--no-daemon -l:" + DeviceStore + ".lock SPMService.exe");
            start.WorkingDirectory = outDir;
            start.UseShellExecute = false;
            start.EnvironmentVariables["SPM_DEVICE_STORE"] = DeviceStore;
            m_Service = Process.Start(start);
            Client = new ChannelFactory<IDeviceOperationClient>(new BasicHttpBinding(),
                "http://localhost:8733/SPMService/DeviceOperation").CreateChannel();
            for (int tries = 0; ; tries++)
            {
                try
                {
                    Client.ScanDevList();
                    break;
                }
                catch (CommunicationException) when (tries < 100)
                {
                    Thread.Sleep(200);
                }
            }
        }

        public void Dispose()
        {
            Process.Start("kill", "-TERM " + m_Service.Id).WaitForExit();
            m_Service.WaitForExit(10000);
            File.Delete(DeviceStore);
        }
    }

    public class ServiceTests : IClassFixture<ServiceFixture>
    {
        private static readonly Guid CDROM = new Guid("4d36e965-e325-11ce-bfc1-08002be10318");
        private static readonly Guid MODEM = new Guid("4d36e96d-e325-11ce-bfc1-08002be10318");
        private static readonly Guid SDHOST = new Guid("a0a588a4-c46f-4b37-b7ea-c82fe89870c6");
        private const string CARD_READER = @"PCI\VEN_104C&DEV_803B&SUBSYS_9025104D&REV_00\4&1F1DE2D1&0&0CF0";
        private const string OTHER_CARD_READER = @"PCI\VEN_104C&DEV_803C&SUBSYS_9025104D&REV_00\4&1F1DE2D1&0&0DF0";
        private readonly ServiceFixture m_Service;

        public ServiceTests(ServiceFixture service)
        {
            m_Service = service;
        }

        /// <summary>
        /// A device's line in the table: enabled, then enabled in the current hardware profile.
        /// </summary>
        private string State(string deviceId)
        {
            return File.ReadAllLines(m_Service.DeviceStore).Single(line => line.Contains(" " + deviceId + " ")).Substring(37 + deviceId.Length + 1);
        }

        private string ClassStates(Guid guidClass)
        {
            return string.Join(",", File.ReadAllLines(m_Service.DeviceStore).Where(line => line.StartsWith(guidClass.ToString()))
                .Select(line => line.Substring(line.Length - 3)));
        }

        [Fact]
        public void EnableDeviceClassChangesTheClassInTheCurrentProfile()
        {
            Assert.True(m_Service.Client.EnableDeviceClass(CDROM, false));
            Assert.Equal("1 0", ClassStates(CDROM));
            Assert.True(m_Service.Client.EnableDeviceClass(CDROM, true));
            Assert.Equal("1 1", ClassStates(CDROM));
        }

        [Fact]
        public void GeneralFormsChangeDevicesGlobally()
        {
            Assert.True(m_Service.Client.EnableDeviceClassGeneral(MODEM, false));
            Assert.Equal("0 1", ClassStates(MODEM));
            Assert.True(m_Service.Client.EnableDeviceClassGeneral(MODEM, true));

            Assert.True(m_Service.Client.EnableDeviceGeneral(CARD_READER.ToLowerInvariant(), false));
            Assert.Equal("0 1,1 1", ClassStates(SDHOST));
            Assert.True(m_Service.Client.EnableDeviceGeneral(CARD_READER, true));
            Assert.Equal("1 1,1 1", ClassStates(SDHOST));
        }

        [Fact]
        public void EnableDeviceChangesOnlyThatDevice()
        {
            Assert.True(m_Service.Client.EnableDevice(CARD_READER, false));
            Assert.Equal("1 0", State(CARD_READER));
            Assert.Equal("1 1", State(OTHER_CARD_READER));
            Assert.True(m_Service.Client.EnableDevice(CARD_READER, true));
            Assert.Equal("1 1", State(CARD_READER));
        }

        [Fact]
        public void ScanDevListPicksUpAnAddedDevice()
        {
            const string added = @"USB\VID_054C&PID_02A5\5&3A1B2C&0&1";
            File.AppendAllText(m_Service.DeviceStore, Guid.NewGuid() + " " + added + " 1 1\n");
            Assert.False(m_Service.Client.EnableDevice(added, false));

            Assert.True(m_Service.Client.ScanDevList());
            Assert.True(m_Service.Client.EnableDevice(added, false));
            Assert.Equal("1 0", State(added));
        }

        [Fact]
        public void UnknownClassOrDeviceAnswersFalse()
        {
            Assert.False(m_Service.Client.EnableDeviceClass(Guid.NewGuid(), false));
            Assert.False(m_Service.Client.EnableDeviceClassGeneral(Guid.NewGuid(), true));
            Assert.False(m_Service.Client.EnableDevice(@"PCI\NO_SUCH_DEVICE\0", false));
            Assert.False(m_Service.Client.EnableDeviceGeneral(string.Empty, true));
        }
    }
}
