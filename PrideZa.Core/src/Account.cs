/*
 * Models one stored account and its XML round trip. ToXElement writes the account's text as
 * HTML-encoded elements and its dates in the sortable "s" pattern, and FromXElement reverses both
 * with HtmlDecode and DateTime.Parse. Clone and DeriveTemplate copy the field list field by field,
 * so the copy and the original never share field objects. CompareTo orders accounts by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using Galrador;

namespace PrideZa.Core
{
    /// <summary>
    /// Default functionality for IAccount objects.
    /// </summary>
    public class AccountBase : IAccount, INestable, IFieldContainer, IComparable
    {
        #region IAccount Members

        /// <summary>
        /// Account identifier.
        /// </summary>
        public virtual string ID { get; set; }

        /// <summary>
        /// Account name.
        /// </summary>
        public virtual string Name { get; set; }

        /// <summary>
        /// ID of the Group containing this account.
        /// </summary>
        public virtual string ParentID { get; set; }

        /// <summary>
        /// Account type.
        /// </summary>
        public virtual ITemplate Template { get; set; }

        /// <summary>
        /// Date created.
        /// </summary>
        public virtual DateTime Created { get; set; }

        /// <summary>
        /// Date last modified.
        /// </summary>
        public virtual DateTime Modified { get; set; }

        /// <summary>
        /// Name of the icon.
        /// </summary>
        public virtual string Icon { get; set; }

        /// <summary>
        /// List of fields contained by this account.
        /// </summary>
        public virtual IList<IField> Fields { get; set; }

        /// <summary>
        /// Optional notes.
        /// </summary>
        public virtual string Notes { get; set; }

        /// <summary>
        /// Auto-type commands.
        /// </summary>
        public virtual AutoType.AutoTypeConfiguration AutoTypeConfig { get; set; }
        #endregion

        /// <summary>
        /// Default Constructor.
        /// </summary>
        public AccountBase()
        {
            Created = DateTime.Now;
            Modified = DateTime.Now;
            Fields = new List<IField>();
            ID = Utils.GenID(true);
            Icon = string.Empty;
            AutoTypeConfig = new AutoType.AutoTypeConfiguration();
        }

        /// <summary>
        /// Create a deep copy of this account.
        /// </summary>
        /// <returns>A deep copy.</returns>
        public virtual IAccount Clone()
        {
            // The copy keeps the same ID, so it stands for the same account rather than a new one.
            // Auto-type commands are rebuilt from their text form instead of being shared. The
            // template is cloned only when one is set.
            var acct = new AccountBase()
            {
                Created = this.Created,
                Icon = this.Icon,
                ID = this.ID,
                Modified = this.Modified,
                Name = this.Name,
                Notes = this.Notes,
                AutoTypeConfig = new AutoType.AutoTypeConfiguration(this.AutoTypeConfig.ToString()),
                ParentID = this.ParentID,
                Template = this.Template == null ? null : this.Template.Clone()
            };
            // acct.Fields starts as the empty list made by the constructor, so only clones end up
            // in it.
            foreach (IField field in Fields)
            {
                acct.Fields.Add(field.Clone());
            }
            return acct;
        }

        /// <summary>
        /// Generates a template from an account.
        /// </summary>
        /// <returns>A template corresponding to this account.</returns>
        public virtual ITemplate DeriveTemplate()
        {
            // The derived template is not user-editable and is named with the localized
            // "TemplateFmt" string, with the account name as its argument. Its fields are clones,
            // so editing the template leaves the account untouched.
            var template = new TemplateBase()
            {
                CanUserEdit = false,
                Name = I18nUtils.GetString("Strings", "TemplateFmt", new[] {Name}),
                ShowNotes = true,
            };
            foreach (IField field in Fields)
            {
                template.Fields.Add(field.Clone());
            }
            return template;
        }

        /// <summary>
        /// Exports an Account to an XElement structure suitable for serialization.
        /// </summary>
        /// <returns>An account XElement.</returns>
        public XElement ToXElement()
        {
            /* <account id="">
             *  <title />
             *  <typeid />
             *  <creationtime />
             *  <lastmodtime />
             *  <icon />
             *  <shownotes />
             *  <notes />
             *  <fields>
             *      <field meta="">
             *          <title />
             *          <value />
             *      </field>
             *  </fields>
             *  <parentid />
             * </account>
             */

            var fieldsNode = new XElement("fields");
            // Each field is exported in its own try. A field that fails is reported on the console
            // and left out, and the rest of the account is still written.
            foreach (IField field in Fields)
            {
                try
                {
                    fieldsNode.Add(field.ToXElement());
                }
                catch (Exception e)
                {
                    Console.WriteLine("Error exporting field: {0}", e.Message);
                }
            }

            // A null ParentID gives an empty parentid element, which FromXElement reads back as
            // null. The typeid and shownotes elements are appended after this, so they follow the
            // fields in the output.
            var accountNode = new XElement("account",
                new XElement("title", HtmlUtils.HtmlEncode(Name)),
                new XElement("creationtime", Created.ToString("s")),
                new XElement("lastmodtime", Modified.ToString("s")),
                new XElement("icon", HtmlUtils.HtmlEncode(Icon)),
                new XAttribute("id", HtmlUtils.HtmlEncode(ID)),
                new XElement("notes", HtmlUtils.HtmlEncode(Notes)),
                new XElement("parentid", HtmlUtils.HtmlEncode(ParentID)),
                fieldsNode
                );
            // Without a template, typeid is written empty and shownotes is written as "true". A
            // reload then yields a TemplateBase with an empty ID that shows notes.
            if (Template == null)
            {
                accountNode.Add(new XElement("typeid", string.Empty));
                accountNode.Add(new XElement("shownotes", true));
            }
            else
            {
                accountNode.Add(new XElement("typeid", HtmlUtils.HtmlEncode(Template.ID)));
                // Boolean's ToString writes "True" or "False". Boolean.Parse in FromXElement
                // accepts either case, so both this branch and the one above read back.
                accountNode.Add(new XElement("shownotes", HtmlUtils.HtmlEncode(Template.ShowNotes.ToString())));
            }

            return accountNode;
        }

        /// <summary>
        /// Parses an account XElement.
        /// </summary>
        /// <param name="element">XElement to be parsed.</param>
        /// <returns>An Account object.</returns>
        public static IAccount FromXElement(XElement element)
        {
            // acct is declared outside the try only so it can be returned after it; every path
            // either assigns it or throws.
            IAccount acct = null;
            try
            {
                // A missing parentid, title, icon, notes, typeid or shownotes element, or a
                // missing id attribute, throws on .Value. The outer catch turns that into "Invalid
                // account". Only creationtime and lastmodtime fall back to the current time when
                // absent. An empty parentid becomes null.
                string parentId = HtmlUtils.HtmlDecode(element.Element("parentid").Value);
                // The template built here carries only the ID and ShowNotes read from the file;
                // its other members keep TemplateBase defaults.
                acct = new AccountBase()
                {
                    Name = HtmlUtils.HtmlDecode(element.Element("title").Value),
                    Created = DateTime.Parse((element.Element("creationtime")
                        ?? new XElement("creationtime", DateTime.Now.ToString("s"))).Value),
                    Modified = DateTime.Parse((element.Element("lastmodtime")
                        ?? new XElement("lastmodtime", DateTime.Now.ToString("s"))).Value),
                    Icon = HtmlUtils.HtmlDecode(element.Element("icon").Value),
                    ID = HtmlUtils.HtmlDecode(element.Attribute("id").Value),
                    Notes = HtmlUtils.HtmlDecode(element.Element("notes").Value),
                    ParentID = string.IsNullOrEmpty(parentId) ? null : parentId,
                    Template = new TemplateBase()
                    {
                        ID = HtmlUtils.HtmlDecode(element.Element("typeid").Value),
                        ShowNotes = Boolean.Parse(element.Element("shownotes").Value),
                    },
                };
                // A missing fields element yields an account with no fields. Each field is parsed
                // in its own try, so a bad field is logged and skipped and never reaches the outer
                // catch.
                foreach (var fieldNode in (element.Element("fields") ?? new XElement("fields")).Elements("field"))
                {
                    try
                    {
                        acct.Fields.Add(FieldBase.FromXElement(fieldNode));
                    }
                    catch
                    {
                        Console.WriteLine("Invalid field in account '{0}'", acct.Name);
                    }
                }
            }
            catch
            {
                throw new Exception("Invalid account");
            }
            return acct;
        }

        /// <summary>
        /// For presentation display.
        /// </summary>
        /// <returns>{Name} ({ID})</returns>
        public override string ToString()
        {
            // For example, Name "Mail" and ID "abc" give "Mail (abc)".
            return string.Format("{0} ({1})", Name, ID);
        }

        /// <summary>
        /// Accounts are ordered by name, ignoring case under the invariant culture. Any object that
        /// is not an IAccount, null included, gets 1, so this account sorts after it. A null Name
        /// sorts before any non-null name.
        /// </summary>
        public int CompareTo(object obj)
        {
            var acct = obj as IAccount;
            if (acct == null)
            {
                return 1;
            }
            return string.Compare(Name, acct.Name, StringComparison.InvariantCultureIgnoreCase);
        }
    }

    /// <summary>
    /// An account object. See AccountBase.
    /// </summary>
    /// <seealso cref="PrideZa.Core.AccountBase"/>
    public class Account : AccountBase
    {
    }
}
