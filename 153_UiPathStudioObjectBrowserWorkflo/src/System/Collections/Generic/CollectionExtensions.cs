// .NET's dictionary lookup with a default, which .NET Framework lacks (the part builds for net48).
namespace System.Collections.Generic;

internal static class CollectionExtensions
{
    public static TValue GetValueOrDefault<TKey, TValue>(this IReadOnlyDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue = default) =>
        dictionary.TryGetValue(key, out var value) ? value : defaultValue;
}
