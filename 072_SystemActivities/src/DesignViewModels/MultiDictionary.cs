/*
 * Maps each key to a list of values, creating the list on the first Add for that key.
 */
using System.Collections.Generic;
using System.Linq;

namespace System.Activities.DesignViewModels
{
    internal class MultiDictionary<TK, TV>
    {
        private readonly Dictionary<TK, IList<TV>> _data = new Dictionary<TK, IList<TV>>();

        public void Add(TK key, TV value)
        {
            if (!_data.TryGetValue(key, out var l))
            {
                l = new List<TV>();
                _data[key] = l;
            }

            l.Add(value);
        }

        /// <summary>
        /// An unknown key yields an empty sequence rather than throwing.
        /// </summary>
        public IEnumerable<TV> GetValues(TK key) => _data.TryGetValue(key, out var l) ? l : Enumerable.Empty<TV>();

        /// <summary>
        /// Flattens every key's list; values of one key stay in insertion order.
        /// </summary>
        public IEnumerable<TV> Values()
        {
            foreach (var l in _data.Values)
            foreach (var v in l)
            {
                yield return v;
            }
        }
    }
}
