using System;
using System.Collections.Generic;
using System.Linq;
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

        /// <summary>
        /// Merges two databases by ID, treating the local one as primary: items found on one side
        /// only are kept, an account on both sides takes the later Modified (local on a tie), and
        /// groups and templates on both sides are taken from local.
        /// </summary>
        public static DatabaseContents SynchronizeDatabases(DatabaseContents local, DatabaseContents remote)
        {
            var result = new DatabaseContents();
            Merge(local.Accounts, remote.Accounts, result.Accounts, a => a.ID, (l, r) => r.Modified > l.Modified ? r : l);
            Merge(local.Groups, remote.Groups, result.Groups, g => g.ID, (l, r) => l);
            Merge(local.Templates, remote.Templates, result.Templates, t => t.ID, (l, r) => l);
            return result;
        }

        private static void Merge<T>(List<T> local, List<T> remote, List<T> result, Func<T, string> id, Func<T, T, T> pick)
        {
            SortedCollectionComparer.CompareSortedCollections(
                local.OrderBy(id, StringComparer.Ordinal), remote.OrderBy(id, StringComparer.Ordinal),
                Comparer<T>.Create((x, y) => string.CompareOrdinal(id(x), id(y))),
                result.Add, result.Add, (l, r) => result.Add(pick(l, r)));
        }
    }
}
