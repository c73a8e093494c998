/*
 * Declares, as embedded COM interop types, the part of the Windows Firewall API needed to let a
 * program through. INetFwMgr.LocalPolicy gives the policy, and its CurrentProfile gives the active
 * profile. A new INetFwAuthorizedApplication, filled in with name, image path, IP version, scope
 * and Enabled, is handed to INetFwAuthorizedApplications.Add. Each interface is matched to the
 * native one by its Guid.
 */
#pragma warning disable CS1591

namespace NetFwTypeLib {
    using System.Runtime.InteropServices;

    /// <summary>
    /// The firewall manager (ProgID HNetCfg.FwMgr); only the local policy is used.
    /// </summary>
    [ComImport]
    [Guid("F7898AF5-CAC4-4632-A2EC-DA06E5111AF2")]
    [TypeIdentifier]
    public interface INetFwMgr {
        /// <summary>
        /// Early-bound calls go by the declared member order as well as by DispId, so members must
        /// not be reordered or inserted unless the native layout is kept.
        /// </summary>
        [DispId(1)]
        INetFwPolicy LocalPolicy {
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }

    [ComImport]
    [Guid("D46D2478-9AC9-4008-9DC7-5563CE5536CC")]
    [TypeIdentifier]
    public interface INetFwPolicy {
        [DispId(1)]
        INetFwProfile CurrentProfile {
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }

    /// <summary>
    /// The applications the current profile lets through.
    /// </summary>
    [ComImport]
    [Guid("644EFD52-CCF9-486C-97A2-39F352570B30")]
    [TypeIdentifier]
    public interface INetFwAuthorizedApplications : System.Collections.IEnumerable {
        [DispId(2)]
        void Add([In, MarshalAs(UnmanagedType.Interface)] INetFwAuthorizedApplication app);
    }

    /// <summary>
    /// One authorized application (ProgID HNetCfg.FwAuthorizedApplication).
    /// </summary>
    [ComImport]
    [Guid("B5E64FFA-C2C5-444E-A301-FB5E00018050")]
    [TypeIdentifier]
    public interface INetFwAuthorizedApplication {
        [DispId(1)]
        string Name { get; set; }

        [DispId(2)]
        string ProcessImageFileName { get; set; }

        [DispId(3)]
        NET_FW_IP_VERSION_ IpVersion { get; set; }

        [DispId(4)]
        NET_FW_SCOPE_ Scope { get; set; }

        [DispId(6)]
        bool Enabled { get; set; }
    }
}
