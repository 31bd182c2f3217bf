/*
 * Checks the core types with xUnit facts, each building its inputs in memory and asserting on the
 * result without files, network or shared state. The XML facts serialize accounts, groups and
 * templates and read them back through the matching FromXElement method. The encryption facts
 * encrypt with one service instance and decrypt with a fresh one built from the same key (and, for
 * the legacy service, the same IV), so nothing held inside an instance can carry the plain text
 * across. The remaining facts cover the group tree builder, wildcard URL matching, the sorted
 * merge callbacks and the localized string bundles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PrideZa.Core;
using Xunit;

namespace PrideZa.Tests
{
    public class CoreTests
    {
        [Fact]
        public void AccountXmlRoundTripKeepsFieldsMetaAndNotes()
        {
            // The name holds XML markup characters and the notes a newline, so the round trip
            // shows they are escaped on write and restored on read.
            var account = new AccountBase { Name = "Bank <&> \"x\"", Notes = "line1\nline2", Icon = "key", ParentID = "g1", Template = new TemplateBase { ID = "t1" } };
            // Two flags are combined, so the round trip must keep a set of flags rather than a
            // single value.
            account.Fields.Add(new FieldBase { Name = "PIN", Value = "1234", Meta = FieldMetaData.Password | FieldMetaData.Phone, SortIndex = 0 });

            IAccount copy = AccountBase.FromXElement(account.ToXElement());

            Assert.Equal(account.ID, copy.ID);
            Assert.Equal(account.Name, copy.Name);
            Assert.Equal(account.Notes, copy.Notes);
            Assert.Equal("g1", copy.ParentID);
            Assert.Equal("t1", copy.Template.ID);
            Assert.Equal(FieldMetaData.Password | FieldMetaData.Phone, copy.Fields.Single().Meta);
            Assert.Equal("1234", copy.Fields.Single().Value);
            // An account built with no template clones with a null Template, so copying does not
            // create one.
            Assert.Null(new AccountBase { Name = "no type" }.Clone().Template);
        }

        [Fact]
        public void GroupAndTemplateXmlRoundTrips()
        {
            var group = new GroupBase { Name = "Mail & Web", Icon = "folder_closed", ParentID = "p" };
            IGroup groupCopy = GroupBase.FromXElement(group.ToXElement());
            Assert.Equal(new[] { group.ID, group.Name, "p" }, new[] { groupCopy.ID, groupCopy.Name, groupCopy.ParentID });

            var template = new TemplateBase { Name = "Web", CanUserEdit = true, ShowNotes = false };
            template.Fields.Add(new FieldBase { Name = "URL", Meta = FieldMetaData.Url });
            ITemplate templateCopy = TemplateBase.FromXElement(template.ToXElement());
            Assert.Equal(template.Name, templateCopy.Name);
            // A false ShowNotes must survive the round trip along with the field's Url meta.
            Assert.False(templateCopy.ShowNotes);
            Assert.Equal(FieldMetaData.Url, templateCopy.Fields.Single().Meta);
        }

        [Fact]
        public void Aes256RoundTripAndWrongKey()
        {
            // Each service is built from a text key, and a new instance with the same key must
            // decrypt what this one encrypted.
            var service = new Aes256EncryptionService("secret");
            byte[] encrypted = service.EncryptString("hello vault");

            // Trailing NUL characters are trimmed before comparing, so any zero padding left after
            // decryption does not fail the match.
            Assert.Equal("hello vault", new Aes256EncryptionService("secret").DecryptString(encrypted).TrimEnd('\0'));
            // The result is compared directly, so a wrong key is expected to return different text
            // rather than throw.
            Assert.NotEqual("hello vault", new Aes256EncryptionService("other").DecryptString(encrypted).TrimEnd('\0'));
        }

        [Fact]
        public void Aes256UsesAKeyOfAesLengthAsItIs()
        {
            // The final 'b' makes this key differ from any key built only from its leading 'a'
            // characters, so the two results can differ only if all 32 bytes of this key are used.
            string key32 = new string('a', 31) + "b";
            byte[] data = Encoding.UTF8.GetBytes("0123456789abcdef");

            // A 32-byte key is used whole; a longer one is cut to its first 16 bytes.
            Assert.NotEqual(new Aes256EncryptionService(key32).Encrypt(data), new Aes256EncryptionService(key32 + "x").Encrypt(data));
        }

        [Fact]
        public void LegacyEncryptionRoundTrip()
        {
            // A fixed seed gives the same IV bytes on every run, and both services get this one
            // array because decrypting needs the IV that was used to encrypt.
            byte[] iv = new byte[16];
            new Random(1).NextBytes(iv);
            var service = new LegacyEncryptionService("pass", iv);

            byte[] encrypted = service.EncryptString("legacy text");

            Assert.Equal("legacy text", new LegacyEncryptionService("pass", iv).DecryptString(encrypted));
            // These bytes are not valid UTF-8, so the byte-level Encrypt and Decrypt must carry
            // them through unchanged, without any text conversion.
            byte[] binary = { 0xff, 0x00, 0xc3, 0x28 };
            Assert.Equal(binary, new LegacyEncryptionService("pass", iv).Decrypt(service.Encrypt(binary)));
        }

        [Fact]
        public void ArrangeGroupsBuildsTreeAndPutsRootAccountsLast()
        {
            var root = new GroupBase { ID = "r", Name = "Root" };
            var child = new GroupBase { ID = "c", Name = "Child", ParentID = "r" };
            var inChild = new AccountBase { Name = "in child", ParentID = "c" };
            var atTop = new AccountBase { Name = "top" };

            // Only items with no parent are returned: the root group, then the root-level account.
            // The child group and its account are attached to their parents' Groups and Accounts
            // lists instead.
            List<INestable> arranged = PrideZaBLL.ArrangeGroups(new IGroup[] { root, child }, new IAccount[] { inChild, atTop }).ToList();

            Assert.Equal(new INestable[] { root, atTop }, arranged);
            Assert.Same(child, root.Groups.Single());
            Assert.Same(inChild, child.Accounts.Single());
        }

        [Fact]
        public void WildcardUrlMatchesSubDomainAnyPathAndItsOwnCase()
        {
            var wildcard = new WildcardUrl("http://*.example.com/");

            // The "*." host pattern matches a subdomain, and a pattern path of "/" still matches a
            // longer path with a query.
            Assert.True(wildcard.Matches("http://www.example.com/login?x=1"));
            // The same subdomain under a different top-level domain does not match.
            Assert.False(wildcard.Matches("http://www.example.org/login"));
            Assert.True(new WildcardUrl("https://mail.example.com/*").Matches("https://mail.example.com/inbox"));
            // A mixed-case literal path matches when the URL uses the same case.
            Assert.True(new WildcardUrl("https://example.com/Login.aspx").Matches("https://example.com/Login.aspx"));
            // ToString returns the text as given: no slash is added after a bare host, and user
            // info and query are kept.
            Assert.Equal("http://example.com", new WildcardUrl("http://example.com").ToString());
            Assert.Equal("http://u:p@example.com/login?x=1", new WildcardUrl("http://u:p@example.com/login?x=1").ToString());
        }

        [Fact]
        public void SortedCollectionComparerReportsEachSide()
        {
            var left = new List<int>();
            var right = new List<int>();
            var both = new List<int>();

            // Walking both sorted inputs: 1 is only on the left, 2 and 4 are in both, and 3 and 5
            // are only on the right. Each value goes to exactly one callback.
            SortedCollectionComparer.CompareSortedCollections(new[] { 1, 2, 4 }, new[] { 2, 3, 4, 5 }, Comparer<int>.Default, left.Add, right.Add, (l, r) => both.Add(l));

            Assert.Equal(new[] { 1 }, left);
            Assert.Equal(new[] { 3, 5 }, right);
            Assert.Equal(new[] { 2, 4 }, both);
        }

        [Fact]
        public void I18nUtilsReadsEachBundleAndFormats()
        {
            // Each bundle name selects its own resource set, and a non-empty result shows the key
            // exists there.
            Assert.False(string.IsNullOrEmpty(Core.I18nUtils.GetString("Strings", "Add")));
            Assert.False(string.IsNullOrEmpty(Core.I18nUtils.GetString("Errors", "PasswordBlank")));
            Assert.False(string.IsNullOrEmpty(Core.I18nUtils.GetString("DeviceSync", "LCMobileVersionTooLow", "1.0")));
            // The format string places its argument into the returned text.
            Assert.Contains("Mail", Core.I18nUtils.GetString("Strings", "TemplateFmt", "Mail"));
        }
    }
}
