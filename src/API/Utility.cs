using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace EltaRo.API
{
    public static class Utility
    {
        /// <summary>
        /// Puts the items in random order, in place (Fisher-Yates).
        /// </summary>
        public static void Shuffle<T>(IList<T> list)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = Random.Shared.Next(i + 1);
                (list[i], list[j]) = (list[j], list[i]);
            }
        }

        /// <summary>
        /// Cuts the text into consecutive parts of the given length; the last part is shorter when
        /// the text runs out. For example, "0107" in parts of 2 gives "01" and "07".
        /// </summary>
        public static IEnumerable<string> SplitInParts(string text, int length)
        {
            for (int i = 0; i < text.Length; i += length)
                yield return text.Substring(i, Math.Min(length, text.Length - i));
        }

        /// <summary>
        /// Sorts the collection in place with moves, so a list bound to it follows.
        /// </summary>
        public static void Sort<T>(ObservableCollection<T> collection, Comparison<T> comparison)
        {
            var sorted = collection.ToList();
            sorted.Sort(comparison);
            for (int i = 0; i < sorted.Count; i++)
                collection.Move(collection.IndexOf(sorted[i]), i);
        }
    }
}
