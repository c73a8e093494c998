#pragma warning disable CS1591

namespace NetFwTypeLib {
    using System.Runtime.InteropServices;

    /// <summary>
    /// The library GUID and full type name let the runtime treat this local copy as the firewall
    /// type library's type, so keep both strings unchanged.
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifierAttribute("58fbcf7c-e7a9-467c-80b3-fc65e8fcca08", "NetFwTypeLib.NET_FW_SCOPE_")]
    public enum NET_FW_SCOPE_ {

        /// <summary>
        /// These numbers cross into COM as plain integers, so renumbering any member changes its
        /// meaning.
        /// </summary>
        NET_FW_SCOPE_ALL = 0,

        NET_FW_SCOPE_LOCAL_SUBNET = 1,

        NET_FW_SCOPE_CUSTOM = 2,

        NET_FW_SCOPE_MAX = 3,
    }

    /// <summary>
    /// The GUID and name tie this enum to the COM firewall type library, and values pass straight
    /// through to it, so numbers must stay unchanged.
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifierAttribute("58fbcf7c-e7a9-467c-80b3-fc65e8fcca08", "NetFwTypeLib.NET_FW_IP_VERSION_")]
    public enum NET_FW_IP_VERSION_ {

        NET_FW_IP_VERSION_V4 = 0,

        NET_FW_IP_VERSION_V6 = 1,

        NET_FW_IP_VERSION_ANY = 2,

        /// <summary>
        /// Upper bound only, not a usable IP version.
        /// </summary>
        NET_FW_IP_VERSION_MAX = 3,
    }

    /// <summary>
    /// This GUID must match the COM interface, or casting the firewall object to it fails.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("174A0DDA-E9F9-449D-993B-21AB667CA456")]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    public interface INetFwProfile {
        
        /// <summary>
        /// Calls dispatch by these IDs, so each must match the COM interface.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(10)]
        INetFwAuthorizedApplications AuthorizedApplications {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            [System.Runtime.InteropServices.DispIdAttribute(10)]
            get;
        }
        
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        bool FirewallEnabled {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(2)]
            get;
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(2)]
            [param: System.Runtime.InteropServices.In()]
            set;
        }
    }
}
