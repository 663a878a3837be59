/*
 * Base for data-contract models that raise PropertyChanged: a property setter passes its new value
 * and backing field to SetIfChanged, which assigns and notifies only on a real change, with the
 * caller's member name filled in as the property name.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace UiPath.Core.Activities
{
    [DataContract]
    public class BaseModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;

        protected virtual void NotifyPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool SetIfChanged<T>(T newValue, ref T field, [CallerMemberName] string? propertyName = null)
        {
            // Uses the type's default equality, so an equal value raises no event, and the
            // returned bool tells the setter whether anything changed.
            if (EqualityComparer<T>.Default.Equals(field, newValue))
            {
                return false;
            }

            field = newValue;
            NotifyPropertyChanged(propertyName);
            return true;
        }
    }
}
