using System.Collections.Generic;
using System.Xml.Linq;

namespace PrideZa.Core
{
    /// <summary>
    /// A node in the group tree that holds subgroups and accounts and is linked to other nodes
    /// through INestable IDs.
    /// </summary>
    public interface IGroup : INestable
    {
        IList<IGroup> Groups { get; set; }
        IList<IAccount> Accounts { get; set; }
        /// <summary>
        /// Has no setter, unlike Groups and Accounts.
        /// </summary>
        IList<INestable> Children { get; }
        int SortIndex { get; set; }

        IGroup FindGroup(string groupId);
        IEnumerable<IGroup> Flatten();
        /// <summary>
        /// Makes a copy of this group object.  Changes to the original group
        /// object won't be reflected in the clone.
        /// </summary>
        /// <returns>
        /// A snapshot of the original group
        /// </returns>
        IGroup Clone();
        /// <summary>
        /// Takes a snapshot of the current state of the group and
        /// returns it as an XElement.  Any changes to the group
        /// won't be reflected in the snapshot. 
        /// </summary>
        /// <returns>An XElement representation of this group</returns>
        XElement ToXElement();
    }
}
