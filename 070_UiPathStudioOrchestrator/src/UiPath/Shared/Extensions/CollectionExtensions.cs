using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace UiPath.Shared.Extensions
{
    internal static class CollectionExtensions
    {
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }

        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items)
            {
                action(item);
            }
        }
    }

    internal static class TextExtensions
    {
        private static readonly Regex DoubledNewLine = new Regex(@"(\r?\n)(\s*\r?\n)+");

        /// <summary>Collapses each run of blank lines into a single line break.</summary>
        public static string RemoveDoubledNewLine(this string text) => text == null ? null : DoubledNewLine.Replace(text, "$1");
    }
}
