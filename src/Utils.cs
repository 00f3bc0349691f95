using System;
using System.Collections.Generic;
using System.Linq;
using Quest.PowerGUI.Engine.Shell;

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

        /// <summary>Gets the children of a container; none for a null container.</summary>
        public static IEnumerable<IItem> EnsureGetSubItems(this IContainer container)
        {
            return container.EnsureGetSubItems<IItem>();
        }

        /// <summary>Visits the item and all the items under it.</summary>
        public static void TreeWalk(this IItem root, Action<IItem> action)
        {
            if (root == null)
                return;
            action(root);
            foreach (IItem item in (root as IContainer).EnsureGetSubItems().ToList())
                item.TreeWalk(action);
        }

        /// <summary>Visits the items under root and removes those for which the predicate is true.</summary>
        public static void TreeWalkToDelete(this IItem root, Func<IItem, bool> predicate)
        {
            IContainer container = root as IContainer;
            if (container == null)
                return;
            for (int i = container.Items.Count - 1; i >= 0; i--)
            {
                if (predicate(container.Items[i]))
                    container.Items.RemoveAt(i);
                else
                    container.Items[i].TreeWalkToDelete(predicate);
            }
        }

        /// <summary>Visits the items under root together with their parents.</summary>
        public static void ForeachChild(this IContainer root, Action<IItem, IContainer> action)
        {
            foreach (IItem item in root.EnsureGetSubItems().ToList())
            {
                action(item, root);
                if (item is IContainer)
                    ((IContainer)item).ForeachChild(action);
            }
        }

        /// <summary>Determines whether the item is a navigation node.</summary>
        public static bool IsNodeBaseObject(this IItem item)
        {
            return item is NodeScriptItem;
        }

        public static void RemovePPID(this IItem item, Guid powerPackId)
        {
            item.PowerPackIDs.Remove(powerPackId);
        }

        /// <summary>Puts the items in front of the list.</summary>
        public static void AddToFirst<T>(this List<T> list, IEnumerable<T> items)
        {
            list.InsertRange(0, items);
        }

        /// <summary>Reads a version; 0.0 for a text that is no version.</summary>
        public static Version StringToVersion(this string text)
        {
            Version version;
            return Version.TryParse(text, out version) ? version : new Version();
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
