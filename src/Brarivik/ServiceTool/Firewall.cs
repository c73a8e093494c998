using System;
using System.Reflection;
using NetFwTypeLib;

namespace Brarivik.ServiceTool
{
    /// <summary>
    /// The Windows firewall through its COM interfaces. Where no Windows firewall exists, the
    /// COM objects cannot be created and every member throws; the callers catch and log that.
    /// </summary>
    internal static class Firewall
    {
        /// <summary>
        /// True when the firewall of the current profile is on.
        /// </summary>
        public static bool ReturnFirewallState => GetCurrentProfile().FirewallEnabled;

        public static bool ExistsActiveRuleWithName(string ruleName)
        {
            foreach (INetFwAuthorizedApplication application in GetCurrentProfile().AuthorizedApplications)
            {
                if (application.Name == ruleName && application.Enabled)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Lets this program through the firewall of the current profile; false when the rights
        /// to change the firewall are missing.
        /// </summary>
        public static bool AddAppCurFW(string ruleName)
        {
            var application = (INetFwAuthorizedApplication)CreateComObject("HNetCfg.FwAuthorizedApplication");
            application.Name = ruleName;
            application.ProcessImageFileName = Assembly.GetEntryAssembly().Location;
            application.IpVersion = NET_FW_IP_VERSION_.NET_FW_IP_VERSION_ANY;
            application.Scope = NET_FW_SCOPE_.NET_FW_SCOPE_ALL;
            application.Enabled = true;
            try
            {
                GetCurrentProfile().AuthorizedApplications.Add(application);
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
            return true;
        }

        private static INetFwProfile GetCurrentProfile()
        {
            return ((INetFwMgr)CreateComObject("HNetCfg.FwMgr")).LocalPolicy.CurrentProfile;
        }

        private static object CreateComObject(string progId)
        {
            return Activator.CreateInstance(Type.GetTypeFromProgID(progId));
        }
    }
}
