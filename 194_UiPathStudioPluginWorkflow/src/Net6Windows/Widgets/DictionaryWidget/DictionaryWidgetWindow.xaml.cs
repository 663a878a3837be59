/*
 * Code-behind for the dictionary editing window. When the window loads it takes its DataContext as
 * an ICollectionViewModel, closes itself when that view model raises RequestClose, and adds one
 * blank row if the collection is empty. The cancel handler closes the window without saving
 * anything.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using UiPath.Studio.App.Desktop.Windows;
using UiPath.Studio.Plugin.Workflow.Net6Windows.Widgets.DialogWidgetViewModels;

namespace UiPath.Studio.Plugin.Workflow.Net6Windows.Widgets.DictionaryWidget
{
    public partial class DictionaryWidgetWindow
    {
        private ICollectionViewModel _dictionaryViewModel;

        public DictionaryWidgetWindow()
        {
            InitializeComponent();
            Loaded += DictionaryWidgetWindow_Loaded;
        }

        private void DictionaryWidgetWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // If DataContext is not an ICollectionViewModel the field stays null, so no close hook
            // or blank row is set up and the add handler does nothing.
            _dictionaryViewModel = DataContext as ICollectionViewModel;
            if (_dictionaryViewModel is not null)
            {
                _dictionaryViewModel.RequestClose += DictionaryViewModel_RequestClose;

                if (_dictionaryViewModel.IsEmpty())
                {
                    _dictionaryViewModel.Add();
                }
            }
        }

        private void AddNewDictionaryEntry(object sender, RoutedEventArgs e)
        {
            _dictionaryViewModel?.Add();
        }

        private void DictionaryViewModel_RequestClose(object sender, EventArgs e)
        {
            Close();
        }

        private void CancelDictionaryEditing(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
