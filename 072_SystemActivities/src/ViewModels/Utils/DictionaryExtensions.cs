/*
 * AsReadOnly wraps the dictionary rather than copying it, so later changes to the source show
 * through the returned view.
 */
using System.Collections.Generic;

namespace System.Activities.ViewModels.Utils
{
    internal static class DictionaryExtensions
    {
        public static IReadOnlyDictionary<TK, TV> AsReadOnly<TK, TV>(this IDictionary<TK, TV> dictionary) =>
            new System.Collections.ObjectModel.ReadOnlyDictionary<TK, TV>(dictionary);
    }
}
