/*
 * Evicts the least recently touched keys: each add, update or access stamps the key with a rising
 * counter, and RemoveExpired drops the keys with the oldest stamps.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UiPath.Semantic.Activities.Models.Caching;

internal class RemoveOldItemsPolicy<TKey> : ICachePolicy<TKey>
{
    private readonly Dictionary<TKey, long> _keyPriorities = new Dictionary<TKey, long>();
    private readonly int _maxCapacity;
    private readonly int _capacityErrorMargin;
    private long _priority;

    public RemoveOldItemsPolicy(int maxCapacity)
    {
        if (maxCapacity <= 0)
        {
            throw new Exception("maxCapacity must be > 0");
        }

        _maxCapacity = maxCapacity;
        // The cast truncates, so a capacity below 5 gets no margin.
        _capacityErrorMargin = (int)(_maxCapacity * 0.2);
    }

    public void ItemAdded(TKey key)
    {
        _keyPriorities.Add(key, _priority++);
    }

    public void ItemUpdated(TKey key)
    {
        _keyPriorities[key] = _priority++;
    }

    public void ItemAccessed(TKey key)
    {
        _keyPriorities[key] = _priority++;
    }

    public IReadOnlyCollection<TKey> RemoveExpired()
    {
        // Trimming waits until the count reaches capacity plus margin, then cuts back to capacity.
        // With maxCapacity 10 the margin is 2, so nothing is removed at 11 keys, and at 12 the two
        // oldest go.
        if (_maxCapacity + _capacityErrorMargin - _keyPriorities.Count > 0)
        {
            return Array.Empty<TKey>();
        }

        var numberOfRequiredDeletes = _keyPriorities.Count - _maxCapacity;
        var expiredKeys = _keyPriorities
            .OrderBy(x => x.Value)
            .Select(x => x.Key)
            .Take(numberOfRequiredDeletes)
            .ToList();
        expiredKeys.ForEach(k => _keyPriorities.Remove(k));
        
        return expiredKeys;
    }
}
