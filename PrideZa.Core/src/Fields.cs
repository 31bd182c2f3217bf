using System;
using System.Xml.Linq;

using Galrador;

namespace PrideZa.Core
{
    /// <summary>
    /// Basic field implementation.
    /// </summary>
    public class FieldBase : IField
    {
        #region IField Members

        /// <summary>
        /// The field's name.
        /// </summary>
        public virtual string Name { get; set; }

        /// <summary>
        /// The field's value.
        /// </summary>
        public virtual string Value { get; set; }

        /// <summary>
        /// The field's metadata.
        /// </summary>
        public virtual FieldMetaData Meta { get; set; }

        /// <summary>
        /// The lookup index.
        /// </summary>
        public virtual Int32 SortIndex { get; set; }
        #endregion

        /// <summary>
        /// Default constructor.
        /// </summary>
        public FieldBase()
        { }

        /// <summary>
        /// Exports the contents of the field to an XElement object suitable for serialization.
        /// </summary>
        /// <returns>A field XElement.</returns>
        public XElement ToXElement()
        {
            // Meta is written as its integer value, which Enum.Parse in FromXElement reads back.
            // Title and value are HTML-encoded here and decoded there, so both sides must change
            // together.
            var fieldNode = new XElement("field",
                new XElement("title", HtmlUtils.HtmlEncode(Name)),
                new XAttribute("meta", (int)Meta),
                new XAttribute("sortindex", SortIndex),
                new XElement("value", HtmlUtils.HtmlEncode(Value)));
            return fieldNode;
        }

        /// <summary>
        /// Parses a field XElement.
        /// </summary>
        /// <param name="element">The XElement.</param>
        /// <returns>A field.</returns>
        public static IField FromXElement(XElement element)
        {
            // A missing title or value element, or a missing meta or sortindex attribute, throws
            // instead of yielding a default. A sortindex outside the Int32 range also throws.
            IField f = new FieldBase
            {
                Name = HtmlUtils.HtmlDecode(element.Element("title").Value),
                Meta = (FieldMetaData)Enum.Parse(typeof(FieldMetaData), element.Attribute("meta").Value, true),
                SortIndex = Int32.Parse(element.Attribute("sortindex").Value),
                Value = HtmlUtils.HtmlDecode(element.Element("value").Value),
            };
            return f;
        }

        public virtual IField Clone()
        {
            // The result is always a FieldBase, even when cloning a Field.
            var f = new FieldBase()
            {
                Name = this.Name,
                Value = this.Value,
                Meta = this.Meta,
                SortIndex = SortIndex,
            };
            return f;
        }

        /// <summary>
        /// Displays the field's sort index and Name.
        /// </summary>
        /// <returns>#{sort index}: {Name} - {Value} ({Meta})</returns>
        public override string ToString()
        {
            return String.Format("#{0}: {1} - {2} ({3})", new[]
                {
                    SortIndex.ToString(), Name, Value, Meta.ToString()
                });
        }

        #region Metadata Accessors

        /// <summary>
        /// Compares <code>checkedFlag</code> to <code>flag</code> to determine if <code>flag</code> is set.
        /// </summary>
        /// <param name="metaDataToCheck">FieldMetaData flag that will be compared.</param>
        /// <param name="flag">Test flag.</param>
        /// <returns><code>True</code> if <code>flag</code> is set.</returns>
        public static bool GetMetaState(string metaDataToCheck, FieldMetaData flag)
        {
            // Accepts a member name in any case, comma-separated names or a number, and throws on
            // an unknown name.
            var checkedFlag = (FieldMetaData)Enum.Parse(typeof(FieldMetaData), metaDataToCheck, true);
            return GetMetaState(checkedFlag, flag);
        }

        /// <summary>
        /// Compares <code>metaDataToCheck</code> to <code>flag</code> to determine if <code>flag</code> is set.
        /// </summary>
        /// <param name="metaDataToCheck">FieldMetaData flag that will be compared.</param>
        /// <param name="flag">Test flag.</param>
        /// <returns><code>True</code> if <code>flag</code> is set.</returns>
        public static bool GetMetaState(FieldMetaData metaDataToCheck, FieldMetaData flag)
        {
            // Every bit of flag must be set, not just one. A flag with no bits set always gives
            // true.
            return (metaDataToCheck & flag) == flag;
        }
        #endregion
    }

    /// <summary>
    /// A field. See FieldBase.
    /// </summary>
    /// <seealso cref="PrideZa.Core.FieldBase"/>
    public class Field : FieldBase
    {
    }
}
