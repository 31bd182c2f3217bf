using System.Configuration;

namespace PrideZa.Properties
{
    /// <summary>
    /// The program's saved settings (per user).
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the one shared instance so it can be read and written from several
        /// threads.
        /// </summary>
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// Opens the database of DatabaseConnectionString at startup.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool AutoOpenOnStartup
        {
            // Values come from the settings store as objects and are cast. A user with no saved
            // value gets the default string converted, so "False" becomes false.
            get { return (bool)this["AutoOpenOnStartup"]; }
            set { this["AutoOpenOnStartup"] = value; }
        }

        /// <summary>
        /// An EncryptionProviders name.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Aes256")]
        public string EncryptionAlgorithm
        {
            get { return (string)this["EncryptionAlgorithm"]; }
            set { this["EncryptionAlgorithm"] = value; }
        }

        /// <summary>
        /// A Constants.DatabaseType name.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("XML")]
        public string DatabaseMode
        {
            get { return (string)this["DatabaseMode"]; }
            set { this["DatabaseMode"] = value; }
        }

        /// <summary>
        /// The database file path.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string DatabaseConnectionString
        {
            // Empty by default, so there is no database path until one is saved.
            get { return (string)this["DatabaseConnectionString"]; }
            set { this["DatabaseConnectionString"] = value; }
        }

        /// <summary>
        /// A culture name.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("en-GB")]
        public string Language
        {
            get { return (string)this["Language"]; }
            set { this["Language"] = value; }
        }

        /// <summary>
        /// True for a user with no saved value.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool FirstRun
        {
            get { return (bool)this["FirstRun"]; }
            set { this["FirstRun"] = value; }
        }
    }
}
