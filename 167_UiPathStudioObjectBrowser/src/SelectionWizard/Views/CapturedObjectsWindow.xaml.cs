/*
 * Hosts the captured objects recorder as a window whose code-behind passes user input to the
 * CapturedObjectsViewModel taken from its DataContext. On load it links itself to the view model,
 * minimizes the Studio window and stays on top. On closing it asks about unsaved changes, stops
 * recording and restores Studio. Keys and the settings button are routed to view model methods.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UiPath.Studio.App.Desktop.Controls;
using UiPath.Studio.App.Desktop.Utilities.Native;
using UiPath.Studio.App.Desktop.Windows;
using UiPath.Studio.ObjectBrowser.SelectionWizard.ViewModels;

namespace UiPath.Studio.ObjectBrowser.SelectionWizard.Views
{
    public partial class CapturedObjectsWindow : BaseWindow
    {
        /// <summary>
        /// Set once closing has been agreed to, so the re-posted Close passes through OnClosing
        /// without asking again.
        /// </summary>
        private bool _closeConfirmed;

        private CapturedObjectsViewModel ViewModel
        {
            get => DataContext as CapturedObjectsViewModel;
        }

        public CapturedObjectsWindow()
        {
            InitializeComponent();
            this.Loaded += CapturedObjectsWindow_Loaded;
        }

        private void CapturedObjectsWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Lets the view model close the window by raising Closed.
            ViewModel.Closed += OnClosedByViewmodel;
            ViewModel.RecorderWindow = this;
            ViewModel.OnLoaded();
            
            NativeMethods.ShowWindow(ViewModel.StudioWindow, ShowWindowCommands.Minimize);
            
            Activate();
            Topmost = true;
        }
        
        private void OnClosedByViewmodel(object sender, bool result)
        {
            Close();
        }

        /// <summary>
        /// Because this is async void, e.Cancel has to be set before the first await; the window
        /// reads it as soon as the handler returns to its caller.
        /// </summary>
        protected override async void OnClosing(CancelEventArgs e)
        {
            if (_closeConfirmed)
            {
                return;
            }

            var viewModel = ViewModel;

            if (viewModel.HasUnsavedChanges)
            {
                // The close is held while the user is asked; the window is closed again once
                // confirmed.
                e.Cancel = true;
                if (viewModel.HasValidationErrors)
                {
                    // Discard or keep window open
                    var discardResult = await viewModel.AskDiscardConfirmation();

                    if (discardResult == true)
                    {
                        viewModel.OnStopRecording();
                        _closeConfirmed = true;
                    }
                }
                else
                {
                    // Save before closing
                    var saveResult = await viewModel.AskSavingConfirmation();

                    // Saving leaves the flag unset, so this path neither restores Studio nor
                    // re-posts Close below; a null answer keeps the window open.
                    if (saveResult == true)
                    {
                        viewModel.OnStopRecording();
                        await viewModel.OnSave();
                    }
                    else if (saveResult == false)
                    {
                        viewModel.OnStopRecording();
                        _closeConfirmed = true;
                    }
                }
            }
            else
            {
                viewModel.OnStopRecording();
            }

            // Studio is restored when the close goes ahead, either at once with no prompt or after
            // a confirmed discard.
            if (!e.Cancel || _closeConfirmed)
            {
                NativeMethods.ShowWindow(viewModel.StudioWindow, ShowWindowCommands.Restore);
            }

            // Runs on every path, including a close that stays cancelled.
            viewModel.SaveRecorderSettings();

            if (_closeConfirmed)
            {
                // Close is posted to the dispatcher rather than called inside OnClosing; the new
                // close then returns early on the confirmed flag.
                Dispatcher.BeginInvoke(new Action(Close));
            }
        }

        private void BaseWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Each resize sets the width back to follow the content.
            SizeToContent = SizeToContent.Width;
        }

        private void SettingButton_Click(object sender, RoutedEventArgs e)
        {
            ShowContextmenu(sender, e);
        }

        private void ShowSettingsContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            ShowContextmenu(sender, e);
        }

        private void ShowContextmenu(object sender, RoutedEventArgs e)
        {
            if (sender is Button button)
            {
                button.ContextMenu.DataContext = DataContext;
                button.ContextMenu.PlacementTarget = button;
                // Placed to the left, then shifted right by the button's width and down by its
                // height, so the menu opens under the button.
                button.ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Left;
                button.ContextMenu.HorizontalOffset = button.ActualWidth;
                button.ContextMenu.VerticalOffset = button.ActualHeight;
                button.ContextMenu.IsOpen = true;
                e.Handled = true;
            }
        }

        private void CapturedObjectsWnd_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Handled)
            {
                return;
            }

            switch (e.Key)
            {
                case Key.Return:
                    ViewModel.OnEnterKeyPressed();
                    e.Handled = true;
                    break;
                case Key.Delete:
                    ViewModel.OnDeleteKeyPressed();
                    e.Handled = true;
                    break;
                case Key.Escape:
                    // Escape is handled only while recording; otherwise it stays unhandled for
                    // other listeners.
                    if (ViewModel.IsRecording)
                    {
                        ViewModel.OnToggleRecording();
                        e.Handled = true;
                    }
                    break;
                case Key.F2:
                    ViewModel.PauseForNavigation();
                    e.Handled = true;
                    break;
            }
        }

        private void NameTextBox_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Focuses the name box whenever it is bound to a new item.
            Keyboard.Focus(sender as IInputElement);
        }
    }
}
