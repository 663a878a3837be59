using System.Collections;
using System.Reflection;

namespace UiPath.Semantic.Activities.Collection;

/// <inheritdoc cref="ITypedBagContainer" />
internal class TypedBagContainer : ITypedBagContainer
{
    public static readonly MethodInfo SSetMethod = typeof(TypedBagContainer).GetMethod(nameof(Set), BindingFlags.Instance | BindingFlags.Public);
    /// <summary>
    /// Cache of closed generic Set methods per value type. It is a plain Dictionary with no
    /// locking, so concurrent first use of a type can race.
    /// </summary>
    private static readonly Dictionary<Type, MethodInfo> sSetMethods = new();

    private readonly Dictionary<string, TypedBagEntry> _bag = new();

    /// <inheritdoc/>
    public ITypedBagContainer Set<T>(string key, T value, bool replace = true)
    {
        // Replace overwrites an existing key; otherwise Add throws on a duplicate key.
        if (replace)
        {
            _bag[key] = TypedBagEntry.Create(typeof(T), value);
        }
        else
        {
            _bag.Add(key, TypedBagEntry.Create(typeof(T), value));
        }

        return this;
    }

    /// <inheritdoc/>
    public T Get<T>(string key, T defaultValue = default)
    {
        if (!_bag.TryGetValue(key, out var entry))
        {
            return defaultValue;
        }

        // A stored value of another type, or a stored null, yields the default instead of
        // throwing.
        return entry.Value is T result ? result : defaultValue;
    }

    /// <inheritdoc/>
    public bool Has(string key)
    {
        return _bag.ContainsKey(key);
    }

    /// <inheritdoc/>
    public T Remove<T>(string key)
    {
        // A missing key returns default without throwing.
        if (!_bag.TryGetValue(key, out var entry))
        {
            return default;
        }

        _ = _bag.Remove(key);
        return entry.Value is T item ? item : default;
    }

    /// <inheritdoc/>
    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    /// <inheritdoc/>
    public IEnumerator<KeyValuePair<string, TypedBagEntry>> GetEnumerator()
    {
        return _bag.GetEnumerator();
    }

    /// <inheritdoc/>
    public void CopyTo(ITypedBagContainer container)
    {
        // The same implementation copies entries directly, which clears the target first, so keys
        // only in the target are lost.
        if (container is TypedBagContainer typedBag)
        {
            typedBag.CopyDictionary(_bag);
            return;
        }

        foreach (var item in _bag)
        {
            // If the bag contains another implementation we need to use invokation methods directly to make sure it receives the correct data bags keys and values
            var entry = item.Value;
            // Replace is true here, so keys already in the target are overwritten but the others
            // are kept, unlike the direct copy above.
            _ = GetGenericSetMethod(entry.ValueType).Invoke(container, new[] { item.Key, entry.Value, true });
        }
    }

    /// <inheritdoc cref="ITypedBagContainer.CopyFrom"/>
    public void CopyFrom(ITypedBagContainer container)
    {
        // Delegates to the source so it chooses the copy route; the same clearing and overwriting
        // rules apply.
        container.CopyTo(this);
    }

    /// <summary>
    /// Gets the <see cref="Set"/> generic method for the provided type.
    /// </summary>
    /// <param name="type">The type for which to get the method.</param>
    /// <returns>The generic method.</returns>
    public static MethodInfo GetGenericSetMethod(Type type)
    {
        if (sSetMethods.TryGetValue(type, out var method))
        {
            return method;
        }

        method = SSetMethod.MakeGenericMethod(type);
        sSetMethods.Add(type, method);
        return method;
    }

    protected void CopyDictionary(Dictionary<string, TypedBagEntry> source)
    {
        // Entries are structs, so the target gets its own entry copies, though reference-type
        // values are shared.
        _bag.Clear();
        _bag.AddRange(source);
    }
}
