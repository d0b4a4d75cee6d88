using System.Linq;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace LanviRa.Utils
{
    /// <summary>
    /// Set-style helpers built on LINQ Except, so duplicates and order are ignored.
    /// </summary>
    public static class Lists
    {
        /// <summary>
        /// Determines whether the two sets are equal via the default equality comparer for T
        /// </summary>
        /// <typeparam name="T">Type contained in the lists to be compared</typeparam>
        /// <param name="Left"></param>
        /// <param name="Right"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]

        public static bool Equal<T>(IEnumerable<T> Left, IEnumerable<T> Right)
        {
            // Set equality: [1,1,2] and [2,1] compare equal, because Except works on distinct
            // elements.
            return !Left.Except(Right).Any() && !Right.Except(Left).Any();
        }

        /// <summary>
        /// Determines whether a set contains another is contained in it 
        /// </summary>
        /// <typeparam name="T">Type contained in the lists to be compared</typeparam>
        /// <param name="Contained"> The list that is expected to be contained in the other</param>
        /// <param name="Container"> The list that is expected to contain the other </param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]

        public static bool Subset<T>(IEnumerable<T> Contained, IEnumerable<T> Container)
        {
            // An empty Contained is always a subset.
            return !Contained.Except(Container).Any();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]

        public static IEnumerable<T> Difference<T>(IEnumerable<T> a, IEnumerable<T> b)
        {
            // Deferred and distinct: the result is recomputed on each enumeration, and repeated
            // elements of a appear once.
            return a.Except(b);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]

        public static bool In<T>(T element, IEnumerable<T> list)
        {
            // Uses the default equality comparer for T.
            return list.Contains(element);
        }
    }
}
