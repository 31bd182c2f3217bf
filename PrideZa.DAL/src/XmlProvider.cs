using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using PrideZa.Core;

namespace PrideZa.DAL
{
    /// <summary>
    /// A concrete PrideZa file data provider that uses an XML-based database.
    /// </summary>
    public class XmlProvider : FileBasedDatabase, IDbProvider, IReadOnlyDatabase
    {
        private readonly IEncryptionService _encryptionService;

        /// <summary>
        /// Null means not yet checked; IsConnected fills it on first read and then caches the
        /// result.
        /// </summary>
        private bool? _isConnected;

        public IEncryptionService Encryption { get { return _encryptionService; } }

        /// <summary>
        /// Gets the type of the database.
        /// </summary>
        /// <value>The type of the database.</value>
        public Constants.DatabaseType DatabaseType
        {
            get { return Constants.DatabaseType.XML; }
        }

        public string FormattedName
        {
            get { return string.Format("xml://{0}", Path.GetFullPath(FileName)); }
        }

        public bool CanAttemptConnection
        {
            get { return File.Exists(FileName); }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="IDbProvider"/> is connected.
        /// </summary>
        /// <value><c>true</c> if connected; otherwise, <c>false</c>.</value>
        public bool IsConnected
        {
            get
            {
                if (!_isConnected.HasValue)
                {
                    // The result is cached, so a later change to the key or the file is not seen
                    // until the provider is recreated.
                    _isConnected = CheckPassword();
                }

                return _isConnected.Value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="XmlProvider"/> class.
        /// </summary>
        /// <param name="fileName">The name of the file to load.</param>
        public XmlProvider(string fileName) : base(fileName)
        {
            _encryptionService = new NullEncryptionService();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="XmlProvider" /> class.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="encryptionService">The <see cref="IEncryptionService" /> to use with this instance of the data provider.</param>
        public XmlProvider(string fileName, IEncryptionService encryptionService) : this(fileName)
        {
            // Chains to the one-argument constructor, which first sets a NullEncryptionService;
            // that is then replaced here.
            _encryptionService = encryptionService;
        }

        /// <summary>
        /// Returns the contents (groups and accounts) relative to the given parent
        /// (group) id.
        /// </summary>
        /// <param name="parentId">The parent group id. To return -all- accounts in 
        /// the database, a null or empty parent Id can be used.</param>
        /// <returns>A <see cref="KeyValuePair{T,T}"/> with lists of groups (Key) and
        /// accounts (Value) relative to the given parent.</returns>
        public KeyValuePair<IEnumerable<IGroup>, IEnumerable<IAccount>> GetItemsByParent(string parentId)
        {
            XDocument doc = ReadDatabaseDocument();
            var xGroups = doc.Element("prideza").Element("groups").Elements("group");
            var xAccounts = doc.Element("prideza").Element("accounts").Elements("account");

            List<IGroup> groups = new List<IGroup>();

            // A null id becomes an empty string, so null and empty both select items whose
            // parentid element is empty (top-level items).
            parentId = parentId ?? string.Empty;
            foreach (var e in xGroups)
            {
                try
                {
                    // A group with no parentid element throws here; it is caught and skipped, so
                    // it is left out of the result.
                    if (e.Element("parentid").Value == parentId)
                    {
                        groups.Add(GroupBase.FromXElement(e));
                    }
                }
                catch (Exception ex)
                {
                    // A group that fails to parse is written to the console and skipped, so one
                    // bad entry does not stop the listing.
                    Console.WriteLine("Error #343: " + ex.Message);
                }
            }

            List<IAccount> accounts = new List<IAccount>();

            foreach (var e in xAccounts)
            {
                try
                {
                    if (e.Element("parentid").Value == parentId)
                    {
                        accounts.Add(AccountBase.FromXElement(e));
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error #344: " + ex.Message);
                }
            }

            return new KeyValuePair<IEnumerable<IGroup>, IEnumerable<IAccount>>(groups, accounts);
        }

        /// <summary>
        /// Changes the password of the underlying data source.
        /// </summary>
        /// <param name="newPassword">The new password.</param>
        public void ChangePassword(string newPassword)
        {
            var contents = ReadDatabase();
            // The contents are read with the old key before the key is replaced; reversing these
            // steps would make the read decrypt with the new key and fail.
            _encryptionService.EncryptionKey = newPassword;
            SaveDatabase(contents, null);
        }

        /// <summary>
        /// Adds the specified accounts to the underlying data source.
        /// </summary>
        /// <param name="accounts">The accounts to add.</param>
        /// <param name="logger">An <see cref="ILogProvider"/> to accommodate logging.</param>
        public void AddAccounts(IEnumerable<IAccount> accounts, ILogProvider logger)
        {
            var contents = ReadDatabase();
            // This is a lazy query over contents.Accounts, and it is run again for each candidate.
            // Incoming accounts whose ID is already stored are skipped; the stored copy is kept.
            var existingIds = contents.Accounts.Select(a => a.ID);
            // Duplicates within the incoming set itself are not filtered, because the query only
            // checks IDs that were already stored.
            contents.Accounts.AddRange(accounts.Where(a => !existingIds.Contains(a.ID)));
            SaveDatabase(contents, logger);
        }

        /// <summary>
        /// Modifies the underlying data source with data from the specified account.
        /// </summary>
        /// <param name="account">The account to modify.</param>
        public void EditAccount(IAccount account)
        {
            var contents = ReadDatabase();
            // Edit is a remove followed by an append, so the edited account moves to the end of
            // the saved list. An ID not yet stored is simply added.
            contents.Accounts.RemoveAll(a => a.ID == account.ID);
            contents.Accounts.Add(account);
            SaveDatabase(contents, null);
        }

        /// <summary>
        /// Deletes the specified account from the underlying data source.
        /// </summary>
        /// <param name="accountId">The account id.</param>
        public void DeleteAccount(string accountId)
        {
            var contents = ReadDatabase();
            // A missing ID removes nothing, and the file is rewritten anyway.
            contents.Accounts.RemoveAll(a => a.ID == accountId);
            SaveDatabase(contents, null);
        }

        /// <summary>
        /// Gets all accounts from the underlying data source.
        /// </summary>
        public List<IAccount> GetAccounts()
        {
            XDocument doc = ReadDatabaseDocument();
            var xAccounts = doc.Element("prideza").Element("accounts").Elements("account");
            List<IAccount> accounts = new List<IAccount>();

            foreach (var xAccount in xAccounts)
            {
                try
                {
                    var account = AccountBase.FromXElement(xAccount);
                    accounts.Add(account);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error loading account: " + ex.Message);
                }
            }

            return accounts;
        }

        /// <summary>
        /// Gets a specific account from the underlying data source.
        /// </summary>
        /// <param name="accountId">The account id to retrieve.</param>
        public IAccount GetAccountByID(string accountId)
        {
            var doc = ReadDatabaseDocument();
            // This throws if any account element lacks an id attribute, before a match is found.
            var xAccount = doc.Element("prideza").Element("accounts").Elements("account")
                .FirstOrDefault(e => e.Attribute("id").Value == accountId);

            IAccount account = null;

            if (xAccount != null)
            {
                account = AccountBase.FromXElement(xAccount);
                var dummy = new XElement("dummy", string.Empty);
                var xtemplate = (doc.Element("prideza").Element("templates") ?? dummy)
                    .Elements("template")
                        .FirstOrDefault(e => e.Attribute("id").Value == account.Template.ID);

                if (xtemplate != null)
                {
                    // The account's template reference is swapped for the full stored template; if
                    // none matches, the reference from the account XML is kept.
                    account.Template = TemplateBase.FromXElement(xtemplate);
                }
            }

            return account;
        }

        /// <summary>
        /// Adds the specified groups to the underlying data source.
        /// </summary>
        /// <param name="groups">The groups to add.</param>
        /// <param name="logger">An <see cref="ILogProvider"/> to accommodate logging.</param>
        public void AddGroups(IEnumerable<IGroup> groups, ILogProvider logger)
        {
            var contents = ReadDatabase();
            var existingGroupIds = contents.Groups.Select(g => g.ID);
            contents.Groups.AddRange(groups.Where(g => !existingGroupIds.Contains(g.ID)));
            SaveDatabase(contents, logger);
        }

        /// <summary>
        /// Modifies the underlying data source with data from the specified group.
        /// </summary>
        /// <param name="group">The group.</param>
        public void EditGroup(IGroup group)
        {
            var contents = ReadDatabase();
            contents.Groups.RemoveAll(g => g.ID == group.ID);
            contents.Groups.Add(group);
            SaveDatabase(contents, null);
        }

        /// <summary>
        /// Deletes the specified group from the underlying data source.
        /// </summary>
        /// <param name="group">The group.</param>
        public void DeleteGroup(IGroup group)
        {
            var contents = ReadDatabase();

            // must determine all id's prior to removing the groups, because if the 
            // group structure is not normalized (old version), RemoveAll could remove
            // the parent(s).
            var rootGroups = PrideZaBLL.ArrangeGroups(contents.Groups);
            // Stays null if no match is found, in which case the Flatten call below throws.
            IGroup found = null;
            foreach (var rootGroup in rootGroups)
            {
                found = rootGroup.FindGroup(group.ID);
                if (found != null)
                {
                    break;
                }
            }

            // The group and all its descendants are removed together.
            IEnumerable<IGroup> groupsToRemove = found.Flatten();

            var groupIds = groupsToRemove.Select(g => g.ID);
            // The IDs are taken from the tree found above, before anything is removed from the
            // flat list.
            contents.Groups.RemoveAll(g => groupIds.Contains(g.ID));
            contents.Accounts.RemoveAll(a => groupIds.Contains(a.ParentID));
            SaveDatabase(contents, null);
        }

        /// <summary>
        /// Gets all groups from the underlying data source.
        /// </summary>
        /// <returns>A list of all groups in the underlying data source.</returns>
        public List<IGroup> GetGroups()
        {
            XDocument doc = ReadDatabaseDocument();
            var xGroups = doc.Element("prideza").Element("groups").Elements("group");
            List<IGroup> groups = new List<IGroup>();

            foreach (var xGroup in xGroups)
            {
                try
                {
                    var group = GroupBase.FromXElement(xGroup);
                    groups.Add(group);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error loading group: " + ex.Message);
                }
            }

            // groups is already a List; ToList returns a separate copy.
            return groups.ToList();
        }

        /// <summary>
        /// Gets a specific group from the underlying data source.
        /// </summary>
        /// <param name="groupId">The group id to retrieve.</param>
        public IGroup GetGroupByID(string groupId)
        {
            XDocument doc = ReadDatabaseDocument();
            var xGroup = doc.Element("prideza").Element("groups").Elements("group")
                .FirstOrDefault(e => e.Attribute("id").Value == groupId);

            IGroup group = null;
            if (xGroup != null)
            {
                group = GroupBase.FromXElement(xGroup);
            }

            return group;
        }

        /// <summary>
        /// Adds the specified templates to the underlying data source.
        /// </summary>
        /// <param name="templates">The templates to add.</param>
        /// <param name="logger">An <see cref="ILogProvider"/> to accommodate logging.</param>
        public void AddTemplates(IEnumerable<ITemplate> templates, ILogProvider logger)
        {
            var contents = ReadDatabase();
            var existingIds = contents.Templates.Select(t => t.ID);
            // Same rule as AddAccounts: IDs already stored are kept, and incoming duplicates are
            // skipped.
            contents.Templates.AddRange(templates.Where(t => !existingIds.Contains(t.ID)));
            SaveDatabase(contents, logger);
        }


        /// <summary>
        /// Modifies the underlying data source with data from the specified account template.
        /// </summary>
        /// <param name="template">The new template version.</param>
        public void EditTemplate(ITemplate template)
        {
            var contents = ReadDatabase();
            // The edited template is appended at the end, replacing every stored entry with the
            // same ID.
            contents.Templates.RemoveAll(t => t.ID == template.ID);
            contents.Templates.Add(template);
            SaveDatabase(contents, null);
        }

        /// <summary>
        /// Deletes the specified account  template from the underlying data source.
        /// </summary>
        /// <param name="templateId">The template id to delete.</param>
        public void DeleteTemplate(string templateId)
        {
            var contents = ReadDatabase();
            contents.Templates.RemoveAll(t => t.ID == templateId);
            SaveDatabase(contents, null);
        }

        /// <summary>
        /// Gets all templates from the underlying data source.
        /// </summary>
        public List<ITemplate> GetTemplates()
        {
            XDocument doc = ReadDatabaseDocument();
            var xTemplates = doc.Element("prideza").Element("templates").Elements("template");
            List<ITemplate> templates = new List<ITemplate>();

            foreach (var xTemplate in xTemplates)
            {
                try
                {
                    var template = TemplateBase.FromXElement(xTemplate);
                    templates.Add(template);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error loading template: " + ex.Message);
                }
            }

            return templates.ToList();
        }

        /// <summary>
        /// Gets the account templates with a given name from the underlying  data source.
        /// </summary>
        /// <param name="templateName">The template name of the account templates to retrieve.</param>
        /// <returns>The <see cref="ITemplate"/>s with the name, ignoring case.</returns>
        public List<ITemplate> GetTemplatesByName(string templateName)
        {
            var all = GetTemplates();
            // The match is ordinal and ignores case; a template with a null Name throws here.
            return all.Where(t => t.Name.Equals(templateName, StringComparison.OrdinalIgnoreCase)).ToList();
        }

        /// <summary>
        /// Gets the template by ID.
        /// </summary>
        /// <param name="templateId">The template id.</param>
        public ITemplate GetTemplateByID(string templateId)
        {
            XDocument doc = ReadDatabaseDocument();
            var xTemplate = doc.Element("prideza").Element("templates").Elements("template")
                .FirstOrDefault(e => e.Attribute("id").Value == templateId);

            ITemplate template = null;
            if (xTemplate != null)
            {
                template = TemplateBase.FromXElement(xTemplate);
            }

            return template;
        }

        /// <summary>
        /// Checks the database to ensure proper connectivity.
        /// </summary>
        public bool CheckPassword()
        {
            try
            {
                // No file name means no database, so false is returned without touching the file
                // system.
                if (string.IsNullOrEmpty(_filename))
                {
                    return false;
                }

                byte[] file = ReadDatabaseBytes();

                // use the encryptionservice to decrypt the database
                string fileContents = string.IsNullOrEmpty(_encryptionService.EncryptionKey) ?
                    Encoding.UTF8.GetString(file, 0, file.Length) :
                    _encryptionService.DecryptString(file);

                // check and make sure the file contents are valid
                // when the file is brand new, the file will be empty

                if (!string.IsNullOrEmpty(fileContents))
                {
                    // The text is trimmed of whitespace and then of NUL characters, which can pad
                    // decrypted data, before parsing; it must be XML with the "prideza" root, so
                    // other XML files are not taken for a vault.
                    if (XDocument.Parse(fileContents.Trim().Trim('\0')).Element("prideza") == null)
                    {
                        return false;
                    }
                }
                else
                {
                    // An empty file counts as a valid new database. The document built here is
                    // thrown away and nothing is written to disk.
                    CreateDatabaseDocument(new DatabaseContents(), new NullLogger());
                }

                // A success also updates the cached IsConnected value; a failure returns false
                // without touching the cache.
                _isConnected = true;
            }
            catch
            {
                // Any failure (missing file, wrong key, bad XML) gives false; the reason is not
                // kept.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Creates a new underlying data source.
        /// </summary>
        public void CreateDatabase()
        {
            var newDb = new DatabaseContents();

            var file = new FileInfo(_filename);
            // The parent folder is created if missing, so saving to a new path works.
            // FileMode.Create overwrites an existing file.
            if (!file.Directory.Exists)
            {
                file.Directory.Create();
            }

            SaveDatabase(newDb, null);
        }

        /// <summary>
        /// Deletes all records from the underlying data source, essentially
        /// resetting it.
        /// </summary>
        public void ClearDatabase()
        {
            var newDb = new DatabaseContents();
            // This overwrites the file with empty lists, keeping the current key.
            SaveDatabase(newDb, null);
        }

        /// <summary>
        /// Reads the underlying data source into a DatabaseContents object.
        /// </summary>
        public DatabaseContents ReadDatabase()
        {
            XDocument srcDocument = ReadDatabaseDocument();
            var prideza = srcDocument.Element("prideza");

            var xAccounts = prideza.Element("accounts").Elements("account");
            // These queries are lazy and only run at ToList, so one bad item makes the whole read
            // throw. The listing methods instead skip bad items.
            var accounts = xAccounts.Select(x => AccountBase.FromXElement(x));

            var xTemplates = prideza.Element("templates").Elements("template");
            var templates = xTemplates.Select(x => TemplateBase.FromXElement(x));

            var xGroups = prideza.Element("groups").Elements("group");
            var groups = xGroups.Select(x => GroupBase.FromXElement(x));

            return new DatabaseContents
            {
                Accounts = accounts.ToList(),
                Templates = templates.ToList(),
                Groups = groups.ToList()
            };
        }

        /// <summary>
        /// Adds the items whose IDs are not stored yet, then saves once.
        /// </summary>
        public void ImportDatabase(DatabaseContents contents, ILogProvider logger)
        {
            var current = ReadDatabase();
            current.Accounts.AddRange(contents.Accounts.Where(a => current.Accounts.All(c => c.ID != a.ID)).ToList());
            current.Groups.AddRange(contents.Groups.Where(g => current.Groups.All(c => c.ID != g.ID)).ToList());
            current.Templates.AddRange(contents.Templates.Where(t => current.Templates.All(c => c.ID != t.ID)).ToList());
            SaveDatabase(current, logger);
        }

        /// <summary>
        /// Reads an XDocument representation of the underlying data source.
        /// </summary>
        private XDocument ReadDatabaseDocument()
        {
            XDocument returnValue = null;

            try
            {
                byte[] file = ReadDatabaseBytes();

                // use the encryptionservice to decrypt the database
                string fileContents = string.IsNullOrEmpty(_encryptionService.EncryptionKey) ?
                    Encoding.UTF8.GetString(file, 0, file.Length) :
                    _encryptionService.DecryptString(file);

                if (!string.IsNullOrEmpty(fileContents))
                {
                    // This mirrors CheckPassword: whitespace and NUL padding are trimmed before
                    // parsing.
                    returnValue = XDocument.Parse(fileContents.Trim().Trim('\0'));
                }
                else
                {
                    // An empty file reads as an empty database with all three sections present.
                    returnValue = CreateDatabaseDocument(new DatabaseContents(), new NullLogger());
                }
            }
            catch (Exception ex)
            {
                // Every read failure is rethrown as a plain Exception, with a localized prefix and
                // the inner message; the original exception and its type are lost.
                throw new Exception(I18nUtils.GetString("Errors", "ErrorLoadingDatabase") + " " + ex.Message);
            }

            return returnValue;
        }

        /// <summary>
        /// Reads the underlying data source in its raw byte form.
        /// </summary>
        private byte[] ReadDatabaseBytes()
        {
            byte[] file;

            // FileMode.Open throws if the file does not exist; this is caught by the callers.
            using (FileStream stream = new FileStream(_filename, FileMode.Open))
            using (BinaryReader reader = new BinaryReader(stream))
            {
                // Convert.ToInt32 throws for files longer than Int32.MaxValue bytes.
                file = reader.ReadBytes(Convert.ToInt32(stream.Length));
            }
            return file;
        }

        /// <summary>
        /// Creates an XDocument that represents the underyling data source.
        /// </summary>
        /// <param name="contents">The contents.</param>
        /// <param name="logger">The logger.</param>
        private static XDocument CreateDatabaseDocument(DatabaseContents contents, ILogProvider logger)
        {
            // generate XDocument
            XDocument destinationDocument = new XDocument(
                new XDeclaration("1.0", "UTF-8", "yes"));
            XElement prideza = new XElement("prideza");
            destinationDocument.Add(prideza);

            XElement meta = new XElement("meta",
                    new XElement("generator", "PrideZa (.NET) " + Constants.GetVersion().ToString(3)),
                    new XElement("date", DateTime.Now.ToUniversalTime().ToString("s"))
                );

            prideza.Add(meta);

            int count = 0;
            XElement accounts = new XElement("accounts");
            prideza.Add(accounts);
            foreach (var a in contents.Accounts)
            {
                try
                {
                    // An item that fails to serialize is left out of the file, and no error
                    // reaches the caller, so a save can silently drop data.
                    accounts.Add(a.ToXElement());
                    count++;
                }
                catch (Exception ex)
                {
                    logger.Log(ex.Message, true);
                }
            }
            logger.Log(string.Format("Read {0} accounts", count), StatusMessage.StatusMessageType.Other);

            count = 0;
            XElement templates = new XElement("templates");
            prideza.Add(templates);
            foreach (var t in contents.Templates)
            {
                try
                {
                    templates.Add(t.ToXElement());
                    count++;
                }
                catch (Exception ex)
                {
                    logger.Log(ex.Message, true);
                }
            }
            logger.Log(string.Format("Read {0} templates", count), StatusMessage.StatusMessageType.Other);

            count = 0;
            XElement groups = new XElement("groups");
            prideza.Add(groups);
            foreach (var g in contents.Groups)
            {
                try
                {
                    groups.Add(g.ToXElement());
                    count++;
                }
                catch (Exception ex)
                {
                    logger.Log(ex.Message, true);
                }
            }
            logger.Log(string.Format("Read {0} groups", count), StatusMessage.StatusMessageType.Other);

            return destinationDocument;
        }

        /// <summary>
        /// Sets the contents of the underlying data source to the contents provided.
        /// </summary>
        /// <param name="contents">The contents.</param>
        /// <param name="logger">The logger.</param>
        public void SaveDatabase(DatabaseContents contents, ILogProvider logger)
        {
            if (logger == null)
            {
                logger = new NullLogger();
            }

            XDocument destination = CreateDatabaseDocument(contents, logger);

            // encrypt contents of destination into bytes to save
            byte[] bytes = string.IsNullOrEmpty(_encryptionService.EncryptionKey) ?
                Encoding.UTF8.GetBytes(destination.ToString(SaveOptions.None)) :
                _encryptionService.EncryptString(destination.ToString(SaveOptions.None));

            // FileMode.Create truncates the file before writing, so a failure during the write can
            // leave it partly written.
            using (FileStream stream = new FileStream(_filename, FileMode.Create))
            using (BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8))
            {
                // Write(byte[]) writes the raw bytes with no length prefix, so the file holds
                // exactly the encoded or encrypted text.
                writer.Write(bytes);
                writer.Flush();
            }
        }
    }
}
