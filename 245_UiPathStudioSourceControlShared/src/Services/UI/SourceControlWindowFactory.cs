/*
 * Creates WPF windows for view models and shows them modally, merging themed icon resources into
 * windows that implement IThemeIconsClient. ShowDialog builds a window of view type V and blocks
 * until the window closes. It then returns the view model cast to T, or null if the view model
 * does not implement T.
 */
using System;
using System.Windows;
using UiPath.Studio.App.Desktop.Windows;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Shared.ViewModels;
using UiPath.Studio.SourceControl.Shared.Interfaces.UI;
using UiPath.Studio.SourceControl.Shared.Views;

namespace UiPath.Studio.SourceControl.Shared.Services.UI
{
    public class SourceControlWindowFactory : WindowFactory, ISourceControlWindowFactory
    {
        private readonly IThemeService _themeService;

        public SourceControlWindowFactory(Func<Window, IWindow> wrapperFactory, IThemeService themeService)
            : base(wrapperFactory)
        {
            _themeService = themeService;
        }

        public T ShowDialog<T, V>(DialogViewModelBase vm)
            where T : class, IDialogResult
            where V : Window
        {
            CreateWindow<V>(vm).ShowDialog();
            return vm as T;
        }

        /// <summary>
        /// Every window this factory creates through Create, not only dialogs, gets theme icons
        /// when it implements IThemeIconsClient.
        /// </summary>
        protected override ViewType Create<ViewType>(System.ComponentModel.INotifyPropertyChanged vm)
        {
            var view = base.Create<ViewType>(vm);
            if (view is IThemeIconsClient)
            {
                AddThemeIcons(view);
            }
            return view;
        }

        private void AddThemeIcons(Window window)
        {
            var resourceDictionary = "Icons.xaml";
            // The dark dictionary replaces the default only when the current theme reports dark; a
            // null theme keeps Icons.xaml.
            if (_themeService.CurrentTheme?.IsDarkTheme() == true) { resourceDictionary = "DarkIcons.xaml"; }
            // The pack URI points into the executing assembly's Resources folder, so both
            // dictionaries have to be compiled into this assembly.
            window.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri($"pack://application:,,,/{System.Reflection.Assembly.GetExecutingAssembly().FullName};component/Resources/{resourceDictionary}") });
        }
    }
}
