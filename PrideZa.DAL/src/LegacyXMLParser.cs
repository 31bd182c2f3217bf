/*
 * Reads an XML password list whose root is pwlist into a DatabaseContents of accounts, groups and
 * templates, with no password involved. CanLoadContents is a cheap probe that only checks the root
 * element, while ReadDatabase walks every pwentry and type element and passes each field element
 * to ParseField. Groups are not stored as elements of their own; they come from each entry's group
 * text, and a local dictionary maps every distinct name to one generated ID. Errors are contained
 * per item: a bad field is logged and dropped, a bad entry or template is logged and skipped, and
 * parsing carries on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using PrideZa.Core;
using Galrador;

namespace PrideZa.DAL
{
    public class LegacyXMLParser : IReadOnlyDatabase
    {
        private readonly string _fileName;
        private readonly ILogProvider _logger;

        public LegacyXMLParser(string fileName, ILogProvider logger)
        {
            _fileName = fileName;
            // With a null logger, messages go to a ConsoleLogger, so the Log calls below never
            // need a null check.
            _logger = logger ?? new ConsoleLogger();
        }

        public bool CanLoadContents()
        {
            try
            {
                //Check the file without a password
                var file = File.ReadAllText(_fileName, Encoding.UTF8);
                var xDocument = XDocument.Parse(file, LoadOptions.None);
                // Element on an XDocument only looks at the root, so a pwlist nested deeper does
                // not count; any read or parse exception, including a missing file, yields false
                // instead of throwing.
                return xDocument.Element("pwlist") != null;
            }
            catch
            {
                return false;
            }
        }

        public DatabaseContents ReadDatabase()
        {
            // A missing file is reported with code 232, apart from the 233 used below for a parsed
            // file without a pwlist root; malformed XML is not caught and surfaces from
            // XDocument.Parse.
            if (!File.Exists(_fileName))
            {
                throw new PrideZaException("File does not exist", 232);
            }

            var file = File.ReadAllText(_fileName, Encoding.UTF8);
            var xDocument = XDocument.Parse(file, LoadOptions.None);
            var contents = new DatabaseContents();

            var pwList = xDocument.Element("pwlist");
            if (pwList == null)
            {
                throw new PrideZaException("Invalid Legacy Database", 233);
            }

            //Parse Accounts
            var entries = pwList.Elements("pwentry");
            // Maps each decoded group name to its generated ID; keys compare case-sensitively, so
            // Work and work become two groups.
            var groups = new Dictionary<string, string>();

            foreach (var element in entries)
            {
                // A missing child element makes .Value throw on null, and DateTime.Parse or
                // Convert.ToBoolean throw on text they reject; each of these drops only this
                // entry.
                try
                {
                    // The embedded template is a fresh object built from the entry's type and
                    // typeid, not a reference to any template parsed later from the type elements.
                    var account = new AccountBase
                                      {
                                          Name = element.Element("title").Value.HtmlDecode(),
                                          Icon = element.Element("icon").Value,
                                          Created = DateTime.Parse(element.Element("creationtime").Value),
                                          Modified = DateTime.Parse(element.Element("lastmodtime").Value),
                                          Notes = element.Element("notes").Value.HtmlDecode(),
                                          Template = new TemplateBase
                                                         {
                                                             Name = element.Element("type").Value.HtmlDecode(),
                                                             ID = element.Element("typeid").Value.HtmlDecode(),
                                                             ShowNotes = Convert.ToBoolean(element.Element("shownotes").Value)
                                                         }
                                      };

                    //Get their group
                    var group = (element.Element("group").Value).HtmlDecode();
                    // The first entry with a group name creates its ID and later ones reuse it,
                    // e.g. three entries in Email yield one group and three accounts sharing its
                    // ParentID.
                    if (groups.ContainsKey(group))
                    {
                        account.ParentID = groups[group];
                    }
                    else
                    {
                        var groupID = Utils.GenID(true);
                        account.ParentID = groupID;
                        groups.Add(group, groupID);
                    }

                    //Get their Fields
                    var fields = element.Element("fields").Elements("field");
                    // The sort index counts only the fields kept in Fields.
                    int i = 0;
                    foreach (var fieldElement in fields)
                    {
                        try
                        {
                            var field = ParseField(fieldElement);
                            // An autotype field, matched case-insensitively, goes into
                            // AutoTypeConfig and takes no index, so fields user, autotype, pass
                            // get SortIndex 0 and 1.
                            if (field.Name.Equals("autotype", StringComparison.InvariantCultureIgnoreCase))
                            {
                                account.AutoTypeConfig = new Core.AutoType.AutoTypeConfiguration(field.Value);
                            }
                            else
                            {
                                field.SortIndex = i++;
                                account.Fields.Add(field);
                            }
                        }
                        catch (Exception e)
                        {
                            // A failed field is logged and skipped, but the account itself is
                            // still kept.
                            _logger.Log(
                                     $"Error parsing field for account '{account.Name}: {e.Message}",
                                    true);
                        }
                    }

                    _logger.Log($"Parsed account '{account.Name}", StatusMessage.StatusMessageType.Other);
                    contents.Accounts.Add(account);
                    
                }
                catch (Exception e)
                {
                    _logger.Log("Error parsing account: " + e.Message, true);
                }
            }

            // Group names were decoded once when they were read.
            contents.Groups = groups.Select(g => new GroupBase{ ID = g.Value, Name = g.Key}).Cast<IGroup>().ToList();

            // Templates come from type elements directly under pwlist; unlike entries, their field
            // elements sit inside with no fields wrapper, and no autotype field is singled out.
            var templates = pwList.Elements("type");

            foreach (var element in templates)
            {
                try
                {
                    var template = new TemplateBase
                    {
                        Name = element.Element("title").Value.HtmlDecode(),
                        ID = element.Element("id").Value.HtmlDecode(),
                        ShowNotes = Convert.ToBoolean(element.Element("shownotes").Value)
                    };

                    //Get their Fields
                    var fields = element.Elements("field");
                    int i = 0;
                    foreach (var fieldElement in fields)
                    {
                        try
                        {
                            var field = ParseField(fieldElement);
                            field.SortIndex = i++;
                            template.Fields.Add(field);
                        }
                        catch (Exception e)
                        {
                            _logger.Log(
                                $"Error parsing field for account '{template.Name}: {e.Message}",
                                true);
                        }
                    }

                    _logger.Log($"Parsed template '{template.Name}", StatusMessage.StatusMessageType.Other);
                    contents.Templates.Add(template);
                }
                catch (Exception e)
                {
                    _logger.Log("Error parsing template: " + e.Message, true);
                }
            }

            // Only items that parsed are returned; skipped ones show up only in the log.
            return contents;
        }

        /// <summary>
        /// Turns one field element into an IField: the value is the decoded element text, and the
        /// name comes from the name attribute, or from that same text when the attribute is absent.
        /// </summary>
        private static IField ParseField(XElement fieldElement)
        {
            IField field = new FieldBase{Value = fieldElement.Value.HtmlDecode()};

            //Determine meta data
            var nameAttribute = fieldElement.Attribute("name");
            var fieldName = (nameAttribute == null ? fieldElement.Value : nameAttribute.Value).HtmlDecode();

            string cleanedName;

            // A name like ~}*PIN carries its type in the third character; requiring length over 3
            // leaves at least one character of real name, so ~}* alone is kept as a plain name.
            if (fieldName.Length > 3 && fieldName.StartsWith("~}"))
	        {
                // Asterisk and hash both mean Password and u means Url, each with the
                // three-character marker stripped; ! strips it with no meta, while a quote or any
                // other character keeps the whole name, e.g. ~}xFoo stays ~}xFoo with meta None.
                switch (fieldName[2])
                {
                    case '*':
                        field.Meta = FieldMetaData.Password;
                        cleanedName = fieldName.Substring(3);
                        break;
                    case 'u':
                        field.Meta = FieldMetaData.Url;
                        cleanedName = fieldName.Substring(3);
                        break;
                    case '#':
                        field.Meta = FieldMetaData.Password;
                        cleanedName = fieldName.Substring(3);
                        break;
                    case '!':
                        field.Meta = FieldMetaData.None;
                        cleanedName = fieldName.Substring(3);
                        break;
                    case '"':
                    default:
                        field.Meta = FieldMetaData.None;
                        cleanedName = fieldName;
                        break;
                }
	        }
            else
            {
                // Names without the marker keep whatever Meta FieldBase starts with; it is not set
                // here.
                cleanedName = fieldName;
            }

            // The name was decoded once already.
            field.Name = cleanedName;
            return field;
        }
    }
}
