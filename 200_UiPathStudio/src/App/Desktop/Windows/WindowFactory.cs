using System;
using System.ComponentModel;
using System.Windows;
using UiPath.Studio.Shared.ViewModels;

namespace UiPath.Studio.App.Desktop.Windows
{
    /// <summary>
    /// Creates a window of a given type over a view model. With a dialog view model, setting its
    /// DialogResult closes the window, and closing the window tells the view model.
    /// </summary>
    public class WindowFactory
    {
        private readonly Func<Window, IWindow> _wrapperFactory;

        public WindowFactory(Func<Window, IWindow> wrapperFactory)
        {
            _wrapperFactory = wrapperFactory;
        }

        public IWindow CreateWindow<ViewType>(INotifyPropertyChanged vm) where ViewType : Window
        {
            return _wrapperFactory(Create<ViewType>(vm));
        }

        protected virtual ViewType Create<ViewType>(INotifyPropertyChanged vm) where ViewType : Window
        {
            var view = Activator.CreateInstance<ViewType>();
            view.DataContext = vm;
            if (vm is DialogViewModelBase dialog)
            {
                Bind(view, dialog);
            }

            return view;
        }

        private static void Bind(Window view, DialogViewModelBase dialog)
        {
            PropertyChangedEventHandler onChanged = (_, e) =>
            {
                if (e.PropertyName == nameof(DialogViewModelBase.DialogResult) && dialog.DialogResult.HasValue && view.IsVisible)
                {
                    view.DialogResult = dialog.DialogResult;
                }
            };
            dialog.PropertyChanged += onChanged;
            view.Closed += (_, __) =>
            {
                dialog.PropertyChanged -= onChanged;
                dialog.OnClosing(dialog.DialogResult);
            };
        }
    }
}
