using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace UiPath.Studio.Contracts
{
    /// <summary>
    /// A queue that many tasks add to at once (search results), kept in the order they were added;
    /// ItemsAdded tells of each addition.
    /// </summary>
    public class NotifiableConcurrentQueue<T> : ConcurrentQueue<T>
    {
        public event EventHandler<IReadOnlyCollection<T>> ItemsAdded;

        public void Add(T item) => AddRange(new[] { item });

        public void AddRange(IEnumerable<T> items)
        {
            var added = new List<T>(items);
            foreach (var item in added)
            {
                Enqueue(item);
            }

            ItemsAdded?.Invoke(this, added);
        }
    }
}
