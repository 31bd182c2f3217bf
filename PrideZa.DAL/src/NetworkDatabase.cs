/*
 * Sets out the common shape of a server-backed password store: every account, group and template
 * operation, plus creating, clearing, removing, importing and password changes, is abstract and
 * left to a subclass. This base holds only the connection credentials and a logger. ReadDatabase
 * fulfils IReadOnlyDatabase, so a network store can also serve as an import source in the same way
 * as the XML parser.
 */
using System.Collections.Generic;
using PrideZa.Core;
using static PrideZa.Core.Constants;

namespace PrideZa.DAL
{
    public abstract class NetworkDatabase : IDbProvider, IReadOnlyDatabase
    {
        public abstract IEncryptionService Encryption { get; }
        public abstract DatabaseType DatabaseType { get; }
        public abstract string FormattedName { get; }
        public abstract bool IsConnected { get; }
        public abstract bool CanAttemptConnection { get; }
        public abstract string ConnectionString { get; }
        public abstract string FileName { get; set; }
        public NetworkDbCredentials Credentials { get; set; }
        /// <summary>
        /// Starts as a NullLogger; subclasses may replace it, since it is protected and not
        /// readonly.
        /// </summary>
        protected ILogProvider _logger;

        protected NetworkDatabase()
        {
            _logger = new NullLogger();
            Credentials = new NetworkDbCredentials();
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the logger is set and the default
        /// credentials are then replaced by the given object as passed, null included.
        /// </summary>
        protected NetworkDatabase(NetworkDbCredentials credentials)
            : this()
        {
            Credentials = credentials;
        }

        public abstract bool CheckPassword();
        
        /// <summary>
        /// The bulk add methods take their own logger for each call instead of using _logger.
        /// </summary>
        public abstract void AddAccounts(IEnumerable<IAccount> accounts, ILogProvider logger);
        public abstract void EditAccount(IAccount account);
        public abstract void DeleteAccount(string accountId);
        public abstract void DeleteAccounts(IEnumerable<string> accountIds);
        public abstract List<IAccount> GetAccounts();
        public abstract IAccount GetAccountByID(string accountId);

        public abstract void AddGroups(IEnumerable<IGroup> groups, ILogProvider logger);
        public abstract void EditGroup(IGroup group);
        public abstract void DeleteGroup(IGroup group);
        public abstract void DeleteGroups(IEnumerable<string> groupIds);
        public abstract List<IGroup> GetGroups();
        public abstract IGroup GetGroupByID(string groupId);

        public abstract void AddTemplates(IEnumerable<ITemplate> templates, ILogProvider logger);
        public abstract void EditTemplate(ITemplate template);
        public abstract void DeleteTemplate(string templateId);
        public abstract List<ITemplate> GetTemplates();
        public abstract List<ITemplate> GetTemplatesByName(string templateName);
        public abstract ITemplate GetTemplateByID(string templateId);
        /// <summary>
        /// Returns a pair whose key holds the child groups and whose value holds the child accounts
        /// of the given parent ID.
        /// </summary>
        public abstract KeyValuePair<IEnumerable<IGroup>, IEnumerable<IAccount>> GetItemsByParent(string parentId);
        
        public abstract void CreateDatabase();
        public abstract void ClearDatabase();
        public abstract void RemoveDatabase();
        public abstract void ImportDatabase(DatabaseContents contents, ILogProvider logger);
        public abstract void ChangePassword(string newPassword);
        public abstract DatabaseContents ReadDatabase();
    }
}
