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
    public class WindowFactory : IWindowFactory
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
            return Attach(Activator.CreateInstance<ViewType>(), vm);
        }

        public TResult ShowDialog<TResult, TWindow>(TResult viewModel) where TWindow : Window, new()
        {
            ShowDialog(new TWindow(), viewModel);
            return viewModel;
        }

        public bool? ShowDialog<TWindow>(object viewModel) where TWindow : Window, new()
        {
            return ShowDialog(new TWindow(), viewModel);
        }

        public bool? ShowDialog(Window window, object viewModel)
        {
            return _wrapperFactory(Attach(window, viewModel)).ShowDialog();
        }

        public IWindow CreateWithWindowFactory(Func<Window> createWindow)
        {
            return _wrapperFactory(createWindow());
        }

        private static ViewType Attach<ViewType>(ViewType view, object vm) where ViewType : Window
        {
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
