namespace UiPath.Shared.Extensions;

/// <summary>
/// Collection helpers shared by the workflow code: running an action per item and adding a range
/// to any collection.
/// </summary>
internal static class EnumerableExtensions
{
    public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
    {
        foreach (var item in items)
        {
            action(item);
        }
    }

    public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
    {
        foreach (var item in items)
        {
            collection.Add(item);
        }
    }
}
