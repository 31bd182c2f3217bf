/*
 * Runs one store, list, edit and delete sequence against the XML and SQLite providers, and checks
 * the legacy provider, format detection, sample data and synchronization, each test in its own
 * temporary folder. Providers come either from DalConfigurationManager.GetProvider, as the
 * applications obtain them, or from direct construction with an encryption service or key.
 * Password changes are checked by reopening the file with the old and new keys and calling
 * CheckPassword. Tests that set the static DalConfigurationManager.Provider rely on Dispose to
 * clear it, so later tests in the collection start without one.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using PrideZa.Core;
using PrideZa.Core.AutoType;
using PrideZa.DAL;
using Xunit;

namespace PrideZa.Tests
{
    // DalConfigurationManager.Provider is static: classes that set it share this collection.
    [Collection("DalConfigurationManager")]
    public class DalTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets a fresh, randomly named
        /// folder under the temp path.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "dal-" + Guid.NewGuid().ToString("N"));

        public DalTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            // Clears the static provider so the next test in the collection does not reuse this
            // test's vault.
            DalConfigurationManager.Provider = null;
            // A folder that cannot be deleted yet is left behind rather than failing the test.
            try { Directory.Delete(_dir, true); } catch (IOException) { }
        }

        private string PathOf(string name)
        {
            return Path.Combine(_dir, name);
        }

        // As the phone app opens its vault: GetProvider, then the key typed at unlock.
        private static IDbProvider OpenXml(string path, EncryptionProviders encryption, string password)
        {
            IDbProvider db = DalConfigurationManager.GetProvider(path, Constants.DatabaseType.XML, encryption, null);
            db.Encryption.EncryptionKey = password;
            return db;
        }

        /// <summary>
        /// Adds a group with a child group, a template and two accounts, lists, edits and deletes
        /// them; leaves one account ("Renamed") in the store.
        /// </summary>
        private static void StoreListEditDelete(IDbProvider db)
        {
            // Layout: Parent is at the top with Child under it, Top is at the root, Inner is in
            // Child and Spare is in Parent. All three accounts use the one template.
            var parent = new GroupBase { Name = "Parent" };
            var child = new GroupBase { Name = "Child", ParentID = parent.ID };
            var template = new TemplateBase { Name = "Web" };
            template.Fields.Add(new FieldBase { Name = "Site", Meta = FieldMetaData.Url });
            var top = new AccountBase { Name = "Top", Template = template };
            var inner = new AccountBase { Name = "Inner", ParentID = child.ID, Template = template };
            inner.Fields.Add(new FieldBase { Name = "Password", Value = "s3cret", Meta = FieldMetaData.Password });
            var spare = new AccountBase { Name = "Spare", ParentID = parent.ID, Template = template };

            // Groups and the template are stored before the accounts that refer to them. No logger
            // is passed.
            db.AddGroups(new IGroup[] { parent, child }, null);
            db.AddTemplates(new ITemplate[] { template }, null);
            db.AddAccounts(new IAccount[] { top, inner, spare }, null);

            // The pair's Key holds the groups and its Value the accounts directly under the given
            // parent. Null means the root, so only Parent and Top appear, not Child, Inner or
            // Spare.
            var items = db.GetItemsByParent(null);
            Assert.Equal(new[] { parent.ID }, items.Key.Select(g => g.ID));
            Assert.Equal(new[] { top.ID }, items.Value.Select(a => a.ID));
            items = db.GetItemsByParent(child.ID);
            Assert.Empty(items.Key);
            // Inner's one field must come back with its plain value and Password meta.
            IField field = items.Value.Single().Fields.Single();
            Assert.Equal("s3cret", field.Value);
            Assert.Equal(FieldMetaData.Password, field.Meta);

            // The object is changed first and then written with EditAccount. GetAccountByID reads
            // the stored copy back.
            top.Name = "Renamed";
            db.EditAccount(top);
            Assert.Equal("Renamed", db.GetAccountByID(top.ID).Name);
            template.Name = "Site";
            db.EditTemplate(template);
            // Renaming the template through EditTemplate must keep its field and that field's Url
            // meta.
            Assert.Equal(FieldMetaData.Url, db.GetTemplateByID(template.ID).Fields.Single().Meta);
            Assert.Equal("Site", db.GetTemplatesByName("Site").Single().Name);

            db.DeleteAccount(inner.ID);
            Assert.DoesNotContain(db.GetAccounts(), a => a.ID == inner.ID);
            // The group's accounts go with it.
            db.DeleteGroup(db.GetItemsByParent(null).Key.Single());
            // Deleting Parent also removes Child and Spare. Inner was already deleted, so Top is
            // the only account left.
            Assert.Empty(db.GetGroups());
            Assert.Equal(new[] { top.ID }, db.GetAccounts().Select(a => a.ID));
            db.DeleteTemplate(template.ID);
            Assert.Empty(db.GetTemplates());
            // Looking up a deleted template's ID gives null, not an exception.
            Assert.Null(db.GetTemplateByID(template.ID));
        }

        [Fact]
        public void XmlVaultStoresItemsAndChangesPassword()
        {
            string path = PathOf("vault.xml");
            IDbProvider db = OpenXml(path, EncryptionProviders.Aes256, "old");
            db.CreateDatabase();

            StoreListEditDelete(db);
            // With Aes256 encryption, the new name must not appear as plain text anywhere in the
            // file.
            Assert.DoesNotContain("Renamed", File.ReadAllText(path));
            // An account that cannot be written is reported to the caller's logger.
            var log = new ListLogger();
            // A null ID makes this account unwritable. AddAccounts logs the failure and returns
            // instead of throwing.
            db.AddAccounts(new IAccount[] { new AccountBase { ID = null } }, log);
            Assert.NotEmpty(log.MessageLog);

            // ChangePassword rewrites the vault under the new key. A provider opened with the old
            // key then fails CheckPassword, while one opened with the new key passes and reads the
            // data.
            db.ChangePassword("new");
            Assert.False(OpenXml(path, EncryptionProviders.Aes256, "old").CheckPassword());
            IDbProvider reopened = OpenXml(path, EncryptionProviders.Aes256, "new");
            Assert.True(reopened.CheckPassword());
            Assert.Equal("Renamed", reopened.GetAccounts().Single().Name);
        }

        [Fact]
        public void SQLiteVaultStoresItemsAndRefusesWrongPassword()
        {
            string path = PathOf("vault.db");
            // As the desktop start opens the vault its settings name.
            IDbProvider db = DalConfigurationManager.GetProvider(path, Constants.DatabaseType.SQLite, EncryptionProviders.Aes256, "old");
            Assert.IsType<SQLiteProvider>(db);
            db.CreateDatabase();
            // The check the unlock screen runs must not leave the file locked for the writes.
            Assert.True(db.CheckPassword());

            StoreListEditDelete(db);
            // A wrong key makes CheckPassword return false rather than throw.
            Assert.False(new SQLiteProvider(path, new Aes256EncryptionService("wrong")).CheckPassword());

            db.ChangePassword("new");
            Assert.False(new SQLiteProvider(path, new Aes256EncryptionService("old")).CheckPassword());
            var reopened = new SQLiteProvider(path, new Aes256EncryptionService("new"));
            Assert.True(reopened.CheckPassword());
            Assert.Equal("Renamed", reopened.GetAccounts().Single().Name);

            // A commit refused while another program reads the file leaves the key the file keeps.
            using (var other = new SQLiteConnection("Data Source=" + path))
            using (SQLiteCommand command = other.CreateCommand())
            {
                other.Open();
                command.CommandText = "SELECT * FROM meta";
                // While this reader is open, ChangePassword is expected to throw SQLiteException.
                using (SQLiteDataReader open = command.ExecuteReader())
                {
                    open.Read();
                    Assert.Throws<SQLiteException>(() => reopened.ChangePassword("newer"));
                }
            }
            // This check runs after the other connection is disposed, using the key set before the
            // refused change.
            Assert.True(reopened.CheckPassword());
            // A row the key cannot read stops the change, so the row is not deleted.
            new SQLiteProvider(path).AddGroups(new IGroup[] { new GroupBase { Name = "Plain" } }, null);
            Assert.Throws<InvalidOperationException>(() => reopened.ChangePassword("newer"));
            // Read back without a key, the plain group is still present after the refused change.
            Assert.Equal("Plain", new SQLiteProvider(path).GetGroups().Single().Name);
        }

        [Fact]
        public void LegacyVaultKeepsAccountsInTheirGroupsAcrossRewrites()
        {
            string path = PathOf("vault.lth");
            // The provider is cast to LegacyProvider and given a password even though the
            // encryption choice is None.
            var db = (LegacyProvider)DalConfigurationManager.GetProvider(path, Constants.DatabaseType.Legacy, EncryptionProviders.None, "pw");
            db.CreateDatabase();
            var group = new GroupBase { Name = "Mail" };
            // The auto-type text is a series of newline-ended lines, and AutoTypeConfig.ToString
            // must return exactly this string.
            const string autoType = "{Keys:user}\n{Keys:{TAB}}\n";
            var account = new AccountBase { Name = "Inbox", ParentID = group.ID, Template = new TemplateBase { Name = "Web" }, AutoTypeConfig = new AutoTypeConfiguration(autoType) };
            account.Fields.Add(new FieldBase { Name = "Password", Value = "pw1", Meta = FieldMetaData.Password });
            db.AddGroups(new IGroup[] { group }, null);
            db.AddAccounts(new IAccount[] { account }, null);
            // A second write reads the first account back and rewrites it.
            db.AddAccounts(new IAccount[] { new AccountBase { Name = "Loose" } }, null);

            // A second provider on the same file, with its key set through the EncryptionKey
            // property.
            var reopened = new LegacyProvider(path) { EncryptionKey = "pw" };
            Assert.True(reopened.CheckPassword());
            // Inbox must still be under its group after the second write rewrote it, with its
            // template ID and field meta intact.
            IAccount read = reopened.GetItemsByParent(group.ID).Value.Single();
            Assert.Equal("Inbox", read.Name);
            Assert.Equal(account.Template.ID, read.Template.ID);
            Assert.Equal(FieldMetaData.Password, read.Fields.Single().Meta);
            Assert.Equal(autoType, read.AutoTypeConfig.ToString());
            // The account added without a parent sits at the root.
            Assert.Equal("Loose", reopened.GetItemsByParent(null).Value.Single().Name);
            Assert.False(new LegacyProvider(path) { EncryptionKey = "bad" }.CheckPassword());

            // The group goes with its stored subgroups and their accounts.
            var sub = new GroupBase { Name = "Sub", ParentID = group.ID };
            reopened.AddGroups(new IGroup[] { sub }, null);
            reopened.AddAccounts(new IAccount[] { new AccountBase { Name = "Deep", ParentID = sub.ID } }, null);
            reopened.DeleteGroup(group);
            Assert.Empty(reopened.GetGroups());
            // Only the root-level account remains, because Inbox, Sub and Deep all went with the
            // group.
            Assert.Equal("Loose", reopened.GetAccounts().Single().Name);
        }

        // Writes the text unless it is null (the file was made by a provider), then detects it.
        private IReadOnlyDatabase Detect(string name, string text)
        {
            if (text != null)
                File.WriteAllText(PathOf(name), text);
            // Returns the reader the parser chose for the file's format, or null when none fits.
            return AutomaticParser.GetDatabaseProvider(PathOf(name), new NullLogger());
        }

        [Fact]
        public void AutomaticParserDetectsEachKind()
        {
            new SQLiteProvider(PathOf("a.db")).CreateDatabase();
            var sqlite = Detect("a.db", null);
            Assert.IsType<SQLiteProvider>(sqlite);
            // The probe must leave the file writable.
            ((IDbProvider)sqlite).AddGroups(new IGroup[] { new GroupBase { Name = "G" } }, null);

            // An XML vault without encryption needs no key, so null is passed.
            OpenXml(PathOf("a.xml"), EncryptionProviders.None, null).CreateDatabase();
            Assert.IsType<XmlProvider>(Detect("a.xml", null));
            new LegacyProvider(PathOf("a.lth")).CreateDatabase();
            Assert.IsType<LegacyProvider>(Detect("a.lth", null));

            // A list in the older format with one entry, whose group and field names are
            // XML-escaped more than once inside the document.
            var pwlist = Detect("old.xml", "<pwlist><pwentry><title>Bank</title><icon>key</icon>"
                + "<creationtime>2020-01-01T00:00:00</creationtime><lastmodtime>2020-01-01T00:00:00</lastmodtime>"
                + "<notes/><type>Web</type><typeid>t1</typeid><shownotes>true</shownotes><group>M &amp;amp;amp; S</group>"
                + "<fields><field name=\"~}*P &amp;amp;amp; N\">1234</field></fields></pwentry></pwlist>");
            Assert.IsType<LegacyXMLParser>(pwlist);
            DatabaseContents old = pwlist.ReadDatabase();
            // Names are decoded once, as account and type names are.
            Assert.Equal(old.Groups.Single(g => g.Name == "M &amp; S").ID, old.Accounts.Single().ParentID);
            // The field comes back without its leading "~}*" and with Password meta.
            Assert.Equal(FieldMetaData.Password, old.Accounts.Single().Fields.Single(f => f.Name == "P &amp; N").Meta);

            const string times = "<Times><CreationTime>2020-01-01T00:00:00Z</CreationTime>"
                + "<LastModificationTime>2021-01-01T00:00:00Z</LastModificationTime></Times>";
            // Nested groups: g2 inside g1, holding one entry with a history copy of itself under
            // the same UUID.
            var keepass = Detect("kp.xml", "<KeePassFile><Meta/><Root><Group><UUID>g1</UUID><Name>Root</Name>"
                + "<Group><UUID>g2</UUID><Name>Web</Name><Entry><UUID>e1</UUID>" + times
                + "<String><Key>Title</Key><Value>Mail</Value></String><String><Key>URL</Key><Value>http://mail</Value></String>"
                + "<String><Key>Password</Key><Value>pw</Value></String>"
                + "<History><Entry><UUID>e1</UUID>" + times + "</Entry></History></Entry></Group></Group></Root></KeePassFile>");
            Assert.IsType<Keepass2xParser>(keepass);
            DatabaseContents kp = keepass.ReadDatabase();
            Assert.Equal("g1", kp.Groups.Single(g => g.ID == "g2").ParentID);
            // Single shows that the history copy is not read as a second account.
            IAccount mail = kp.Accounts.Single();
            Assert.Equal(new[] { "Mail", "g2" }, new[] { mail.Name, mail.ParentID });
            // Title becomes the account name, not a field. URL and Password become fields in
            // document order with Url and Password meta.
            Assert.Equal(new[] { FieldMetaData.Url, FieldMetaData.Password }, mail.Fields.Select(f => f.Meta).ToArray());

            // Text that fits no known format gives null.
            Assert.Null(Detect("note.txt", "just some notes, not a vault at all"));
        }

        [Fact]
        public void AddDummyDataFillsNewXmlVault()
        {
            // AddDummyData writes through the static provider, so the provider is set and its
            // database created first. Dispose clears it afterwards.
            DalConfigurationManager.Provider = OpenXml(PathOf("sample.xml"), EncryptionProviders.None, null);
            DalConfigurationManager.Provider.CreateDatabase();

            DataCreator.AddDummyData();

            IDbProvider db = DalConfigurationManager.Provider;
            var templateIds = db.GetTemplates().Select(t => t.ID).ToList();
            // The sample set holds 5 groups, 13 templates and 8 accounts, and every account's
            // template must be one of the stored templates.
            Assert.Equal(5, db.GetGroups().Count);
            Assert.Equal(13, templateIds.Count);
            Assert.Equal(8, db.GetAccounts().Count);
            Assert.All(db.GetAccounts(), a => Assert.Contains(a.Template.ID, templateIds));
            // __samp3 is a group ID from the sample data, and the named account must sit directly
            // under it.
            Assert.Contains(db.GetItemsByParent("__samp3").Value, a => a.Name == "Natwest Current");
            IAccount serial = db.GetAccounts().Single(a => a.Name == "Windows Serial");
            Assert.Equal(new[] { "Microsoft", "support@m6.com" }, new[] { "Company", "Email" }.Select(n => serial.Fields.Single(f => f.Name == n).Value));
        }

        [Fact]
        public void SynchronizeKeepsOneSidedItemsAndLaterModifiedWins()
        {
            // Both accounts share one ID, and newer carries the later Modified value.
            var shared = new AccountBase { Name = "old", Modified = new DateTime(2020, 1, 1) };
            var newer = new AccountBase { ID = shared.ID, Name = "new", Modified = new DateTime(2021, 1, 1) };
            var group = new GroupBase { Name = "local" };
            var local = new DatabaseContents();
            local.Accounts.AddRange(new IAccount[] { shared, new AccountBase { Name = "localOnly" } });
            local.Groups.Add(group);
            var remote = new DatabaseContents();
            remote.Accounts.AddRange(new IAccount[] { newer, new AccountBase { Name = "remoteOnly" } });
            remote.Groups.Add(new GroupBase { ID = group.ID, Name = "remote" });

            // Merging in either argument order keeps the name from the later-modified account.
            Assert.Equal("new", DatabaseContents.SynchronizeDatabases(remote, local).Accounts.Single(a => a.ID == shared.ID).Name);
            DatabaseContents merged = DatabaseContents.SynchronizeDatabases(local, remote);

            // As the sync dialog stores the result: clear the vault, then import.
            IDbProvider db = OpenXml(PathOf("sync.xml"), EncryptionProviders.Aes256, "pw");
            db.CreateDatabase();
            // This account is added before ClearDatabase and must not survive it.
            db.AddAccounts(new IAccount[] { new AccountBase { Name = "stale" } }, null);
            db.ClearDatabase();
            db.ImportDatabase(merged, null);

            // One-sided accounts from both sides are kept alongside the winning shared one. Names
            // are sorted because the store's order is not asserted.
            Assert.Equal(new[] { "localOnly", "new", "remoteOnly" }, db.GetAccounts().Select(a => a.Name).OrderBy(n => n));
            // Of the two groups sharing an ID, the merged result keeps the one named local.
            Assert.Equal("local", db.GetGroups().Single().Name);
        }
    }
}
