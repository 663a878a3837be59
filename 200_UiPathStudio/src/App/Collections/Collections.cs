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
}
