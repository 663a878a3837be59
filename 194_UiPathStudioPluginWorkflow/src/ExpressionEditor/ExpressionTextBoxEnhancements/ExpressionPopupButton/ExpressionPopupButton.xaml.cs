/*
 * Code-behind for a decorator control that shows the view model's menu in a popup button, tracks
 * IsActive across opening, closing and unload, and disposes the view model when unloaded.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using ActiproSoftware.Windows;
using ActiproSoftware.Windows.Controls;
using System;
using UiPath.Studio.Plugin.Workflow.Extensions;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ExpressionPopupButton
{
    public partial class ExpressionPopupButton : ExpressionEditorDecoratorControl
    {
        public ExpressionPopupButton(IExpressionPopupButtonViewModel viewModel)
        {
            // DataContext is set before InitializeComponent so the markup binds to the view model
            // from the start.
            DataContext = viewModel;
            InitializeComponent();
            Unloaded += OnUnloaded;
        }

        public override void Activate()
        {
            if (IsActive && PopupButton.IsPopupOpen)
            {
                return;
            }

            IsActive = true;
            // The popup opens only if the view model reports IsVisible.
            PopupButton.IsPopupOpen = (DataContext as BaseExpressionPopupViewModel).IsVisible;
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            (DataContext as IDisposable)?.Dispose();
            IsActive = false;
        }

        private void PopupButton_PopupOpened(object sender, RoutedEventArgs e)
        {
            PopupButton.PopupMenu.Placement = PlacementMode.Right;
            PopupButton.PopupMenu.HorizontalOffset = 5;
        }

        private void PopupButton_PopupOpening(object sender, CancelRoutedEventArgs e) 
        {
            // Rebuilds the menu items before the popup shows, so they match the current property
            // state.
            IsActive = true;
            (DataContext as IExpressionPopupButtonViewModel)?.Update();
        }

        private void PopupButton_PopupClosed(object sender, RoutedEventArgs e)
        {
            IsActive = false;
        }

        private void PopupButton_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Activate();
            // Marking the press handled stops it from routing on to parent elements.
            e.Handled = true;
        }
    }
}
