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
    }
}
