using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace UiPath.Studio.App.Collections
{
    /// <summary>
    /// An observable collection that also passes on its items' property changes (<see cref="ItemPropertyChanged"/>,
    /// with the item as sender), for the items it holds at the time.
    /// </summary>
    public class MonitoredObservableCollection<T> : ObservableCollection<T> where T : INotifyPropertyChanged
    {
        public MonitoredObservableCollection()
        {
        }

        public MonitoredObservableCollection(IEnumerable<T> items) : base(items)
        {
            foreach (var item in this)
            {
                Watch(item);
            }
        }

        public event PropertyChangedEventHandler ItemPropertyChanged;

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (T item in e.OldItems)
                {
                    Unwatch(item);
                }
            }

            if (e.NewItems != null)
            {
                foreach (T item in e.NewItems)
                {
                    Watch(item);
                }
            }

            base.OnCollectionChanged(e);
        }

        protected override void ClearItems()
        {
            foreach (var item in this)
            {
                Unwatch(item);
            }

            base.ClearItems();
        }

        private void Watch(T item)
        {
            if (item != null)
            {
                item.PropertyChanged += OnItemPropertyChanged;
            }
        }

        private void Unwatch(T item)
        {
            if (item != null)
            {
                item.PropertyChanged -= OnItemPropertyChanged;
            }
        }

        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e) => ItemPropertyChanged?.Invoke(sender, e);
    }
}
