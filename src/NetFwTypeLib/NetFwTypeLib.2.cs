#pragma warning disable CS1591

namespace NetFwTypeLib {
    
    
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
    
    [System.Runtime.InteropServices.TypeIdentifierAttribute("58fbcf7c-e7a9-467c-80b3-fc65e8fcca08", "NetFwTypeLib.NET_FW_SCOPE_")]
    public enum NET_FW_SCOPE_ {
        
        NET_FW_SCOPE_ALL = 0,
        
        NET_FW_SCOPE_LOCAL_SUBNET = 1,
        
        NET_FW_SCOPE_CUSTOM = 2,
        
        NET_FW_SCOPE_MAX = 3,
    }
}
