/*
 * Base class that gives view models PropertyChanged notification. Its helper assigns a backing
 * field and raises the event only when the value actually changes.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.CompilerServices;

namespace UiPath.IntelligentOCR.Activities.Design.DocumentExtraction.ConfigureRegexes.Builder.ViewModels
{
    [DataContract]
    public class SerializableViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Uses the type's default equality, so setting "1" over "1" returns false and raises
        /// nothing; CallerMemberName fills in the calling property's name.
        /// </summary>
        protected bool SetIfChanged<T>(T newValue, ref T field, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, newValue)) return false;
            field = newValue;
            this.NotifyPropertyChanged(propertyName);
            return true;
        }
    }
}
