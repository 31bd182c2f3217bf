/*
 * Describes an account template as an ID, a name, two flags and an ordered list of fields. It
 * writes the template to a "template" XElement whose "fields" child holds each field's own
 * element, and it reads that shape back through FieldBase.FromXElement. Clone copies the template
 * with the same ID and a copy of each field. In both directions a single bad field is reported to
 * the console and skipped rather than failing the whole template.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using Galrador;

namespace PrideZa.Core
{
    /// <summary>
    /// Default template functionality.
    /// </summary>
    public class TemplateBase : ITemplate, IFieldContainer
    {
        #region ITemplate Members

        public virtual string ID { get; set; }
        public virtual string Name { get; set; }
        public virtual bool ShowNotes { get; set; }
        public virtual IList<IField> Fields { get; set; }
        public virtual bool CanUserEdit { get; set; }
        #endregion

        /// <summary>
        /// Default constructor.
        /// </summary>
        public TemplateBase()
        {
            // New templates are editable and show notes by default, and they get a fresh ID from
            // Utils.GenID.
            CanUserEdit = true;
            ID = Utils.GenID(true);
            ShowNotes = true;
            // The list must exist before use, since FromXElement and Clone add to Fields straight
            // after construction.
            Fields = new List<IField>();
        }

        /// <summary>
        /// Exports the template to an XElement structure suitable for serialization.
        /// </summary>
        /// <returns>A template XElement.</returns>
        public XElement ToXElement()
        {
            var fieldsNode = new XElement("fields");
            foreach (var field in Fields)
            {
                try
                {
                    // A field that fails to export is written to the console and left out, so the
                    // resulting XML silently lacks it.
                    fieldsNode.Add(field.ToXElement());
                }
                catch (Exception e)
                {
                    Console.WriteLine("Error exporting field: {0}", e.Message);
                }
            }
            // The flags are written with bool.ToString as "True" or "False", which Boolean.Parse
            // in FromXElement reads back. Name and ID are HTML-encoded here and decoded on read.
            var templateNode = new XElement("template",
                new XElement("title", HtmlUtils.HtmlEncode(Name)),
                new XAttribute("canuseredit", CanUserEdit.ToString()),
                new XAttribute("id", HtmlUtils.HtmlEncode(ID)),
                new XAttribute("shownotes", ShowNotes.ToString()),
                fieldsNode
                );

            return templateNode;
        }

        /// <summary>
        /// Parses a template XElement.
        /// </summary>
        /// <param name="element">XElement to be parsed.</param>
        /// <returns>A Template object.</returns>
        public static ITemplate FromXElement(XElement element)
        {
            try
            {
                // A missing title, id, canuseredit or shownotes node, or a flag that is not a
                // boolean, throws here and is turned into "Invalid template" below.
                ITemplate t = new TemplateBase()
                {
                    Name = HtmlUtils.HtmlDecode(element.Element("title").Value),
                    CanUserEdit = Boolean.Parse(element.Attribute("canuseredit").Value),
                    ID = HtmlUtils.HtmlDecode(element.Attribute("id").Value),
                    ShowNotes = Boolean.Parse(element.Attribute("shownotes").Value),
                };
                // A template element with no "fields" child yields a template with an empty field
                // list instead of an error.
                foreach (XElement fieldNode in (element.Element("fields") ?? new XElement("fields")).Elements("field"))
                {
                    try
                    {
                        t.Fields.Add(FieldBase.FromXElement(fieldNode));
                    }
                    catch
                    {
                        // The bad field is dropped and parsing continues, so the returned template
                        // can have fewer fields than the XML.
                        Console.WriteLine("Invalid field in template '{0}'", t.Name);
                    }
                }
                return t;
            }
            catch
            {
                // Only this generic message reaches the caller; the underlying parse error is not
                // attached.
                throw new Exception("Invalid template");
            }
        }

        #region IClonable Members

        public virtual ITemplate Clone()
        {
            // The constructor's fresh ID is overwritten, so the copy shares the original's ID. Its
            // field list is new, and each field is copied through its own Clone.
            var c = new TemplateBase()
            {
                CanUserEdit = this.CanUserEdit,
                ID = this.ID,
                Name = this.Name,
                ShowNotes = this.ShowNotes,
            };
            foreach (var field in this.Fields)
            {
                c.Fields.Add(field.Clone());
            }

            return c;
        }

        #endregion

        public override string ToString()
        {
            // A template named "Login" with three fields shows as "Login (3 fields)".
            return string.Format("{0} ({1} fields)", Name, Fields.Count);
        }
    }

    /// <summary>
    /// An account Template. See TemplateBase.
    /// </summary>
    /// <seealso cref="PrideZa.Core.TemplateBase"/>
    public class Template : TemplateBase
    {
    }
}
