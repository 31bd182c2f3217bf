/*
 * Serves as the shared base for file-backed database providers: subclasses supply every storage
 * operation for accounts, groups and templates, plus creating, clearing, importing, reading and
 * password handling. The concrete helpers here build parent and ID lookups on top of the abstract
 * GetAccounts, GetGroups and GetTemplates, filtering the full lists in memory on each call.
 */
using PrideZa.Core;
using static PrideZa.Core.Constants;
using System.Collections.Generic;
using System.Linq;

namespace PrideZa.DAL
{
    public abstract class FileBasedDatabaseProvider : FileBasedDatabase, IDbProvider, IReadOnlyDatabase
    {
        /// <summary>
        /// Starts as a NullLogger from the constructor, so subclasses can log without a null check
        /// before they assign their own logger.
        /// </summary>
        protected ILogProvider _logger;

        public abstract IEncryptionService Encryption { get; }

        public abstract DatabaseType DatabaseType { get; }

        public abstract string FormattedName { get; }

        public abstract bool IsConnected { get; }

        public abstract bool CanAttemptConnection { get; }

        public abstract string ConnectionString { get; }

        public abstract bool CheckPassword();

        public abstract void AddAccounts(IEnumerable<IAccount> accounts, ILogProvider logger);

        public abstract void EditAccount(IAccount account);

        public abstract void DeleteAccount(string accountId);

        public abstract void DeleteAccounts(IEnumerable<string> accountIds);

        public abstract List<IAccount> GetAccounts();

        public abstract void AddGroups(IEnumerable<IGroup> groups, ILogProvider logger);

        public abstract void EditGroup(IGroup group);

        public abstract void DeleteGroup(IGroup group);

        public abstract void DeleteGroups(IEnumerable<string> groupIds);

        public abstract List<IGroup> GetGroups();

        public abstract void AddTemplates(IEnumerable<ITemplate> templates, ILogProvider logger);

        public abstract void EditTemplate(ITemplate template);

        public abstract void DeleteTemplate(string templateId);

        public abstract List<ITemplate> GetTemplates();

        public abstract List<ITemplate> GetTemplatesByName(string templateName);

        public abstract void CreateDatabase();

        public abstract void ClearDatabase();

        public abstract void ImportDatabase(DatabaseContents contents, ILogProvider logger);

        public abstract void ChangePassword(string newPassword);

        public abstract DatabaseContents ReadDatabase();

        /// <summary>
        /// Null and empty both select the top level.
        /// </summary>
        public KeyValuePair<IEnumerable<IGroup>, IEnumerable<IAccount>> GetItemsByParent(string parentId)
        {
            // Normalising here, and on each item's ParentID below, lets null and empty match each
            // other: a null argument becomes "", and a group whose ParentID is null also compares
            // as "".
            parentId = parentId ?? string.Empty;
            // ToList fixes both results when this method runs, so later enumeration of either
            // sequence does not call GetGroups or GetAccounts again.
            return new KeyValuePair<IEnumerable<IGroup>, IEnumerable<IAccount>>(
                GetGroups().Where(g => (g.ParentID ?? string.Empty) == parentId).ToList(),
                GetAccounts().Where(a => (a.ParentID ?? string.Empty) == parentId).ToList());
        }

        public IAccount GetAccountByID(string accountId)
        {
            // Returns the first account whose ID matches, or null when none does; with duplicate
            // IDs, later matches are ignored.
            return GetAccounts().FirstOrDefault(a => a.ID == accountId);
        }

        public IGroup GetGroupByID(string groupId)
        {
            // Like GetAccountByID, this reads the whole group list, so each lookup costs a full
            // GetGroups call.
            return GetGroups().FirstOrDefault(g => g.ID == groupId);
        }

        public ITemplate GetTemplateByID(string templateId)
        {
            return GetTemplates().FirstOrDefault(t => t.ID == templateId);
        }

        /// <summary>
        /// Protected so only concrete providers construct it; the file name goes straight to the
        /// base class, and the logger discards messages until a subclass replaces it.
        /// </summary>
        protected FileBasedDatabaseProvider(string fileName) : base(fileName)
        {
            _logger = new NullLogger();
        }
    }
}
