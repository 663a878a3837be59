using System.Collections;
using UiPath.UIAutomationNext.Enums;

namespace UiPath.Semantic.Activities.Models;

/// <summary>
/// Container which gathers multiple <see cref="ExecutionCacheEntry"/> and also had a unique, computed hash.
/// </summary>
internal class ExecutionCacheContainer : IList<ExecutionCacheEntry>
{
    private readonly List<ExecutionCacheEntry> _cache;

    /// <summary>
    /// Initializes a new instance of the <see cref="ExecutionCacheContainer"/> class.
    /// </summary>
    /// <param name="identifier">Container identifier.</param>
    public ExecutionCacheContainer(string identifier)
    {
        Identifier = identifier;
        _cache = new();
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ExecutionCacheContainer"/> class.
    /// </summary>
    /// <param name="entries">Entries to add.</param>
    /// <param name="identifier">Container identifier.</param>
    public ExecutionCacheContainer(IEnumerable<ExecutionCacheEntry> entries, string identifier)
    {
        Identifier = identifier;
        // Entries are copied as given; unlike Add, this does not collapse duplicate keys.
        _cache = new(entries);
    }

    /// <summary>
    /// Gets the unique, computed identifier of the container.
    /// </summary>
    public string Identifier { get; }

    public IEnumerator<ExecutionCacheEntry> GetEnumerator() => _cache.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    /// <summary>
    /// Null items are dropped silently.
    /// </summary>
    public void Add(ExecutionCacheEntry item)
    {
        if (item == null)
        {
            return;
        }

        // Any existing entry with the same key is removed first, whatever its Type, and the new
        // entry is appended at the end.
        var firstOrDefault = _cache.FirstOrDefault(e => e.Key == item.Key);
        if (firstOrDefault != null)
        {
            _cache.Remove(firstOrDefault);
        }

        _cache.Add(item);
    }

    public void Clear() => _cache.Clear();

    /// <summary>
    /// Compares by reference, since ExecutionCacheEntry does not override equality.
    /// </summary>
    public bool Contains(ExecutionCacheEntry item) => _cache.Contains(item);

    public void CopyTo(ExecutionCacheEntry[] array, int arrayIndex) => _cache.CopyTo(array, arrayIndex);

    public bool Remove(ExecutionCacheEntry item) => _cache.Remove(item);

    public int Count => _cache.Count;

    public bool IsReadOnly => false;

    public int IndexOf(ExecutionCacheEntry item) => _cache.IndexOf(item);

    /// <summary>
    /// Insert and the indexer setter skip the key check that Add applies.
    /// </summary>
    public void Insert(int index, ExecutionCacheEntry item) => _cache.Insert(index, item);

    public void RemoveAt(int index) => _cache.RemoveAt(index);

    public ExecutionCacheEntry this[int index]
    {
        get => _cache[index];
        set => _cache[index] = value;
    }

    /// <summary>
    /// Both key and type must match; returns null when no entry does.
    /// </summary>
    public ExecutionCacheEntry GetEntry(string fieldTargetIdentifier, UIElementType rawElemElementType) =>
        _cache.FirstOrDefault(f => f.Key == fieldTargetIdentifier && f.Type == rawElemElementType);
}
