// Stand-in for the view model base of the maker's UI-automation designer library: property change notices (with the setter that
// tells of a change) and a dispose hook for the derived view model; only what part 400 calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace UiPath.UIAutomationNext.Activities.Design.ViewModels
{
    public abstract class BaseViewModel : UiPath.Shared.Activities.Design.ViewModels.Contracts.IBaseViewModel, IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public event PropertyChangingEventHandler PropertyChanging;

        public bool IsDisposed { get; private set; }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = null) => OnPropertyChanged(propertyName);

        protected void OnPropertyChanging([CallerMemberName] string propertyName = null) =>
            PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(propertyName));

        /// <summary>Sets the field and tells of the change, where the value differs; whether it did.</summary>
        protected bool SetIfChanged<T>(T value, ref T field, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            OnPropertyChanging(propertyName);
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        /// <summary>Sets the field and tells of the change, where the value differs; whether it did.</summary>
        protected bool SetIfChanged<T>(ref T field, T value, [CallerMemberName] string propertyName = null) => SetIfChanged(value, ref field, propertyName);

        public void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }

            IsDisposed = true;
            OnDispose();
        }

        protected virtual void OnDispose()
        {
        }
    }
}

namespace UiPath.Shared.Activities.Design.ViewModels.Contracts
{
    /// <summary>The contract of the designer view models: they tell of their property changes.</summary>
    public interface IBaseViewModel : INotifyPropertyChanged
    {
    }
}
