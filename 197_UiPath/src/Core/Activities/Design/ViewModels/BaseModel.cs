using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace UiPath.Core.Activities.Design.ViewModels
{
    /// <summary>Base of the regex builder's view models: raises PropertyChanged when a value changes.</summary>
    public abstract class BaseModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool SetIfChanged<T>(T newValue, ref T field, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, newValue))
            {
                return false;
            }

            field = newValue;
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}
