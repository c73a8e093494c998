namespace Brarivik.ServiceTool.Properties
{
    using System.Configuration;

    /// <summary>
    /// The user's settings; every one is written at runtime and saved, so all are user-scoped.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings _defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default => _defaultInstance;

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool LogTimeCriticalParts
        {
            get => (bool)this["LogTimeCriticalParts"];
            set => this["LogTimeCriticalParts"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int DHCP_AdapterIndex
        {
            get => (int)this["DHCP_AdapterIndex"];
            set => this["DHCP_AdapterIndex"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("3600")]
        public uint DHCP_PoolLeaseTime
        {
            get => (uint)this["DHCP_PoolLeaseTime"];
            set => this["DHCP_PoolLeaseTime"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool DHCP_LeaseTimePermanent
        {
            get => (bool)this["DHCP_LeaseTimePermanent"];
            set => this["DHCP_LeaseTimePermanent"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("9")]
        public int LanguageId
        {
            get => (int)this["LanguageId"];
            set => this["LanguageId"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool ExpertMode
        {
            get => (bool)this["ExpertMode"];
            set => this["ExpertMode"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool AutoScanAfterStartup
        {
            get => (bool)this["AutoScanAfterStartup"];
            set => this["AutoScanAfterStartup"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool OverrideExistingArgeePrograms
        {
            get => (bool)this["OverrideExistingArgeePrograms"];
            set => this["OverrideExistingArgeePrograms"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("-1")]
        public int CheckWinPcap
        {
            get => (int)this["CheckWinPcap"];
            set => this["CheckWinPcap"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string HiddenColumns
        {
            get => (string)this["HiddenColumns"];
            set => this["HiddenColumns"] = value;
        }
    }
}
