/*
 * Code-behind for the designer window. The add and remove buttons call the
 * IBusinessVariableDesignerViewModel in DataContext and then focus the first TextBox of the row at
 * FocusVariableIndex. On load the focus is set directly.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using UiPath.Studio.App.Desktop.Extensions;

namespace UiPath.Studio.Plugin.Workflow.Business.BusinessVariableDesigner
{
    /// <summary>
    /// Interaction logic for BusinessVariableDesignerWindow.xaml
    /// </summary>
    public partial class BusinessVariableDesignerWindow : Window
    {
        public BusinessVariableDesignerWindow()
        {
            InitializeComponent();
        }

        private void AddVariable_OnClick(object sender, RoutedEventArgs e)
        {
            (DataContext as IBusinessVariableDesignerViewModel)?.AddVariable();
            // FocusVariableIndex is an int, so this is null only when DataContext is not the
            // interface.
            if ((DataContext as IBusinessVariableDesignerViewModel)?.FocusVariableIndex == null) return;
            FocusOnIndex();
        }

        private void RemoveVariableButton_OnClick(object sender, RoutedEventArgs e)
        {
            // The clicked button's Tag must be the row's VariableWrapper; any other click is
            // ignored.
            if ((!(sender is Button button)) || (!(button.Tag is VariableWrapper parsedObject))) return;
            (DataContext as IBusinessVariableDesignerViewModel)?.RemoveVariable(parsedObject);
            FocusOnIndex();
        }

        private void CloseButton_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void BusinessVariableDesignerWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            if ((DataContext as IBusinessVariableDesignerViewModel)?.FocusVariableIndex is int index)
            {
                FocusTextBox(index);
            }
        }

        private void FocusOnIndex()
        {
            if ((DataContext as IBusinessVariableDesignerViewModel)?.FocusVariableIndex is int index)
            {
                // Deferred to ApplicationIdle so the list can create the row's container first;
                // errors are traced instead of thrown.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        FocusTextBox(index);
                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Trace.TraceWarning($@"Could not set focus to new row. Exception {ex}");
                    }
                }), DispatcherPriority.ApplicationIdle);
            }
        }

        private void FocusTextBox(int index)
        {
            // ContainerFromIndex gives null for -1 or for a row without a generated container, and
            // then nothing is focused.
            var textBox = (VariablesList.ItemContainerGenerator.ContainerFromIndex(index) as FrameworkElement)
                ?.GetFirstChildOfType<TextBox>();
            textBox?.BringIntoView();
            textBox?.Focus();
            // Selecting all lets typing replace the name at once.
            textBox?.SelectAll();
        }
    }
}
