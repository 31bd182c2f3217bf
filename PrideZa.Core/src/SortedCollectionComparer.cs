/*
 * Walks two collections that are sorted by the same comparer in one merge-style pass. It calls one
 * callback for items only in the first collection, one for items only in the second, and one for
 * each matched pair. EnumerableIterator wraps an enumerator with an already-advanced current item
 * and a HasCurrent flag, so the loops can test for exhaustion before reading.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

namespace PrideZa.Core
{
    /// <summary>
    /// Based off of this StackOverflow post:
    /// 
    /// http://stackoverflow.com/questions/965126/how-to-efficiently-compare-two-large-sorted-collections-and-find-what-is-missing
    /// 
    /// Given two SORTED collections, perform actions depending on present/missing
    /// </summary>
    public class SortedCollectionComparer
    {
        /// <summary>
        /// Both inputs must already be sorted by comparer; for example, source [1,3,4] and
        /// destination [2,3,5] give left(1), right(2), both(3,3), left(4), then right(5). Equal
        /// items pair one-for-one, so source [3,3] against [3] gives both(3,3) and then left(3).
        /// </summary>
        public static void CompareSortedCollections<T>(IEnumerable<T> source, IEnumerable<T> destination, IComparer<T> comparer, Action<T> onLeftOnly, Action<T> onRightOnly, Action<T, T> onBoth) {
            var sourceEnumerator = new EnumerableIterator<T>(source);
            var destEnumerator = new EnumerableIterator<T>(destination);

            while (sourceEnumerator.HasCurrent && destEnumerator.HasCurrent) {
                // The outer loop has already checked that the destination has an item, and this
                // loop never advances the destination.
                while (sourceEnumerator.HasCurrent  && comparer.Compare(sourceEnumerator.Current, destEnumerator.Current) < 0) {
                    onLeftOnly(sourceEnumerator.Current);
                    sourceEnumerator.MoveNext();            
                }

                while (sourceEnumerator.HasCurrent && destEnumerator.HasCurrent && comparer.Compare(sourceEnumerator.Current, destEnumerator.Current) > 0) {
                    onRightOnly(destEnumerator.Current);
                    destEnumerator.MoveNext();
                }                

                while (sourceEnumerator.HasCurrent && destEnumerator.HasCurrent && comparer.Compare(sourceEnumerator.Current, destEnumerator.Current) == 0) {
                    onBoth(sourceEnumerator.Current, destEnumerator.Current);
                    sourceEnumerator.MoveNext();
                    destEnumerator.MoveNext();
                }                
            }

            // Once either side runs out, everything left on the other side has no partner.
            while (sourceEnumerator.HasCurrent) {
                onLeftOnly(sourceEnumerator.Current);
                sourceEnumerator.MoveNext();
            }

            while (destEnumerator.HasCurrent) {
                onRightOnly(destEnumerator.Current);
                destEnumerator.MoveNext();
            }
        }
    }

    /// <summary>
    /// Mimics data reader (from stackoverflow post)
    /// </summary>
    /// <typeparam name="T"></typeparam>
    internal class EnumerableIterator<T>
    {
        private readonly IEnumerator<T> _enumerator;

        public EnumerableIterator(IEnumerable<T> enumerable)
        {
            _enumerator = enumerable.GetEnumerator();
            // Advancing once here makes HasCurrent valid straight after construction; an empty
            // sequence starts with HasCurrent false.
            MoveNext();
        }

        public bool HasCurrent { get; private set; }

        public T Current { get { return _enumerator.Current; } }

        public void MoveNext()
        {
            HasCurrent = _enumerator.MoveNext();
        }
    }
}
