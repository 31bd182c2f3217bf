/*
 * Builds one configuration object from the saved application settings and hands it to the UI, core
 * and data-access configuration managers, choosing the database provider on the way. When
 * auto-open on startup is off the provider is a NullDbProvider. When it is on, the current DAL
 * provider is reused unless it is the NullDbProvider or reinitialization is forced, in which case
 * a new one is built from the stored connection string, database mode and encryption algorithm.
 * The three managers are configured in turn, and the localization culture is set afterwards from
 * the language read through CoreConfigurationManager.
 */
using System;
using PrideZa.Core;
using PrideZa.DAL;
using System.Windows;

namespace PrideZa
{
    public class WPFConfigurationManager : ICoreConfiguration, IUIConfiguration, IDalConfiguration
    {

        #region PrideZa.Core.ICoreConfiguration Members

        public string LastImportPath
        {
            get;
            set;
        }

        #endregion

        #region PrideZa.IUIConfiguration Members

        public bool FirstRun
        {
            get;
            set;
        }

        public string Language
        {
            get;
            set;
        }

        #endregion

        #region PrideZa.DAL.IDalConfiguration Members

        public IDbProvider Provider
        {
            get;
            set;
        }

        #endregion


        internal static void Configure()
        {
            // Never forces reinitialization, so a real provider that is already set stays in use
            // when auto-open is on.
            Configure(false);
        }

        internal static void Configure(bool forceReinitializeProvider)
        {
            IDbProvider provider = null;
            if (Properties.Settings.Default.AutoOpenOnStartup)
            {
                // If required, update DAL providergetter
                bool isDefaultProvider = DalConfigurationManager.Provider.GetType() == typeof(NullDbProvider);
                // Example: Configure(true) with an open provider still builds a new one from the
                // settings, while Configure(false) keeps it.
                if (!isDefaultProvider && !forceReinitializeProvider)
                {
                    provider = DalConfigurationManager.Provider;
                }
                else
                {
                    // NOTE: if no enum is specified for the database type, assume SQLite PrideZa database
                    EncryptionProviders encryptionAlg;
                    // The parse ignores case; an empty or unknown name throws, is caught, and
                    // leaves encryption at None.
                    try { encryptionAlg = (EncryptionProviders)Enum.Parse(typeof(EncryptionProviders), Properties.Settings.Default.EncryptionAlgorithm, true); }
                    catch { encryptionAlg = EncryptionProviders.None; }

                    Constants.DatabaseType databaseType;
                    // An unreadable database mode falls back to the SQLite PrideZa database.
                    try { databaseType = (Constants.DatabaseType)Enum.Parse(typeof(Constants.DatabaseType), Properties.Settings.Default.DatabaseMode, true); }
                    catch { databaseType = Constants.DatabaseType.SQLite; }

                    provider = DalConfigurationManager.GetProvider(Properties.Settings.Default.DatabaseConnectionString, databaseType, encryptionAlg, null);
                }
            }
            else
            {
                // With auto-open off, the DAL always gets the null provider, even if a real one
                // was set before.
                provider = new NullDbProvider();
            }

            var config = new WPFConfigurationManager()
            {
                Provider = provider,
                FirstRun = Properties.Settings.Default.FirstRun,
                Language = Properties.Settings.Default.Language
            };
            // The same instance serves all three interfaces, so every layer sees one shared
            // Provider, FirstRun and Language.
            UIConfigurationManager.Configure(config);
            CoreConfigurationManager.Configure(config);
            DalConfigurationManager.Configure(config);

            // Runs only after the three Configure calls and takes the language from
            // CoreConfigurationManager rather than from the settings directly.
            WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture = new System.Globalization.CultureInfo(CoreConfigurationManager.Language);
        }
    }
}
