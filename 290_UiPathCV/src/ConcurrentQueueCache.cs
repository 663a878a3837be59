/*
 * Holds at most a fixed number of entries and evicts the oldest added key first: a queue records
 * keys in insertion order beside a concurrent dictionary, and reads never change that order.
 */
using System.Collections.Concurrent;

namespace UiPath.CV
{
	internal class ConcurrentQueueCache<TKey, TValue>
    {
        public ConcurrentQueueCache(int maxCapacity)
        {
            _maxCapacity = maxCapacity;
        }
        
        public int Count =>  _cache.Count; 

        public bool TryGetValue(TKey key, out TValue value)
        {
            return _cache.TryGetValue(key, out value);
        }

        public bool TryAdd(TKey key, TValue value)
        {
            var result = _cache.TryAdd(key, value);
            // A duplicate key fails the add and is not queued.
            if (result)
            {
                _queueKeys.Enqueue(key);
                // With capacity 2, the third successful add evicts the first key.
                if (_queueKeys.Count > _maxCapacity)
                {
                    if (_queueKeys.TryDequeue(out var deletedKey))
                    {
                        _cache.TryRemove(deletedKey, out var _);
                    }
                }
            }
            return result;
        }

        private readonly int _maxCapacity;
        private readonly ConcurrentQueue<TKey> _queueKeys = new ConcurrentQueue<TKey>();
        private readonly ConcurrentDictionary<TKey, TValue> _cache = new ConcurrentDictionary<TKey, TValue>();

    }
}
