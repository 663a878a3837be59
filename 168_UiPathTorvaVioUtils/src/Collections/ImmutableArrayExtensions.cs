using System.Collections.Immutable;

namespace UiPath.TorvaVio.Utils
{
    internal static class ImmutableArrayExtensions
    {
        /// <summary>
        /// An empty array in place of a default (uninitialized) one, such as a collection missing
        /// from deserialized data.
        /// </summary>
        public static ImmutableArray<T> DefaultToEmpty<T>(this ImmutableArray<T> array)
        {
            return array.IsDefault ? ImmutableArray<T>.Empty : array;
        }
    }
}
