using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace UiPath.Studio.Contracts.BaseClasses
{
    /// <summary>
    /// Base of the view models: raises PropertyChanged when a property's value changes.
    /// </summary>
    public abstract class NotifyPropertyChangedImpl : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Stores the value and raises PropertyChanged for the calling property, unless the value is
        /// equal to the stored one. Returns whether it changed.
        /// </summary>
        protected bool SetIfChanged<T>(T value, ref T field, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// As SetIfChanged, and runs <paramref name="onChanged"/> after PropertyChanged when the value changed.
        /// </summary>
        protected bool SetIfChanged<T>(T value, ref T field, System.Action onChanged, [CallerMemberName] string propertyName = null)
        {
            if (!SetIfChanged(value, ref field, propertyName))
            {
                return false;
            }

            onChanged?.Invoke();
            return true;
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
