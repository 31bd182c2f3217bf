/*
 * Loads and saves the mobile app's configuration: a Settings.xml file beside the executing
 * assembly, plus values under a current-user registry key. Configure builds an instance through
 * LoadConfiguration and passes it to both the core and DAL configuration managers.
 * LoadConfiguration reads the file through LoadSettings, then either reuses the DAL's active
 * provider or builds an XML provider from the stored path and encryption type. The static
 * _settings collection carries free-form name/value pairs from the last load through to
 * SaveConfiguration, so a save writes only what the most recent load read.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using PrideZa.Core;
using PrideZa.DAL;
using Microsoft.Win32;

namespace PrideZa.Mobile
{
    public class WinMobileConfigurationManager : ICoreConfiguration, IDalConfiguration
    {
        /// <summary>
        /// Shared across every instance. It is replaced by Configure and LoadConfiguration and then
        /// filled by LoadSettings.
        /// </summary>
        private static NameValueCollection _settings = new NameValueCollection();

        public string LastImportPath { get; set; }

        public bool FirstRun { get; set; }

        public string Language { get; set; }

        public IDbProvider Provider { get; set; }

        public class SerializedSettings
        {
            public string DBPath { get; set; }
            public string EncryptionType { get; set; }
            public string Language { get; set; }
        }

        internal static void Configure()
        {
            Configure(false);
        }

        internal static void Configure(bool forceReinitializeProvider)
        {
            _settings = new NameValueCollection();
            WinMobileConfigurationManager config = LoadConfiguration(forceReinitializeProvider);

            CoreConfigurationManager.Configure(config);
            DalConfigurationManager.Configure(config);
        }

        public static WinMobileConfigurationManager LoadConfiguration(bool forceReinitializeProvider)
        {
            _settings = new NameValueCollection();
            SerializedSettings settings = LoadSettings();

            IDbProvider provider = null;
            EncryptionProviders encryptionType;

            // An already-initialised provider is kept unless the caller forces a rebuild. In that
            // case the stored encryption type is never parsed.
            if (DalConfigurationManager.Provider.GetType() != typeof(NullDbProvider)
                && !forceReinitializeProvider)
            {
                provider = DalConfigurationManager.Provider;
            }
            else
            {
                try
                {
                    // Parsing ignores case, so "aes256" gives Aes256. Any value that fails to
                    // parse falls back to Aes256.
                    encryptionType = (EncryptionProviders)Enum.Parse(typeof(EncryptionProviders),
                        settings.EncryptionType, true);
                }
                catch
                {
                    encryptionType = EncryptionProviders.Aes256;
                }

                provider = DalConfigurationManager.GetProvider(settings.DBPath,
                    Constants.DatabaseType.XML,
                    encryptionType,
                    null);
            }

            // FirstRun is true while the provider's database file does not yet exist on disk.
            return new WinMobileConfigurationManager
            {
                Provider = provider,
                FirstRun = !File.Exists(provider.FileName),
                Language = settings.Language,
            };
        }

        private static string GetSettingsFilePath()
        {
            // Settings.xml always sits next to the program rather than in a user folder.
            string location = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            return Path.Combine(location, "Settings.xml");
        }

        public static SerializedSettings LoadSettings()
        {
            string settingsFile = GetSettingsFilePath();
            var settings = new SerializedSettings();

            if (File.Exists(settingsFile))
            {
                // A malformed document or a missing configuration or settings element ends up in
                // the empty catch. Values read before the failure are kept, and the defaults below
                // fill the rest.
                try
                {
                    XDocument doc = XDocument.Load(settingsFile);
                    XElement rootelement = doc.Element("configuration");
                    XElement settingselement = rootelement.Element("settings");
                    var settingslist = settingselement.Elements("setting");
                    foreach (XElement element in settingslist)
                    {
                        string value = element.Attribute("value").Value;
                        // Settings with empty values are skipped, so the next save drops them. A
                        // repeated name adds a second value under the same key instead of
                        // replacing it.
                        if (value.Length > 0)
                            _settings.Add(element.Attribute("name").Value, value);
                    }

                    XElement dblocation = rootelement.Element("DBLocation");
                    XElement encryption = rootelement.Element("Encryption");
                    XElement language = rootelement.Element("Language");

                    if (dblocation != null)
                    {
                        settings.DBPath = dblocation.Value;
                    }

                    if (encryption != null)
                    {
                        settings.EncryptionType = encryption.Value;
                    }

                    if (language != null)
                    {
                        settings.Language = language.Value;
                    }
                }
                catch { }
            }

            // The defaults apply whether the file is missing, unreadable or only partly filled. A
            // file holding only Language "fr-FR" yields PrideZa.lce in My Documents, Aes256, and
            // "fr-FR".
            if (string.IsNullOrEmpty(settings.DBPath))
            {
                settings.DBPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
                    "PrideZa.lce");
            }

            if (string.IsNullOrEmpty(settings.EncryptionType))
            {
                settings.EncryptionType = "Aes256";
            }

            if (string.IsNullOrEmpty(settings.Language))
            {
                settings.Language = "en-GB";
            }

            return settings;
        }

        public static void SaveConfiguration(WinMobileConfigurationManager config)
        {
            var configXml = new XDocument(new XDeclaration("1.0", "UTF-8", "yes"));

            // DBLocation and Encryption come from config's provider. The settings section is
            // appended after these three elements.
            var rootElement = new XElement("configuration",
                new XElement("DBLocation", config.Provider.FileName),
                new XElement("Encryption", config.Provider.Encryption.EncryptionType),
                new XElement("Language", config.Language));
            configXml.Add(rootElement);

            XElement settings = new XElement("settings");
            rootElement.Add(settings);
            for (int i = 0; i < _settings.Count; i++)
            {
                // The comparison is exact and case-sensitive, so only an entry named "Password" is
                // left out of the file.
                if (_settings.GetKey(i) != "Password")
                {
                    settings.Add(new XElement("setting",
                        new XAttribute("name", _settings.GetKey(i)),
                        new XAttribute("value", _settings.Get(i))));
                }
            }

            string file = GetSettingsFilePath();
            configXml.Save(file);

            // The registry DBLocation is taken from the DAL's current provider, not from
            // config.Provider. The version is written with four components.
            RegistryKey key = Registry.CurrentUser.CreateSubKey("PrideZa");
            try
            {
                key.SetValue("DBLocation", DalConfigurationManager.Provider.FileName);
                var iconLocation = Path.Combine(Utils.GetApplicationPath(), "Icons");
                key.SetValue("IconLocation", iconLocation);
                key.SetValue("LCMobileVersion", Constants.GetVersion().ToString(4));
            }
            finally
            {
                // The key is disposed even if one of the SetValue calls throws.
                if (key != null) key.Dispose();
            }
        }
    }
}
