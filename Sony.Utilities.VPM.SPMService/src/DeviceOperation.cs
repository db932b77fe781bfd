using System;
using System.Runtime.InteropServices;

namespace Sony.Utilities.VPM.SPMService
{
    /// <summary>
    /// Enables and disables devices through SetupAPI: the ...General forms for every hardware
    /// profile, the others for the current one.
    /// </summary>
    class DeviceOperation : IDeviceOperation
    {
        public bool EnableDeviceClass(Guid guidClass, Boolean devEnable)
        {
            return ChangeClass(guidClass, devEnable, SetupAPI.DICS_FLAG_CONFIGSPECIFIC);
        }

        public bool EnableDeviceClassGeneral(Guid guidClass, Boolean devEnable)
        {
            return ChangeClass(guidClass, devEnable, SetupAPI.DICS_FLAG_GLOBAL);
        }

        public bool EnableDevice(string deviceId, Boolean devEnable)
        {
            return ChangeDevice(deviceId, devEnable, SetupAPI.DICS_FLAG_CONFIGSPECIFIC);
        }

        public bool EnableDeviceGeneral(string deviceId, Boolean devEnable)
        {
            return ChangeDevice(deviceId, devEnable, SetupAPI.DICS_FLAG_GLOBAL);
        }

        /// <summary>
        /// Re-enumerates the device tree from its root.
        /// </summary>
        public bool ScanDevList()
        {
            try
            {
                uint devInst;
                return SetupAPI.CM_Locate_DevNode(out devInst, null, SetupAPI.CM_LOCATE_DEVNODE_NORMAL) == SetupAPI.CR_SUCCESS &&
                       SetupAPI.CM_Reenumerate_DevNode(devInst, SetupAPI.CM_REENUMERATE_NORMAL) == SetupAPI.CR_SUCCESS;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Changes every present device of the setup class; false when there is none or a change
        /// fails.
        /// </summary>
        private bool ChangeClass(Guid guidClass, bool devEnable, uint scope)
        {
            IntPtr devInfoSet = SetupAPI.INVALID_HANDLE_VALUE;
            try
            {
                devInfoSet = SetupAPI.SetupDiGetClassDevs(ref guidClass, null, IntPtr.Zero, SetupAPI.DIGCF_PRESENT);
                if (devInfoSet == SetupAPI.INVALID_HANDLE_VALUE)
                {
                    return false;
                }
                bool bRet = false;
                SetupAPI.SP_DEVINFO_DATA devInfoData = NewDevInfoData();
                for (uint index = 0; SetupAPI.SetupDiEnumDeviceInfo(devInfoSet, index, ref devInfoData); index++)
                {
                    if (!ChangeState(devInfoSet, ref devInfoData, devEnable, scope))
                    {
                        return false;
                    }
                    bRet = true;
                }
                return bRet;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (devInfoSet != SetupAPI.INVALID_HANDLE_VALUE)
                {
                    SetupAPI.SetupDiDestroyDeviceInfoList(devInfoSet);
                }
            }
        }

        /// <summary>
        /// Changes the one device with this instance ID; false when there is none or the change
        /// fails.
        /// </summary>
        private bool ChangeDevice(string deviceId, bool devEnable, uint scope)
        {
            IntPtr devInfoSet = SetupAPI.INVALID_HANDLE_VALUE;
            try
            {
                devInfoSet = SetupAPI.SetupDiCreateDeviceInfoList(IntPtr.Zero, IntPtr.Zero);
                if (devInfoSet == SetupAPI.INVALID_HANDLE_VALUE)
                {
                    return false;
                }
                SetupAPI.SP_DEVINFO_DATA devInfoData = NewDevInfoData();
                return SetupAPI.SetupDiOpenDeviceInfo(devInfoSet, deviceId, IntPtr.Zero, 0, ref devInfoData) &&
                       ChangeState(devInfoSet, ref devInfoData, devEnable, scope);
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (devInfoSet != SetupAPI.INVALID_HANDLE_VALUE)
                {
                    SetupAPI.SetupDiDestroyDeviceInfoList(devInfoSet);
                }
            }
        }

        private static SetupAPI.SP_DEVINFO_DATA NewDevInfoData()
        {
            SetupAPI.SP_DEVINFO_DATA devInfoData = new SetupAPI.SP_DEVINFO_DATA();
            devInfoData.cbSize = (uint)Marshal.SizeOf(typeof(SetupAPI.SP_DEVINFO_DATA));
            return devInfoData;
        }

        /// <summary>
        /// DIF_PROPERTYCHANGE with DICS_ENABLE or DICS_DISABLE in the given scope; HwProfile 0 is
        /// the current hardware profile.
        /// </summary>
        private static bool ChangeState(IntPtr devInfoSet, ref SetupAPI.SP_DEVINFO_DATA devInfoData, bool devEnable, uint scope)
        {
            SetupAPI.SP_PROPCHANGE_PARAMS propChange = new SetupAPI.SP_PROPCHANGE_PARAMS();
            propChange.ClassInstallHeader.cbSize = (uint)Marshal.SizeOf(typeof(SetupAPI.SP_CLASSINSTALL_HEADER));
            propChange.ClassInstallHeader.InstallFunction = SetupAPI.DIF_PROPERTYCHANGE;
            propChange.StateChange = devEnable ? SetupAPI.DICS_ENABLE : SetupAPI.DICS_DISABLE;
            propChange.Scope = scope;
            propChange.HwProfile = 0;
            return SetupAPI.SetupDiSetClassInstallParams(devInfoSet, ref devInfoData, ref propChange,
                       Marshal.SizeOf(typeof(SetupAPI.SP_PROPCHANGE_PARAMS))) &&
                   SetupAPI.SetupDiCallClassInstaller(SetupAPI.DIF_PROPERTYCHANGE, devInfoSet, ref devInfoData);
        }
    }
}
