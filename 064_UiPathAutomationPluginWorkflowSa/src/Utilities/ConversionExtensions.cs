/*
 * Converts live Studio objects into plain description objects: workflow designers, model items and
 * their properties, expression editors, popup and nested menus, data manager tree nodes and
 * context menus. Menu conversion is recursive and asynchronous. Each nested item may first run its
 * submenu-opened command, then its children are converted concurrently with Task.WhenAll, and null
 * results are dropped. Data manager conversions ask an IDataManagerMenuProvider for each node's
 * context menu and keep only each entry's header as its label. Expression editors are read on the
 * editor's own Dispatcher.
 */
using System;
using System.Activities.Presentation.Expressions;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.View;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using UiPath.Automation.Plugin.Workflow.Satellite.Models;
using UiPath.Project;
using UiPath.Studio.App.Collections;
using UiPath.Studio.App.Desktop.ContextMenu;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.DataManager;
using UiPath.Studio.Plugin.Workflow.DataManager.Interfaces;
using UiPath.Studio.Plugin.Workflow.DataManager.ItemModels;
using UiPath.Studio.Plugin.Workflow.Debugger.Navigation.Models;
using UiPath.Studio.Plugin.Workflow.Debugger.Navigation.Services;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ExpressionPopupButton;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;

namespace UiPath.Automation.Plugin.Workflow.Satellite.Utilities
{
    public static class ConversionExtensions
    {
        /// <summary>
        /// Copies the designer's UniqueId to Id and its FilePath to Path without change.
        /// </summary>
        internal static DesignerDescription ToDescription(this IWorkflowDesigner designer) =>
            new DesignerDescription
            {
                Id = designer.UniqueId,
                Path = designer.FilePath
            };

        /// <summary>
        /// A missing DisplayName or Id property, or a null value, becomes the text "&lt;Not
        /// found&gt;". ParentId comes from the nearest ancestor that has an Id property and stays
        /// null when there is none. Every property of the item is converted with the ModelProperty
        /// overload below.
        /// </summary>
        internal static ActivityInstanceDescription ToDescription(this ModelItem modelItem) => new()
        {
            Name = modelItem.Properties["DisplayName"]?.ComputedValue?.ToString() ?? "<Not found>",
            Id = modelItem.Properties["Id"]?.ComputedValue?.ToString() ?? "<Not found>",
            Type = modelItem.ItemType.FullName,
            ParentId = modelItem.GetFirstValidActivityParent()?.Properties["Id"]?.ComputedValue?.ToString(),
            Properties = modelItem.Properties.Select(p => p.ToDescription()).ToArray()
        };

        internal static EditorDescription ToDescription(this ExpressionActivityEditor editor)
        {
            var result = new EditorDescription();
            // Dispatcher.Invoke runs the delegate synchronously on the editor's UI thread, so
            // result is filled in before it is returned.
            editor.Dispatcher.Invoke(() =>
            {
                var e = new ExpressionEditorWrapper(editor, new ExpressionTextBoxUtilsWrapper());
                result.TargetProperty = e.GetUnderlyingProperty().Name;
                // CurrentValue takes whatever TryGetValue places in text; the Boolean it returns
                // is not checked.
                e.TryGetValue(out string text);
                result.CurrentValue = text;
            });
            return result;
        }

        /// <summary>
        /// For an Argument whose Expression is an ITextExpression, CurrentValue is the expression's
        /// source text rather than the Argument's ToString(). Any other value uses ToString(), and
        /// a null value gives null.
        /// </summary>
        internal static PropertyInstanceDescription ToDescription(this ModelProperty property) => new()
        {
            TypeName = property.PropertyType.FullName,
            Name = property.Name,
            CurrentValue = (property.ComputedValue is System.Activities.Argument argument && argument.Expression is System.Activities.Expressions.ITextExpression textExpression)
                ? textExpression.ExpressionText
                : property.ComputedValue?.ToString()
        };

        internal static async Task<PopupMenuDescription> ToDescription(this ExpressionPopupButtonViewModel viewModel, bool stripDynamicElements = false)
        {
            // Update(false) refreshes the view model's menu items before they are read.
            viewModel.Update(false);
            var result = new PopupMenuDescription
            {
                MenuItems = (await Task.WhenAll(viewModel.MenuItems.Select(async mi => await mi.ToDescription()))).Where(d => d != null).ToArray()
            };
            // With stripDynamicElements set, WalkMenuItems clears Key and the live ActualMenuItem
            // link at every depth of the tree, not just at the top level.
            if (stripDynamicElements)
            {
                result.MenuItems.WalkMenuItems((i) =>
                {
                    i.Key = null;
                    if (i is NestedMenuItemDescriptionInternal internalDescription)
                    {
                        internalDescription.ActualMenuItem = null;
                    }
                });
            }
            return result;
        }

        internal static async Task<NestedMenuItemDescriptionInternal> ToDescription(this NestedMenuItem menuItem)
        {
            // Executing and awaiting the submenu-opened command before Children is read gives any
            // handler that fills the submenu on opening the chance to finish first.
            if (menuItem?.SubmenuOpenedCommand is IAsyncCommand<NestedMenuItem> asyncCommand)
            {
                await asyncCommand.ExecuteAsync(menuItem);
            }
            // ActualMenuItem keeps a link to the live NestedMenuItem next to the copied fields.
            var result = new NestedMenuItemDescriptionInternal
            {
                ActualMenuItem = menuItem,
                Label = menuItem.Label,
                Key = menuItem.Key,
                IsSeparator = menuItem.IsSeparator,
                IsEnabled = menuItem.IsEnabled
            };
            // Only children that are NestedMenuItem instances are converted. When Children is null
            // the pattern does not match, and result.Children is left unset.
            if (menuItem?.Children?.OfType<NestedMenuItem>() is { } children)
            {
                // Recursion reaches every depth. Results come back in source order, and null
                // entries are removed.
                result.Children = (await Task.WhenAll(children.Select(async mi => await mi.ToDescription()))).Where(i => i != null).ToArray();
            }
            return result;
        }

        internal static DataManagerMenuItemDescription[] ToDescription(this IEnumerable<IContextMenuItemViewModel> menu)
        {
            List<DataManagerMenuItemDescription> result = new();
            foreach (var item in menu)
            {
                // Only the Header is kept. Each entry is read through an as cast to
                // ContextMenuItemViewModel, so entries are expected to be of that type.
                result.Add(new() { Label = (item as ContextMenuItemViewModel).Header });
            }
            return result.ToArray();
        }

        /// <summary>
        /// Wraps a single context menu item in a one-element array whose only label is its Header.
        /// </summary>
        internal static DataManagerMenuItemDescription[] ToDescription(this IContextMenuItemViewModel menu)
            => new List<DataManagerMenuItemDescription>
            {
                new() { Label = (menu as ContextMenuItemViewModel).Header }
            }.ToArray();

        /// <summary>
        /// The workspace menu comes from GetWorkspaceMenuItems for the given workflow id. Index is
        /// left unset here for Misc.WithIndex to assign.
        /// </summary>
        internal static DataManagerItemDescription ToDescription(this TreeNodeViewModel<DataManagerItemModel> node, IDataManagerMenuProvider menuProvider, string workflowId) => new()
        {
            Label = node.DisplayName,
            MenuItems = menuProvider.GetWorkspaceMenuItems(workflowId).ToDescription()
        };

        /// <summary>
        /// A resources category carries its own label and tooltip, and each child is converted by
        /// the collection overload below.
        /// </summary>
        internal static DataManagerCategoryItemDescription ToResourceDescription(this TreeNodeViewModel<DataManagerItemModel> node, IDataManagerMenuProvider menuProvider) => new()
        {
            Label = node.DisplayName,
            Tooltip = node.Tooltip,
            Items = node.Children.ToResourceDescription(menuProvider)
        };

        /// <summary>
        /// Each child's model is passed as a DataManagerResourcesItemModel; a model of another type arrives as
        /// null.
        /// </summary>
        internal static DataManagerItemDescription[] ToResourceDescription(this ExtendedObservableCollection<TreeNodeViewModel<DataManagerItemModel>> menu, IDataManagerMenuProvider menuProvider)
        {
            List<DataManagerItemDescription> result = new();
            foreach(var treeNodeViewModel in menu)
            {
                // Items keep the collection's order, so the indexes WithIndex assigns later follow
                // the tree order.
                result.Add(new DataManagerItemDescription() { Label = treeNodeViewModel.DisplayName, Tooltip = treeNodeViewModel.Tooltip, MenuItems = menuProvider.GetMenuItems(treeNodeViewModel.Model as DataManagerResourcesItemModel).ToDescription() });
            }
            return result.ToArray();
        }

        /// <summary>
        /// Built like ToResourceDescription, but the children are converted by the saved-values
        /// overload.
        /// </summary>
        internal static DataManagerCategoryItemDescription ToSavedValuesDescription(this TreeNodeViewModel<DataManagerItemModel> node, IDataManagerMenuProvider menuProvider) => new()
        {
            Label = node.DisplayName,
            Tooltip = node.Tooltip,
            Items = node.Children.ToSavedValuesDescription(menuProvider)
        };

        /// <summary>
        /// Saved values use the save-for-later menu, and each model is passed as a
        /// DataManagerSavedValueItemModel, or null otherwise.
        /// </summary>
        internal static DataManagerItemDescription[] ToSavedValuesDescription(this ExtendedObservableCollection<TreeNodeViewModel<DataManagerItemModel>> node, IDataManagerMenuProvider menuProvider)
        {
            List<DataManagerItemDescription> result = new();
            foreach (var savedValueTreeNode in node)
            {
                // Each saved value becomes a label, a tooltip and the header texts of its
                // save-for-later menu.
                result.Add(new DataManagerItemDescription() { Label = savedValueTreeNode.DisplayName, Tooltip = savedValueTreeNode.Tooltip, MenuItems = menuProvider.GetSaveForLaterMenuItems(savedValueTreeNode.Model as DataManagerSavedValueItemModel).ToDescription() });
            }
            return result.ToArray();
        }
    }
}
