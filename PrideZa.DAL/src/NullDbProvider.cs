/*
 * Acts as a do-nothing database provider that reports no connection and no possible connection,
 * and fails the password check. It answers every list query with a new empty list and discards
 * every write, delete and database-level operation. Lookups by id differ: accounts come back null,
 * groups and templates come back as fresh default objects, and ReadDatabase returns null.
 */
using System.Collections.Generic;
using PrideZa.Core;
using static PrideZa.Core.Constants;

namespace PrideZa.DAL
{
    public class NullDbProvider : IDbProvider
    {
        /// <summary>
        /// Set only in the constructor, to a NullEncryptionService, so Encryption is never null for
        /// callers.
        /// </summary>
        private IEncryptionService _encryption;

        public string FileName
        {
            get { return null; }
            set { throw new System.NotImplementedException(); }
        }

        public IEncryptionService Encryption => _encryption;

        public DatabaseType DatabaseType => throw new System.NotImplementedException();

        /// <summary>
        /// Returns an empty string, not null, unlike the FileName getter.
        /// </summary>
        public string FormattedName => string.Empty;

        public bool IsConnected => false;

        public bool CanAttemptConnection => false;

        public NullDbProvider()
        {
            _encryption = new NullEncryptionService();
        }

        public bool CheckPassword()
        {
            return false;
        }

        public KeyValuePair<IEnumerable<IGroup>, IEnumerable<IAccount>> GetItemsByParent(string parentId)
        {
            // Both halves are new empty lists, so callers can enumerate the key and the value
            // without null checks.
            return new KeyValuePair<IEnumerable<IGroup>, IEnumerable<IAccount>>(new List<IGroup>(), new List<IAccount>());
        }

        public void ChangePassword(string newPassword)
        {
        }

        public void AddAccounts(IEnumerable<IAccount> accounts, ILogProvider logger)
        {
        }

        public void EditAccount(IAccount account)
        {
        }

        public void DeleteAccount(string accountId)
        {
        }

        public List<IAccount> GetAccounts()
        {
            return new List<IAccount>();
        }

        public IAccount GetAccountByID(string accountId)
        {
            // Callers must handle null here, while GetGroupByID and GetTemplateByID return a new
            // default object.
            return null;
        }

        public void AddGroups(IEnumerable<IGroup> groups, ILogProvider logger)
        {
        }

        public void EditGroup(IGroup group)
        {
        }

        public void DeleteGroup(IGroup group)
        {
        }

        public List<IGroup> GetGroups()
        {
            return new List<IGroup>();
        }

        public IGroup GetGroupByID(string groupId)
        {
            // Each call builds a new GroupBase, so two lookups never return the same instance.
            return new GroupBase();
        }

        public void AddTemplates(IEnumerable<ITemplate> templates, ILogProvider logger)
        {
        }

        public void EditTemplate(ITemplate template)
        {
        }

        public void DeleteTemplate(string templateId)
        {
        }

        public List<ITemplate> GetTemplates()
        {
            return new List<ITemplate>();
        }

        public List<ITemplate> GetTemplatesByName(string templateName)
        {
            return new List<ITemplate>();
        }

        public ITemplate GetTemplateByID(string templateId)
        {
            return new TemplateBase();
        }

        public void CreateDatabase()
        {
        }

        public void ClearDatabase()
        {
        }

        public DatabaseContents ReadDatabase()
        {
            // Returns null rather than an empty DatabaseContents, so callers of ReadDatabase must
            // check the result before use.
            return null;
        }

        public void ImportDatabase(DatabaseContents contents, ILogProvider logger)
        {
        }
    }
}
