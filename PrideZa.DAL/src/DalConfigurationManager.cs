using PrideZa.Core;

namespace PrideZa.DAL
{
    /// <summary>
    /// Allows logic for the DataAccess Layer to be configured to work with
    /// the BLL or other services.
    /// </summary>
    public static class DalConfigurationManager
    {
        /// <summary>
        /// Backing field for Provider; it stays null until first read, when the getter fills it.
        /// </summary>
        private static IDbProvider _provider;

        /// <summary>
        /// Gets or sets the provider reference used by the data access layer to
        /// access the underlying source.
        /// </summary>
        public static IDbProvider Provider
        {
            get
            {
                // A provider is always returned: if none was configured, a NullDbProvider is
                // created on first access and kept for later calls.
                if (_provider == null)
                {
                    _provider = new NullDbProvider();
                }

                return _provider;
            }

            set { _provider = value; }
        }

        /// <summary>
        /// Configures the DAL configuration with an implementation of the
        /// <see cref="IDalConfiguration"/> interface.
        /// </summary>
        /// <param name="configuration">A type that implements
        /// <see cref="IDalConfiguration"/>.</param>
        public static void Configure(IDalConfiguration configuration)
        {
            // Replaces any existing provider, including the NullDbProvider created lazily by the
            // getter.
            Provider = configuration.Provider;
        }

        /// <summary>
        /// Gets the provider reference used by the data access layer to access the
        /// underlying source.
        /// </summary>
        /// <param name="databasePath">The source identifier of the database to be used.</param>
        /// <param name="databaseType">The type of the underlying data source.</param>
        /// <param name="encryptionAlgorithm">The encryption algorithm to use with the underlying data source (if applicable).</param>
        /// <param name="password">A password to use with the underlying data source (if applicable).</param>
        public static IDbProvider GetProvider(string databasePath, 
            Constants.DatabaseType databaseType, EncryptionProviders encryptionAlgorithm, string password)
        {
            IEncryptionService encryptionService;
            // If building the chosen encryption service throws, the error reaches the caller, so a
            // file meant to be encrypted is never read or written as plain UTF-8.
            switch (encryptionAlgorithm)
            {
                case EncryptionProviders.Aes256:
                    encryptionService = new Aes256EncryptionService();
                    break;
                case EncryptionProviders.None:
                // Unknown enum values are treated like None, so they get no encryption.
                default:
                    encryptionService = new NullEncryptionService();
                    break;
            }

            // The type picks the store; XML and any other type give an XmlProvider.
            IDbProvider provider;
            switch (databaseType)
            {
                case Constants.DatabaseType.SQLite:
                    provider = new SQLiteProvider(databasePath, encryptionService);
                    break;
                case Constants.DatabaseType.Legacy:
                    provider = new LegacyProvider(databasePath);
                    break;
                default:
                    provider = new XmlProvider(databasePath, encryptionService);
                    break;
            }

            // A given password keys the provider, as the phone app's prompt does.
            if (password != null)
            {
                provider.Encryption.EncryptionKey = password;
            }

            return provider;
        }
    }
}
