/*
 * Builds a HashSet from a sequence and adds many items at once.
 */
using System.Collections.Generic;
using System.Linq;

namespace Chartplanner.Helper.Net.HashSet
{
    public static class HashSetUtils
    {
        public static System.Collections.Generic.HashSet<T> ToHashSet<T>(IEnumerable<T> source)
        {
            return new System.Collections.Generic.HashSet<T>(source);
        }

        public static bool AddRange<T>(this System.Collections.Generic.HashSet<T> @this, IEnumerable<T> items)
        {
            // & does not short-circuit, so every item is added. The result is true only when no
            // item was already present, and true for empty input.
            return items.Aggregate(true, (seed, i) => seed & @this.Add(i));
        }
    }
}
