using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using PrideZa.Core;
using Newtonsoft.Json;

namespace PrideZa.DAL
{
    /// <summary>
    /// Database provider for the PrideZa Legacy .lth format file
    /// </summary>
    public class LegacyProvider : FileBasedDatabaseProvider
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="fileName">File to open</param>
        public LegacyProvider(string fileName) : base(fileName)
        {
            // The first 16 bytes of the file are always the IV; every read skips them and every
            // write rewrites them.
            var iv = new byte[16];

            // Read the IV from the beginning of the file
            if (File.Exists(fileName))
            {
                // An existing file reuses its stored IV so that ImportDatabase, which writes the
                // same IV back, keeps the file readable with it.
                using (var fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    // Check to see if file exists, but has only IV, which indicates corruption
                    if (fileStream.Length <= 16)
                        throw new PrideZaException(I18nUtils.GetString("Errors", "InvalidDatabase") + " (#233)");
                    // A file of 16 bytes or fewer holds at most the IV and no encrypted body, so
                    // it is rejected before any decryption is tried.
                    try
                    {
                        // The return value of Read is not checked; the length test above is what
                        // ensures 16 bytes are present.
                        fileStream.Read(iv, 0, 16);
                        _logger.Log("Read IV: " + iv.Aggregate("", (items, item) => items + "-" + item));
                    }
                    catch
                    {
                        throw new PrideZaException(I18nUtils.GetString("Errors", "ErrorReadingIV") + " (#218)");
                    }
                }
            }
            else
            {
                // Create a new IV

                // Create a new cryptography instance
                using (var rng = RandomNumberGenerator.Create())
                {
                    // A missing file gets a fresh random IV; it is first written to disk by the
                    // first ImportDatabase or CreateDatabase call.
                    rng.GetBytes(iv);
                }
                _logger.Log("Created IV: " + iv.Aggregate("", (items, item) => items + "-" + item));
            }

            // Create our running instance of the EncryptionService
            _encryptionService = new LegacyEncryptionService(iv);
        }

        /// <summary>
        /// Adds new accounts to the database
        /// </summary>
        /// <param name="accounts">Accounts to add</param>
        /// <param name="logger">Logger to report status on</param>
        public override void AddAccounts(IEnumerable<IAccount> accounts, ILogProvider logger)
        {
            // Every change below reads the whole file, edits it in memory and rewrites it from
            // scratch through ImportDatabase.
            var contents = ReadDatabase();
            var existingIds = contents.Accounts.Select(a => a.ID);

            // This is a lazy query over existingIds, which is itself lazy over contents.Accounts; it
            // is evaluated again by the foreach and again by AddRange.
            var accountsToAdd = accounts.Where(a => !existingIds.Contains(a.ID));

            // ParentID may hold either a group ID or a group name, because the file stores account
            // parents by group name; both are resolved to an ID.
            foreach (var account in accountsToAdd)
            {
                // An ID match wins over a name match; if neither matches, ParentID is left as it
                // was.
                var parentGroup = contents.Groups.FirstOrDefault(g => g.ID == account.ParentID);
                parentGroup = parentGroup ?? contents.Groups.FirstOrDefault(g => g.Name == account.ParentID);
                if (parentGroup != null)
                    account.ParentID = parentGroup.ID;
            }

            // AddRange enumerates the filter again and skips the same IDs, which were taken from
            // the list before any addition.
            contents.Accounts.AddRange(accountsToAdd);

            // Accounts added with the same ID in one call are not deduplicated against each other,
            // only against the accounts already stored.
            ImportDatabase(contents, logger);
        }

        /// <summary>
        /// Edits an existing account
        /// </summary>
        /// <param name="account">Account to edit</param>
        public override void EditAccount(IAccount account)
        {
            var contents = ReadDatabase();
            // Edit is remove-then-append, so an edited account moves to the end of the list, and
            // an unknown ID is simply added.
            contents.Accounts.RemoveAll(a => a.ID == account.ID);
            contents.Accounts.Add(account);
            ImportDatabase(contents);
        }

        /// <summary>
        /// Deletes an account from the database
        /// </summary>
        /// <param name="accountId">Account id to delete</param>
        public override void DeleteAccount(string accountId)
        {
            var contents = ReadDatabase();
            contents.Accounts.RemoveAll(a => a.ID == accountId);
            ImportDatabase(contents);
        }

        /// <summary>
        /// Deletes multiple accounts from the database
        /// </summary>
        /// <param name="accountIds">Account ids to delete</param>
        public override void DeleteAccounts(IEnumerable<string> accountIds)
        {
            var contents = ReadDatabase();
            contents.Accounts.RemoveAll(a => accountIds.Contains(a.ID));
            ImportDatabase(contents);
        }

        /// <summary>
        /// Gets a list of accounts
        /// </summary>
        /// <returns>Accounts</returns>
        public override List<IAccount> GetAccounts()
        {
            var accounts = new List<IAccount>();

            using (var stream = GetDatabaseStream())
            using (var sr = new StreamReader(stream))
            {
                string currLine;
                var serializer = new JsonSerializer();
                // Read the database line by line, performing the conversions we need and adding them to
                // the appropriate lists
                while ((currLine = sr.ReadLine()) != null)
                {
                    // Lines under 5 characters, such as blank lines and the trailing end marker,
                    // are skipped; the first 3 characters are the record tag and the rest is JSON.
                    if (currLine.Length < 5)
                        continue;
                    // A line that fails to parse is logged and dropped, so one corrupt record does
                    // not stop the rest from loading.
                    try
                    {
                        // The header lines "PrideZa" and "LCV...WPF" match no case and are
                        // ignored.
                        switch (currLine.Substring(0, 3))
                        {
                            case "acc":
                                accounts.Add(JSONConverters.JSONToAccount(serializer, currLine.Substring(3)));
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.Log("Invalid account: " + ex.Message);
                    }
                }
            }

            return accounts;
        }

        /// <summary>
        /// Adds groups to the database
        /// </summary>
        /// <param name="groups">Groups to add</param>
        /// <param name="logger">Logger to report status on</param>
        public override void AddGroups(IEnumerable<IGroup> groups, ILogProvider logger)
        {
            var contents = ReadDatabase();
            var existingGroupIds = contents.Groups.Select(g => g.ID);

            contents.Groups.AddRange(groups.Where(g => !existingGroupIds.Contains(g.ID)));

            ImportDatabase(contents, logger);
        }

        /// <summary>
        /// Edits an existing group
        /// </summary>
        /// <param name="group">Group to edit</param>
        public override void EditGroup(IGroup group)
        {
            var contents = ReadDatabase();
            // Same remove-then-append rule as EditAccount.
            contents.Groups.RemoveAll(g => g.ID == group.ID);
            contents.Groups.Add(group);
            ImportDatabase(contents);
        }

        /// <summary>
        /// Deletes a group from the database
        /// </summary>
        /// <param name="group">Group to delete</param>
        public override void DeleteGroup(IGroup group)
        {
            var contents = ReadDatabase();

            // Arrange the group list into a tree to allow for searching it
            var rootGroups = PrideZaBLL.ArrangeGroups(contents.Groups).ToList();

            // Recursively find the group
            IGroup foundGroup = null;
            foreach (var g in rootGroups)
            {
                foundGroup = g.FindGroup(group.ID);
                if (foundGroup != null)
                    break;
            }

            // Flatten this group with its subgroups
            var actualGroups = foundGroup.Flatten();

            // Get their IDs
            var groupIds = actualGroups.Select(g => g.ID);

            // Remove the groups
            contents.Groups.RemoveAll(g => groupIds.Contains(g.ID));

            // Remove all the accounts in any group we deleted
            contents.Accounts.RemoveAll(a => groupIds.Contains(a.ParentID));

            ImportDatabase(contents);
        }

        /// <summary>
        /// Deletes multiple groups from the database
        /// </summary>
        /// <param name="groupIds">Id of the group to delete</param>
        public override void DeleteGroups(IEnumerable<string> groupIds)
        {
            // Only accounts directly in the listed groups are removed; subgroups are not followed
            // here, unlike DeleteGroup.
            var contents = ReadDatabase();

            // Remove the groups
            contents.Groups.RemoveAll(g => groupIds.Contains(g.ID));

            // Remove all the accounts in any group we deleted
            contents.Accounts.RemoveAll(a => groupIds.Contains(a.ParentID));

            ImportDatabase(contents);
        }

        /// <summary>
        /// Gets a list of groups
        /// </summary>
        /// <returns>Groups</returns>
        public override List<IGroup> GetGroups()
        {
            var groups = new List<IGroup>();

            using (var stream = GetDatabaseStream())
            using (var sr = new StreamReader(stream))
            {
                string currLine;
                var serializer = new JsonSerializer();
                // Read the database line by line, performing the conversions we need and adding them to
                // the appropriate lists
                while ((currLine = sr.ReadLine()) != null)
                {
                    if (currLine.Length < 5)
                        continue;
                    try
                    {
                        switch (currLine.Substring(0, 3))
                        {
                            case "grp":
                                groups.Add(JSONConverters.JSONToGroup(serializer, currLine.Substring(3)));
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.Log("Invalid group: " + ex.Message);
                    }
                }
            }

            return groups;
        }

        /// <summary>
        /// Adds new templates to the database
        /// </summary>
        /// <param name="templates">Templates to add</param>
        /// <param name="logger">Logger to report status on</param>
        public override void AddTemplates(IEnumerable<ITemplate> templates, ILogProvider logger)
        {
            var contents = ReadDatabase();
            var existingIds = contents.Templates.Select(t => t.ID);

            contents.Templates.AddRange(templates.Where(t => !existingIds.Contains(t.ID)));

            ImportDatabase(contents, logger);
        }

        /// <summary>
        /// Edits an existing template
        /// </summary>
        /// <param name="template">Template to edit</param>
        public override void EditTemplate(ITemplate template)
        {
            var contents = ReadDatabase();
            contents.Templates.RemoveAll(t => t.ID == template.ID);
            contents.Templates.Add(template);
            ImportDatabase(contents);
        }

        /// <summary>
        /// Deletes a template from the database
        /// </summary>
        /// <param name="templateId">Template id to delete</param>
        public override void DeleteTemplate(string templateId)
        {
            var contents = ReadDatabase();
            contents.Templates.RemoveAll(t => t.ID == templateId);
            ImportDatabase(contents);
        }

        /// <summary>
        /// Gets a list of templates
        /// </summary>
        /// <returns>Templates</returns>
        public override List<ITemplate> GetTemplates()
        {
            var templates = new List<ITemplate>();

            using (var stream = GetDatabaseStream())
            using (var sr = new StreamReader(stream))
            {
                string currLine;
                var serializer = new JsonSerializer();
                // Read the database line by line, performing the conversions we need and adding them to
                // the appropriate lists
                while ((currLine = sr.ReadLine()) != null)
                {
                    if (currLine.Length < 5)
                        continue;
                    try
                    {
                        switch (currLine.Substring(0, 3))
                        {
                            case "typ":
                                templates.Add(JSONConverters.JSONToTemplate(serializer, currLine.Substring(3)));
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.Log("Invalid template: " + ex.Message);
                    }
                }
            }

            return templates;
        }

        /// <summary>
        /// Gets a template by name given the template name
        /// </summary>
        /// <param name="templateName">Template name</param>
        /// <returns>Templates found with given name or an empty list</returns>
        public override List<ITemplate> GetTemplatesByName(string templateName)
        {
            // The match ignores case under the invariant culture; a template with a null Name
            // throws here.
            return GetTemplates().Where(t => t.Name.Equals(templateName, StringComparison.InvariantCultureIgnoreCase)).ToList();
        }

        /// <summary>
        /// Encryption service being used
        /// </summary>
        public override IEncryptionService Encryption
        {
            get
            {
                return _encryptionService;
            }
        }

        /// <summary>
        /// Encryption key to use
        /// </summary>
        public string EncryptionKey
        {
            get
            {
                return _encryptionService.EncryptionKey;
            }
            set
            {
                _encryptionService.EncryptionKey = value;
            }
        }

        private readonly LegacyEncryptionService _encryptionService;

        /// <summary>
        /// Null means no check has run yet; IsConnected fills it lazily from CheckPassword.
        /// </summary>
        private bool? _isConnected = null;
        /// <summary>
        /// Database type
        /// </summary>
        public override Constants.DatabaseType DatabaseType
        {
            get { return Constants.DatabaseType.Legacy; }
        }

        /// <summary>
        /// Whether or not the given database and password are valid
        /// </summary>
        /// <returns>True if they are, false otherwise</returns>
        public override bool CheckPassword()
        {
            // Decryption with a wrong key either throws or produces a garbage first line; both are
            // reported as false.
            var success = false;
            try
            {
                using (var stream = GetDatabaseStream())
                using (var sr = new StreamReader(stream))
                {
                    // Read the first line of the file - if it ends in "PrideZa", our decryption is working
                    var currLine = sr.ReadLine();

                    // This relies on ImportDatabase writing "PrideZa" as the first line. A null
                    // first line (empty plaintext) throws and is caught.
                    if (currLine.ToLowerInvariant().EndsWith("prideza"))
                    {
                        success = true;
                        // Store the result
                        _isConnected = true;
                    }
                }
            }
            catch
            {
            }
            return success;
        }

        /// <summary>
        /// Gets whether or not connection check has been performed
        /// </summary>
        public override bool IsConnected
        {
            get
            {
                // Only a successful check is cached by CheckPassword itself; a failure is cached
                // here, so a later key change is not rechecked through this property.
                if (!_isConnected.HasValue)
                    _isConnected = CheckPassword();
                return _isConnected.Value;
            }
        }

        /// <summary>
        /// Checks to see if we can connect to the database
        /// </summary>
        public override bool CanAttemptConnection
        {
            get
            {
                return File.Exists(FileName);
            }
        }

        /// <summary>
        /// Gets a decrypting stream of the database
        /// </summary>
        /// <returns>CryptoStream of the database</returns>
        private CryptoStream GetDatabaseStream()
        {
            var fileStream = File.OpenRead(_filename);
            // Skips the 16-byte plaintext IV so that decryption starts at the ciphertext.
            fileStream.Seek(16, SeekOrigin.Begin);
            return _encryptionService.Decrypt(fileStream);
        }

        /// <summary>
        /// Create the database
        /// </summary>
        public override void CreateDatabase()
        {
            var file = new FileInfo(_filename);
            if (!file.Directory.Exists)
            {
                file.Directory.Create();
            }
            // An empty database still gets the IV, the header lines and the end marker, so
            // CheckPassword succeeds on it.
            ImportDatabase(new DatabaseContents());
        }

        /// <summary>
        /// Clears the database. Used for overwriting
        /// </summary>
        public override void ClearDatabase()
        {
            ImportDatabase(new DatabaseContents());
        }

        public override string ConnectionString
        {
            get { return FileName; }
        }

        public override string FormattedName
        {
            get { return String.Format("legacy://{0}", FileName); }
        }

        /// <summary>
        /// Reads all the accounts, groups, and templates from the database
        /// </summary>
        /// <returns>The contents of the database</returns>
        public override DatabaseContents ReadDatabase()
        {
            DatabaseContents contents;
            // A missing file reads as empty contents rather than an error, so the add methods can
            // create a file.
            if (File.Exists(_filename))
            {
                var accounts = new List<IAccount>();
                var groups = new List<IGroup>();
                var templates = new List<ITemplate>();

                using (var stream = GetDatabaseStream())
                using (var sr = new StreamReader(stream))
                {
                    string currLine;
                    var serializer = new JsonSerializer();
                    // Read the database line by line, performing the conversions we need and adding them to
                    // the appropriate lists
                    while ((currLine = sr.ReadLine()) != null)
                    {
                        if (currLine.Length < 5)
                            continue;
                        try
                        {
                            switch (currLine.Substring(0, 3))
                            {
                                case "grp":
                                    groups.Add(JSONConverters.JSONToGroup(serializer, currLine.Substring(3)));
                                    break;
                                case "acc":
                                    accounts.Add(JSONConverters.JSONToAccount(serializer, currLine.Substring(3)));
                                    break;
                                case "typ":
                                    templates.Add(JSONConverters.JSONToTemplate(serializer, currLine.Substring(3)));
                                    break;
                            }
                        }
                        catch (Exception ex)
                        {
                            _logger.Log("Invalid account: " + ex.Message);
                        }
                    }
                }

                contents = new DatabaseContents
                {
                    Accounts = accounts,
                    Templates = templates,
                    Groups = groups
                };
            }
            else
            {
                contents = new DatabaseContents();
            }
            return contents;
        }

        /// <summary>
        /// Imports the contents into the database
        /// </summary>
        /// <param name="contents">Contents to import</param>
        /// <param name="logger">Logger to use for debugging</param>
        public override void ImportDatabase(DatabaseContents contents, ILogProvider logger = null)
        {
            // FileMode.Create truncates the file; if encryption fails partway, the previous
            // contents are already lost.
            using (var fileStream = new FileStream(_filename, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
            {
                // The IV is written in plain text ahead of the ciphertext, matching the 16-byte
                // seek in GetDatabaseStream.
                fileStream.Write(_encryptionService.InitializationVector, 0, _encryptionService.InitializationVector.Length);
                fileStream.Flush();
                _logger.Log("Wrote IV: " + _encryptionService.InitializationVector.Aggregate("", (items, item) => items + "-" + item));
                using (var cs = _encryptionService.Encrypt(fileStream))
                using (var sw = new StreamWriter(cs))
                {
                    sw.WriteLine("PrideZa");
                    // Second header line: "LCV" plus a three-part version plus "WPF", for example
                    // "LCV1.2.3WPF".
                    sw.WriteLine("LCV" + Constants.GetVersion().ToString(3) + "WPF");

                    // Write groups
                    foreach (var group in contents.Groups)
                    {
                        string json = JsonConvert.SerializeObject(new JSONGroup(group));
                        sw.WriteLine("grp" + json);
                    }
                    // Write accounts
                    foreach (var account in contents.Accounts)
                    {
                        var jsonAccount = new JSONAccount(account);
                        // Parents are stored by group name, not ID; an account with no matching
                        // group gets the parent "PrideZa". AddAccounts maps names back to IDs.
                        var parentGroup = contents.Groups.FirstOrDefault(g => g.ID == account.ParentID);
                        // Set the account parent
                        jsonAccount.Parent = parentGroup == null ? "PrideZa" : parentGroup.Name;
                        var json = JsonConvert.SerializeObject(jsonAccount);
                        sw.WriteLine("acc" + json);
                    }
                    // Write templates
                    foreach (var template in contents.Templates)
                    {
                        var json = JsonConvert.SerializeObject(new JSONTemplate(template));
                        sw.WriteLine("typ" + json);
                    }

                    // Write something distinctive as an end of file marker
                    sw.Write("\n\n");
                    sw.Flush();

                    // Ensure that data gets written into the file
                    cs.FlushFinalBlock();
                }
            }
        }

        /// <summary>
        /// Changes the password protecting the database
        /// </summary>
        /// <param name="newPassword">New password to use</param>
        public override void ChangePassword(string newPassword)
        {
            var contents = ReadDatabase();

            // Only the key changes; the IV stays the same, and the contents are re-encrypted with
            // the new key.
            Encryption.EncryptionKey = newPassword;

            ImportDatabase(contents, _logger);
        }
    }
}
