using System.Collections.Generic;
using System.Linq;

namespace Quest.PowerGUI
{
    /// <summary>
    /// Helpers for sequences and configuration trees.
    /// </summary>
    public static class Utils
    {
        /// <summary>Gets the sequence, or an empty one for null.</summary>
        public static IEnumerable<T> Ensure<T>(IEnumerable<T> source)
        {
            return source ?? Enumerable.Empty<T>();
        }

        /// <summary>Gets the children of type T of a container; none for a null container.</summary>
        public static IEnumerable<T> EnsureGetSubItems<T>(this IContainer container)
        {
            return container == null ? Enumerable.Empty<T>() : Ensure(container.Items).OfType<T>();
        }

        /// <summary>Copies a list.</summary>
        public static List<T> Clone<T>(this IList<T> list)
        {
            return new List<T>(list);
        }

        /// <summary>Tells whether two items are equal.</summary>
        public delegate bool Compare<T>(T x, T y);

        /// <summary>Determines whether two lists have the same count and pairwise equal items.</summary>
        public static bool IsListEquals<T>(IList<T> x, IList<T> y, Compare<T> compare)
        {
            if (x.Count != y.Count)
                return false;
            for (int i = 0; i < x.Count; i++)
            {
                if (!compare(x[i], y[i]))
                    return false;
            }
            return true;
        }

        /// <summary>Determines whether two sequences hold equal items in the same order.</summary>
        public static bool CompareTo<T>(IEnumerable<T> x, IEnumerable<T> y)
        {
            return x.SequenceEqual(y);
        }
    }
}
