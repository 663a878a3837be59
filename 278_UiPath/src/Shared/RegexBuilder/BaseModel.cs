/*
 * Base for the regex builder's bindable models: SetIfChanged writes a backing field and raises
 * PropertyChanged, named after the calling property, only when the new value differs from the old
 * one.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace UiPath.Shared.RegexBuilder
{
    [DataContract]
    public class BaseModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool SetIfChanged<T>(T newValue, ref T field, [CallerMemberName] string propertyName = null)
        {
            // Uses the type's default equality, so an equal string or number counts as unchanged;
            // the method then returns false and raises nothing.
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
