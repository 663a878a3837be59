/*
 * Stores view-model values in a string-keyed dictionary and raises PropertyChanged only when a set
 * really changes the stored value. Subclasses call SetValue and GetValue from their property
 * accessors, using the property name as the key. AsDictionary returns the same live dictionary,
 * not a copy.
 */
using System.ComponentModel;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace System.Activities.ViewModels
{
    [ExcludeFromCodeCoverage]
    public abstract class PresentationAdapterBase : INotifyPropertyChanged
    {
        readonly IDictionary<string, object> _data = new Dictionary<string, object>();

        public IDictionary<string, object> AsDictionary()
        {
            return _data;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void SetValue<T>(string key, T value)
        {
            // A missing key reads as default(T), so setting a default value on an unset key stores
            // nothing and raises no event.
            var existingValue = GetValue<T>(key);

            if (EqualityComparer<T>.Default.Equals(existingValue, value))
            {
                return;
            }

            _data[key] = value;

            // Raised after the store, so handlers reading the property see the new value.
            OnPropertyChanged(key);
        }

        protected virtual T GetValue<T>(string key)
        {
            if (_data.TryGetValue(key, out var value))
            {
                // A key must be read with the type it was stored as, or this cast throws
                // InvalidCastException.
                return (T)value;
            }

            return default(T);
        }
    }
}
