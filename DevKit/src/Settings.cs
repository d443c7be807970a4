/*
 * Wraps the library's persisted settings in upgrade, reset and reload calls that swallow any
 * error.
 */
namespace DevKit
{
    public sealed class Settings
    {
        internal static void MigrateIfNeeded()
        {
            try
            {
                // The flag stays true until an upgrade has run; clearing and saving it makes later
                // starts skip copying settings from the previous version.
                if (Properties.Settings.Default.DevKitSettingsUpgradeRequired)
                {
                    Properties.Settings.Default.Upgrade();
                    Properties.Settings.Default.DevKitSettingsUpgradeRequired = false;
                    Properties.Settings.Default.Save();
                }
            }
            catch
            {
                // ignored
            }
        }

        public static void Reset()
        {
            try
            {
                Properties.Settings.Default.Reset();
            }
            catch
            {
                // ignored
            }
        }

        public static void Reload()
        {
            try
            {
                Properties.Settings.Default.Reload();
            }
            catch
            {
                // ignored
            }
        }
    }
}
