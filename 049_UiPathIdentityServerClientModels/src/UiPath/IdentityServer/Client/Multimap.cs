using System.Collections.Generic;

namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// A dictionary whose keys each hold a list of values, as headers and query parameters do.
    /// </summary>
    public class Multimap<TKey, TValue> : Dictionary<TKey, List<TValue>>
    {
        public void Add(TKey key, TValue value)
        {
            if (TryGetValue(key, out var values))
                values.Add(value);
            else
                Add(key, new List<TValue> { value });
        }

        public void Add(Multimap<TKey, TValue> other)
        {
            foreach (var item in other)
                foreach (var value in item.Value)
                    Add(item.Key, value);
        }
    }
}
