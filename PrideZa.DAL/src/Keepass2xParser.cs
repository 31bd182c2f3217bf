/*
 * Builds DatabaseContents from a KeePass 2.x XML export. ReadDatabase checks the file, parses the
 * whole document through ReadRoot, then walks the Group elements depth first with ReadGroups.
 * ReadGroups adds each group before its entries and its subgroups, so a parent group always comes
 * before its children in contents.Groups. ParseEntry turns each Entry into an account whose fields
 * come from its String elements.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Linq;
using PrideZa.Core;

namespace PrideZa.DAL
{
    /// <summary>
    /// Reads the unencrypted XML export of KeePass 2.x, whose root element is "KeePassFile".
    /// Groups keep their nesting through ParentID; entry history is not read.
    /// </summary>
    public class Keepass2xParser : IReadOnlyDatabase
    {
        private readonly string _fileName;
        private readonly ILogProvider _logger;

        public Keepass2xParser(string fileName, ILogProvider logger)
        {
            _fileName = fileName;
            // A null logger falls back to ConsoleLogger, so the later Log calls need no null
            // check.
            _logger = logger ?? new ConsoleLogger();
        }

        public bool CanLoadContents()
        {
            try
            {
                // Any failure, such as a missing file or malformed XML, counts as not loadable
                // instead of being thrown.
                return ReadRoot() != null;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Throws for a missing file or a missing "KeePassFile" root. A bad group or entry is
        /// logged and skipped.
        /// </summary>
        public DatabaseContents ReadDatabase()
        {
            if (!File.Exists(_fileName))
            {
                throw new PrideZaException("File does not exist", 232);
            }

            // Malformed XML is not caught here, so the parser's exception reaches the caller.
            var root = ReadRoot();
            if (root == null || root.Element("Root") == null)
            {
                throw new PrideZaException("Invalid Keepass 2.x XML File", 233);
            }

            var contents = new DatabaseContents();
            // Groups directly under Root get a null ParentID and so sit at the top level.
            ReadGroups(root.Element("Root"), null, contents);
            return contents;
        }

        private XElement ReadRoot()
        {
            return XDocument.Parse(File.ReadAllText(_fileName, Encoding.UTF8), LoadOptions.None).Element("KeePassFile");
        }

        /// <summary>
        /// Adds each group below the given element, its entries and its own subgroups.
        /// </summary>
        private void ReadGroups(XElement parent, string parentId, DatabaseContents contents)
        {
            foreach (var element in parent.Elements("Group"))
            {
                IGroup group;
                try
                {
                    // A group without a UUID or Name element throws on .Value. The continue then
                    // skips its entries and its whole subtree as well.
                    group = new GroupBase
                    {
                        ID = element.Element("UUID").Value,
                        Name = element.Element("Name").Value,
                        ParentID = parentId
                    };
                }
                catch (Exception e)
                {
                    _logger.Log("Error parsing group: " + e.Message, true);
                    continue;
                }

                contents.Groups.Add(group);
                foreach (var entry in element.Elements("Entry"))
                {
                    try
                    {
                        // A bad entry is skipped on its own; the group's other entries and its
                        // subgroups are still read.
                        contents.Accounts.Add(ParseEntry(entry, group.ID));
                    }
                    catch (Exception e)
                    {
                        _logger.Log("Error parsing account: " + e.Message, true);
                    }
                }

                _logger.Log($"Parsed group '{group.Name}'", StatusMessage.StatusMessageType.Other);
                ReadGroups(element, group.ID, contents);
            }
        }

        /// <summary>
        /// Title and Notes fill the account itself; every other string becomes a field, with
        /// Password hidden and URL marked as a link.
        /// </summary>
        private static IAccount ParseEntry(XElement entry, string parentId)
        {
            // A missing UUID, Times or time element, or a date the current culture cannot parse,
            // throws here, and the caller skips this entry.
            var times = entry.Element("Times");
            var account = new AccountBase
            {
                ID = entry.Element("UUID").Value,
                ParentID = parentId,
                Created = DateTime.Parse(times.Element("CreationTime").Value),
                Modified = DateTime.Parse(times.Element("LastModificationTime").Value)
            };

            // i counts only the generic fields, so Title and Notes take no sort index. For
            // example, strings Title, UserName, Password and URL give UserName 0, Password 1 and
            // URL 2.
            int i = 0;
            foreach (var str in entry.Elements("String"))
            {
                var key = str.Element("Key").Value;
                var value = str.Element("Value").Value;
                switch (key)
                {
                    case "Title":
                        account.Name = value;
                        break;
                    case "Notes":
                        account.Notes = value;
                        break;
                    default:
                        // Keys are matched case-sensitively, so only the exact names Password and
                        // URL get their metadata; every other key gets None.
                        account.Fields.Add(new FieldBase
                        {
                            Name = key,
                            Value = value,
                            SortIndex = i++,
                            Meta = key == "Password" ? FieldMetaData.Password : key == "URL" ? FieldMetaData.Url : FieldMetaData.None
                        });
                        break;
                }
            }

            return account;
        }
    }
}
