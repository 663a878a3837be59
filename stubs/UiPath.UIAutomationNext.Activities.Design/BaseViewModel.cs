// Stand-in for the view model base of the maker's UI-automation designer library: property change notice and a
// dispose hook for the derived view model; only what part 400 calls.
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace UiPath.UIAutomationNext.Activities.Design.ViewModels
{
    public abstract class BaseViewModel : UiPath.Shared.Activities.Design.ViewModels.Contracts.IBaseViewModel, IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsDisposed { get; private set; }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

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
