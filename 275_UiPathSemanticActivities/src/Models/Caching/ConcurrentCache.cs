/*
 * Wraps a Dictionary in one lock so every read and write is serialized, and reports each hit,
 * insertion and replacement to an ICachePolicy<TKey>. After each successful insertion the policy
 * is asked which keys have expired; those entries are removed, and disposed if they implement
 * IDisposable, as is any value AddOrUpdate replaces. GetOrAdd and AddOrUpdate call TryGetValue and
 * TryAdd while already holding the lock, which works because a C# lock is re-entrant on the same
 * thread.
 */
using System;
using System.Collections.Generic;

namespace UiPath.Semantic.Activities.Models.Caching;

internal class ConcurrentCache<TKey, TValue>
{
    private readonly ICachePolicy<TKey> _cachePolicy;
    private readonly Dictionary<TKey, TValue> _cache;
    private readonly object _lock = new();

    public ConcurrentCache(ICachePolicy<TKey> cachePolicy, IEqualityComparer<TKey> comparer = null)
    {
        _cachePolicy = cachePolicy;
        // A null comparer gives the dictionary the default equality comparer for TKey.
        _cache = new(comparer);
    }

    public bool TryGetValue(TKey key, out TValue value)
    {
        lock (_lock)
        {
            var found = _cache.TryGetValue(key, out value);
            if (found)
                _cachePolicy.ItemAccessed(key);

            return found;
        }
    }

    public bool TryAdd(TKey key, TValue value)
    {
        lock (_lock)
        {
            if (_cache.ContainsKey(key))
                return false;

            _cache.Add(key, value);
            _cachePolicy.ItemAdded(key);
            RemoveExpired();

            return true;
        }
    }

    public TValue GetOrAdd(TKey key, Func<TKey, TValue> valueFunc)
    {
        lock (_lock)
        {
            if (TryGetValue(key, out var value))
                return value;

            // The factory runs while the lock is held, so callers for any key wait until it
            // returns.
            value = valueFunc(key);
            TryAdd(key, value);

            return _cache[key];
        }
    }

    public TValue AddOrUpdate(TKey key, TValue value)
    {
        lock (_lock)
        {
            if (TryAdd(key, value))
                return value;

            // The replaced value is disposed here, so a caller must not keep using the old one.
            if (_cache[key] is IDisposable disposable)
                disposable.Dispose();

            _cache[key] = value;
            _cachePolicy.ItemUpdated(key);

            return value;
        }
    }

    public bool ContainsKey(TKey key)
    {
        lock (_lock)
        {
            var containsKey = _cache.ContainsKey(key);
            if (containsKey)
                _cachePolicy.ItemAccessed(key);
            return containsKey;
        }
    }

    private void RemoveExpired()
    {
        foreach (var expiredKey in _cachePolicy.RemoveExpired())
        {
            // Assumes every key the policy reports is still present, since the indexer is read
            // before Remove.
            var value = _cache[expiredKey];
            _ = _cache.Remove(expiredKey);
            if (value is IDisposable disposable)
                disposable.Dispose();
        }
    }
}
