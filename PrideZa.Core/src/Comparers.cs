/*
 * Provides sort and equality helpers as classes nested inside an otherwise empty Comparers class.
 * One orders DictionaryEntry items by the English name of the CultureInfo they hold. One matches
 * strings while ignoring case. One orders fields either as DictionaryEntry values or as IField
 * objects.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace PrideZa.Core
{
    public class Comparers
    {
        public Comparers() { }

        /// <summary>
        /// Used to sort CultureInfo by English name.
        /// </summary>
        public class CultureInfoEnglishNameComparer : IComparer<System.Collections.DictionaryEntry>
        {
            /// <summary>
            /// CaseInsensitiveComparer's parameterless constructor takes the thread's current
            /// culture when the comparer is created, so later culture changes do not affect this
            /// instance.
            /// </summary>
            private System.Collections.CaseInsensitiveComparer comp = new System.Collections.CaseInsensitiveComparer();

            public int Compare(System.Collections.DictionaryEntry x, System.Collections.DictionaryEntry y)
            {
                // An entry whose value is null or not a CultureInfo is compared under the
                // invariant culture's English name, so mixed entries still sort without throwing.
                return comp.Compare((x.Value as CultureInfo ?? CultureInfo.InvariantCulture).EnglishName,
                    (y.Value as CultureInfo ?? CultureInfo.InvariantCulture).EnglishName);
            }
        }

        /// <summary>
        /// Used to compare string objects.
        /// </summary>
        public class FieldEqualityComparer : IEqualityComparer<string>
        {
            public bool Equals(string x, string y)
            {
                // Null compares equal only to null; non-null strings differing only in case, such
                // as "Title" and "TITLE", are equal.
                return string.Equals(x, y, StringComparison.InvariantCultureIgnoreCase);
            }

            public int GetHashCode(string obj)
            {
                return obj.ToLower().GetHashCode();
            }
        }

        /// <summary>
        /// Used to compare IField objects.
        /// </summary>
        public class FieldComparer : IComparer<System.Collections.DictionaryEntry>, IComparer<IField>
        {
            public int Compare(System.Collections.DictionaryEntry x, System.Collections.DictionaryEntry y)
            {
                // The checks fall through in order, so an entry pair is ordered by SortIndex when
                // both values are fields, even if their keys differ.
                if (x.Value is IField && y.Value is IField)
                {
                    return ((IField)x.Value).SortIndex.CompareTo(((IField)y.Value).SortIndex);
                }
                // Integer keys compare numerically, so key 2 sorts before key 10, which would be
                // reversed by the string comparison below.
                if (x.Key is int && y.Key is int)
                {
                    return ((int)x.Key).CompareTo((int)y.Key);
                }
                // A null key is treated as an empty string, so it sorts before non-empty keys
                // under this culture-sensitive comparison.
                return (x.Key ?? string.Empty).ToString().CompareTo(
                    (y.Key ?? string.Empty).ToString());
            }

            public int Compare(IField x, IField y)
            {
                // Nulls sort first: (null, field) gives -1, (field, null) gives 1, and two nulls
                // are equal.
                if (x == null)
                {
                    if (y == null)
                    {
                        return 0;
                    }
                    return -1;
                }
                if (y == null)
                {
                    return 1;
                }
                return x.SortIndex.CompareTo(y.SortIndex);
            }
        }
    }
}
