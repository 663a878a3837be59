using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace UiPath.Studio.Contracts
{
    /// <summary>
    /// A bag that many tasks add to at once (search results); ItemsAdded tells of each addition.
    /// </summary>
    public class NotifiableConcurrentBag<T> : ConcurrentBag<T>
    {
        public event EventHandler<IReadOnlyCollection<T>> ItemsAdded;

        public new void Add(T item) => AddRange(new[] { item });

        public void AddRange(IEnumerable<T> items)
        {
            var added = new List<T>(items);
            foreach (var item in added)
            {
                base.Add(item);
            }

            ItemsAdded?.Invoke(this, added);
        }
    }
}
