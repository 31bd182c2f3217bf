using System.Xml.Linq;

namespace PrideZa.Core
{
    /// <summary>
    /// A reusable set of fields identified by ID; the fields come from IFieldContainer.
    /// </summary>
    public interface ITemplate : IFieldContainer
    {
        string ID { get; set; }

        string Name { get; set; }

        bool ShowNotes { get; set; }

        /// <summary>
        /// Only records whether users may edit; this interface enforces nothing.
        /// </summary>
        bool CanUserEdit { get; set; }

        /// <summary>
        /// Takes a snapshot of the current state of the template and
        /// returns it as an XElement.  Any changes to the template
        /// won't be reflected in the snapshot.
        /// </summary>
        /// <returns>An XElement representation of this template</returns>
        XElement ToXElement();

        /// <summary>
        /// Makes a copy of this template object.  Changes to the original template
        /// object won't be reflected in the clone.
        /// </summary>
        /// <returns>
        /// A snapshot of the original template
        /// </returns>
        ITemplate Clone();
    }
}
