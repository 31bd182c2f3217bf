/*
 * Defines the contract for a password-protected database backend that stores accounts, groups and
 * templates, each with add, edit, delete and lookup operations, plus whole-database create, clear,
 * read and import. Bulk adds and imports take a logger, while single edits and deletes do not.
 */
using System.Collections.Generic;
using PrideZa.Core;
using static PrideZa.Core.Constants;

namespace PrideZa.DAL
{
    public interface IDbProvider
    {
        string FileName { get; set; }
        IEncryptionService Encryption { get; }
        DatabaseType DatabaseType { get; }
        string FormattedName { get; }
        bool IsConnected { get; }
        bool CanAttemptConnection { get; }

        bool CheckPassword();
        void ChangePassword(string newPassword);
        /// <summary>
        /// The groups are returned as the pair's key and the accounts as its value, for the items
        /// whose parent is the given id.
        /// </summary>
        KeyValuePair<IEnumerable<IGroup>, IEnumerable<IAccount>> GetItemsByParent(string parentId);

        void AddAccounts(IEnumerable<IAccount> accounts, ILogProvider logger);
        void EditAccount(IAccount account);
        void DeleteAccount(string accountId);
        List<IAccount> GetAccounts();
        IAccount GetAccountByID(string accountId);

        void AddGroups(IEnumerable<IGroup> groups, ILogProvider logger);
        void EditGroup(IGroup group);
        void DeleteGroup(IGroup group);
        List<IGroup> GetGroups();
        IGroup GetGroupByID(string groupId);

        void AddTemplates(IEnumerable<ITemplate> templates, ILogProvider logger);
        void EditTemplate(ITemplate template);
        void DeleteTemplate(string templateId);
        List<ITemplate> GetTemplates();
        List<ITemplate> GetTemplatesByName(string templateName);
        ITemplate GetTemplateByID(string templateId);

        void CreateDatabase();
        void ClearDatabase();
        /// <summary>
        /// Returns the same DatabaseContents type that ImportDatabase accepts.
        /// </summary>
        DatabaseContents ReadDatabase();
        void ImportDatabase(DatabaseContents contents, ILogProvider logger);
    }
}
