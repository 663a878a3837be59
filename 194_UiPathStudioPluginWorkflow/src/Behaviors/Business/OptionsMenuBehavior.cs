/*
 * Opens a shared options menu under an activity's button when it is clicked. The menu items are
 * built once on attach, from services in the model item's editing context. On each click, the
 * button's existing context menu is cleared, refilled with those same item instances, and opened
 * below the button. A flag, reset by the menu's Closed event, stops a second open while the menu
 * is showing.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using System.Diagnostics.CodeAnalysis;

using UiPath.Studio.App.Desktop.Behaviors;
using UiPath.Studio.App.Desktop.Extensions;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Desktop.Windows;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.ActivitiesOptionsMenu;

namespace UiPath.Studio.Plugin.Workflow.Behaviors.Business
{
    [ExcludeFromCodeCoverage]
    public class OptionsMenuBehavior : BehaviorBase<FrameworkElement>
    {
        #region Fields

        private bool _isContextMenuOpen;

        /// <summary>
        /// Starts empty, so if the DataContext has no model item, clicks open an empty menu.
        /// </summary>
        private IEnumerable<MenuItem> _menuItems = new List<MenuItem>();

        #endregion


        #region Protected Overrides

        protected override void OnAttached()
        {
            base.OnAttached();
            InitializeMenuItems();
            // Passing true means the handler also runs for clicks that another handler has already
            // marked handled.
            AssociatedObject.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(AssociatedObject_Click), true);
        }

        private void InitializeMenuItems()
        {
            if (AssociatedObject.DataContext is WorkflowViewElement workflowViewElement && workflowViewElement.ModelItem != null)
            {
                var modelItem = workflowViewElement.ModelItem;
                var commandFactory = modelItem.GetEditingContext().Services.GetService<ICommandFactory>();
                var windowsFactory = modelItem.GetEditingContext().Services.GetService<IWindowFactory>();
                var resourceIconsService = modelItem.GetEditingContext().Services.GetService<IResourceIconsService>();

                _menuItems = SharedActivityOptionMenuItemFactory.GetSequenceSharedMenuItems(commandFactory, windowsFactory, resourceIconsService, modelItem);
            }
        }

        private void AssociatedObject_Click(object sender, RoutedEventArgs e)
        {
            // The sender is the element the handler is attached to, so this only proceeds when the
            // associated element is itself a Button.
            if (!(sender is Button button))
                return;

            if (button.ContextMenu?.Items == null)
                return;

            // Clearing first stops the cached items from being added again on every click.
            button.ContextMenu.Items.Clear();

            foreach (var menuItem in _menuItems)
            {
                button.ContextMenu.Items.Add(menuItem);
            }

            OpenMenuIfNotAlreadyOpened(button);
        }

        private void OpenMenuIfNotAlreadyOpened(Button button)
        {
            if (!_isContextMenuOpen)
            {
                // An existing DataContext on the menu is kept; otherwise the menu is bound to the
                // associated element's DataContext.
                if (button.ContextMenu.DataContext == null)
                    button.ContextMenu.SetBinding(FrameworkElement.DataContextProperty, new System.Windows.Data.Binding { Source = AssociatedObject.DataContext });
                // The Closed handler removes itself when it runs, so it is added again on each
                // open and does not pile up.
                button.ContextMenu.AddHandler(ContextMenu.ClosedEvent, new RoutedEventHandler(ContextMenu_Closed), true);
                button.ContextMenu.PlacementTarget = button;
                button.ContextMenu.Placement = PlacementMode.Bottom;
                button.ContextMenu.IsOpen = true;
                _isContextMenuOpen = true;
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.RemoveHandler(ButtonBase.ClickEvent, new RoutedEventHandler(AssociatedObject_Click));
        }

        private void ContextMenu_Closed(object sender, RoutedEventArgs e)
        {
            _isContextMenuOpen = false;
            (sender as ContextMenu)?.RemoveHandler(ContextMenu.ClosedEvent, new RoutedEventHandler(ContextMenu_Closed));
        }
        #endregion Protected Overrides
    }
}
