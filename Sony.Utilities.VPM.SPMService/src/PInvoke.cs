/*
 * Mirrors Windows access-control enums and structures (access modes, trustee descriptions, object
 * types and security-information flags) with numeric values matching the native API.
 * EXPLICIT_ACCESS embeds a TRUSTEE and takes its permission mask from DirectoryAccessType, so one
 * value carries the who, what and how of a single access-control entry.
 */
using System;
using System.Management;
using System.Management.Instrumentation;
using Sony.Utilities.VPM.SPMDam;

namespace Sony.Utilities.VPM.SPMService
{
    /// <summary>
    /// Members rely on implicit numbering, so GRANT_ACCESS is 1 and DENY_ACCESS is 3; reordering
    /// members would change the values native code receives.
    /// </summary>
    enum ACCESS_MODE : uint
    {
        NOT_USED_ACCESS = 0,
        GRANT_ACCESS,
        SET_ACCESS,
        DENY_ACCESS,
        REVOKE_ACCESS,
        SET_AUDIT_SUCCESS,
        SET_AUDIT_FAILURE
    }

    enum MULTIPLE_TRUSTEE_OPERATION : uint
    {
        NO_MULTIPLE_TRUSTEE = 0,
        TRUSTEE_IS_IMPERSONATE
    }

    /// <summary>
    /// TrusteeForm decides how ptstrName is read: as a SID pointer for TRUSTEE_IS_SID (0) or as a
    /// name string for TRUSTEE_IS_NAME (1).
    /// </summary>
    enum TRUSTEE_FORM : uint
    {
        TRUSTEE_IS_SID,
        TRUSTEE_IS_NAME,
        TRUSTEE_BAD_FORM,
        TRUSTEE_IS_OBJECTS_AND_SID,
        TRUSTEE_IS_OBJECTS_AND_NAME
    }

    enum TRUSTEE_TYPE : uint
    {
        TRUSTEE_IS_UNKNOWN,
        TRUSTEE_IS_USER,
        TRUSTEE_IS_GROUP,
        TRUSTEE_IS_DOMAIN,
        TRUSTEE_IS_ALIAS,
        TRUSTEE_IS_WELL_KNOWN_GROUP,
        TRUSTEE_IS_DELETED,
        TRUSTEE_IS_INVALID,
        TRUSTEE_IS_COMPUTER
    }

    enum SE_OBJECT_TYPE : uint
    {
        SE_UNKNOWN_OBJECT_TYPE,
        SE_FILE_OBJECT,
        SE_SERVICE,
        SE_PRINTER,
        SE_REGISTRY_KEY,
        SE_LMSHARE,
        SE_KERNEL_OBJECT,
        SE_WINDOW_OBJECT,
        SE_DS_OBJECT,
        SE_DS_OBJECT_ALL,
        SE_PROVIDER_DEFINED_OBJECT,
        SE_WMIGUID_OBJECT,
        SE_REGISTRY_WOW64_32KEY
    }

    /// <summary>
    /// These are bit flags meant to be ORed together, e.g. DACL_SECURITY_INFORMATION |
    /// PROTECTED_DACL_SECURITY_INFORMATION gives 0x80000004.
    /// </summary>
    enum SECURITY_INFORMATION : uint
    {
        OWNER_SECURITY_INFORMATION = 0x00000001,
        GROUP_SECURITY_INFORMATION = 0x00000002,
        DACL_SECURITY_INFORMATION = 0x00000004,
        SACL_SECURITY_INFORMATION = 0x00000008,
        PROTECTED_DACL_SECURITY_INFORMATION = 0x80000000,
        PROTECTED_SACL_SECURITY_INFORMATION = 0x40000000,
        UNPROTECTED_DACL_SECURITY_INFORMATION = 0x20000000,
        UNPROTECTED_SACL_SECURITY_INFORMATION = 0x10000000
    }
    /// <summary>
    /// Field order must match the native TRUSTEE layout, since the struct relies on C#'s default
    /// sequential layout.
    /// </summary>
    struct TRUSTEE
    {
        public IntPtr pMultipleTrustee;
        public MULTIPLE_TRUSTEE_OPERATION MultipleTrusteeOperation;
        public TRUSTEE_FORM TrusteeForm;
        public TRUSTEE_TYPE TrusteeType;
        /// <summary>
        /// Raw pointer whose memory the caller owns and must keep valid for the whole native call.
        /// </summary>
        public IntPtr ptstrName;
    }

    struct EXPLICIT_ACCESS
    {
        /// <summary>
        /// The numeric values of DirectoryAccessType are passed directly as the native permission
        /// mask.
        /// </summary>
        public DirectoryAccessType grfAccessPermissions;
        public ACCESS_MODE grfAccessMode;
        /// <summary>
        /// Zero means no inheritance, so the entry applies only to the object itself.
        /// </summary>
        public UInt32 grfInheritance;
        public TRUSTEE Trustee;
    }
}
