using System.Collections.Generic;

namespace UiPath.Excel.Activities.QuickHandle
{
    internal static class EnumerableExtensions
    {
        /// <summary>
        /// The 0-based position of the first element equal to <paramref name="element"/>; false,
        /// with -1, when none is.
        /// </summary>
        public static bool TryGetElementFirstIndex<T>(this IEnumerable<T> source, T element, out int index)
        {
            index = 0;
            foreach (var item in source)
            {
                if (EqualityComparer<T>.Default.Equals(item, element))
                {
                    return true;
                }

                index++;
            }

            index = -1;
            return false;
        }
    }
}
