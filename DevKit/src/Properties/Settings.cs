using System.Configuration;

namespace DevKit.Properties
{
    /// <summary>
    /// DevKit's per-user settings, stored by the .NET settings provider.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>
        /// True until Settings.MigrateIfNeeded has carried over the previous version's values.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool DevKitSettingsUpgradeRequired
        {
            get => (bool)this[nameof(DevKitSettingsUpgradeRequired)];
            set => this[nameof(DevKitSettingsUpgradeRequired)] = value;
        }

        /// <summary>
        /// Off until the user allows it in the EULA window.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool DevKitAllowTracking
        {
            get => (bool)this[nameof(DevKitAllowTracking)];
            set => this[nameof(DevKitAllowTracking)] = value;
        }

        /// <summary>
        /// Empty until SentryIntegration.Setup stores a new GUID.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string DevKitUUID
        {
            get => (string)this[nameof(DevKitUUID)];
            set => this[nameof(DevKitUUID)] = value;
        }

        /// <summary>
        /// The EULA version last agreed to; 0 means none.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int DevKitEULAVersion
        {
            get => (int)this[nameof(DevKitEULAVersion)];
            set => this[nameof(DevKitEULAVersion)] = value;
        }
    }
}
