using System.Collections.Generic;
using PrideZa.Core;

namespace PrideZa.DAL
{
    /// <summary>
    /// Container holding all items that are saved in a PrideZa file.
    /// </summary>
    public class DatabaseContents
    {
        /// <summary>
        /// Gets or sets the accounts contained within a PrideZa file.
        /// </summary>
        public List<IAccount> Accounts { get; set; }

        /// <summary>
        /// Gets or sets the groups contained within a PrideZa file.
        /// </summary>
        public List<IGroup> Groups { get; set; }

        /// <summary>
        /// Gets or sets the templates contained within a PrideZa file.
        /// </summary>
        public List<ITemplate> Templates { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DatabaseContents"/> class.
        /// </summary>
        public DatabaseContents()
        {
            // All three lists start empty rather than null, so a new instance can be saved as an
            // empty database and callers can add items without null checks.
            Accounts = new List<IAccount>();
            Groups = new List<IGroup>();
            Templates = new List<ITemplate>();
        }
    }
}
