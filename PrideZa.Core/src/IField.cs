using System.Xml.Linq;

namespace PrideZa.Core
{
    /// <summary>
    /// A single named value held in an IFieldContainer, such as a template.
    /// </summary>
    public interface IField
    {
        string Name { get; set; }

        string Value { get; set; }

        /// <summary>
        /// Holds bit flags, so a field may carry several at once, or None.
        /// </summary>
        FieldMetaData Meta { get; set; }

        int SortIndex { get; set; }

        /// <summary>
        /// Takes a snapshot of the current state of the field and
        /// returns it as an XElement.  Any changes to the field
        /// won't be reflected in the snapshot. 
        /// </summary>
        /// <returns>An XElement representation of this field</returns>
        XElement ToXElement();

        /// <summary>
        /// Makes a copy of this field object.  Changes to the original field
        /// object won't be reflected in the clone.
        /// </summary>
        /// <returns>
        /// A snapshot of the original field
        /// </returns>
        IField Clone();
    }
}
