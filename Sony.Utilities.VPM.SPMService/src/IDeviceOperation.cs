/*
 * Declares the WCF service contract that clients call to enable or disable devices, either by
 * device class GUID or by a single device ID, or to rescan the device list. Each operation returns
 * a bool success flag.
 */
using System;
using System.ServiceModel;
using System.Management;
using System.Management.Instrumentation;
using System.ServiceProcess;

namespace Sony.Utilities.VPM.SPMService
{
    /// <summary>
    /// The contract namespace is part of the wire contract, so changing it breaks existing clients.
    /// </summary>
    [ServiceContract(Namespace = "http://Sony.Utilities.VPM.SPMService")]
    interface IDeviceOperation
    {
        [OperationContract]
        bool EnableDeviceClass(Guid guidClass, Boolean devEnable);

        [OperationContract]
        bool EnableDeviceClassGeneral(Guid guidClass, Boolean devEnable);

        [OperationContract]
        bool EnableDevice(string deviceId, Boolean devEnable);

        [OperationContract]
        bool EnableDeviceGeneral(string deviceId, Boolean devEnable);

        [OperationContract]
        bool ScanDevList();
    }
}
