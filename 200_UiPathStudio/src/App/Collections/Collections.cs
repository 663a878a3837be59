using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace UiPath.Studio.App.Collections
{
    /// <summary>An observable collection that takes many items with one change notification.</summary>
    public class ExtendedObservableCollection<T> : ObservableCollection<T>
    {
        public ExtendedObservableCollection()
        {
        }

        public ExtendedObservableCollection(IEnumerable<T> items) : base(items)
        {
        }

        public void AddRange(IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                Items.Add(item);
            }

            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }

    /// <summary>A list whose changes are notified, as a view binds to it.</summary>
    public class NotifyCollectionChangedList<T> : ExtendedObservableCollection<T>
    {
    }

    /// <summary>
    /// A bag that many tasks add to at once (search results); ItemsAdded tells of each addition.
    /// </summary>
    public class NotifiableConcurrentBag<T> : ConcurrentBag<T>
    {
        public event System.EventHandler<IReadOnlyCollection<T>> ItemsAdded;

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
