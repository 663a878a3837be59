/*
 * Helpers that walk workflow model trees and menu description trees, number descriptions in visit
 * order, and run work through the dispatcher service. Numbering takes each index from an
 * IndexGenerator that the caller passes in. The traversal is depth-first and pre-order: a node
 * gets its index before its children. Passing one generator through several WithIndex calls
 * therefore draws all their indexes from the same source, in the order the nodes are visited.
 */
using System;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.Windows;
using UiPath.Automation.Plugin.Workflow.Satellite.Models;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop.MVVM;

namespace UiPath.Automation.Plugin.Workflow.Satellite.Utilities
{
    public static class Misc
    {
        internal static ModelItem GetFirstValidActivityParent(this ModelItem modelItem)
        {
            // Starts at the immediate parent and climbs upward, so the item itself is never
            // checked; null is returned at the root.
            for (var parent = modelItem.Parent; parent != null; parent = parent.Parent)
            {
                // The test only asks whether an Id property exists, not whether it has a value.
                if (parent.Properties["Id"] != null)
                {
                    return parent;
                }
            }
            return null;
        }

        /// <summary>
        /// Pre-order, depth-first: the action sees a parent before any of its children. A null
        /// collection at any level ends that branch.
        /// </summary>
        internal static void WalkMenuItems(this IEnumerable<NestedMenuItemDescription> menuItems, Action<NestedMenuItemDescription> itemAction)
        {
            if (menuItems == null)
            {
                return;
            }
            foreach (var item in menuItems)
            {
                itemAction(item);
                WalkMenuItems(item.Children, itemAction);
            }
        }

        /// <summary>
        /// Same traversal as WalkMenuItems. For a parent with two children, the parent takes an
        /// index first, then the first child and its whole subtree, then the second child.
        /// </summary>
        internal static void WithIndex(this IEnumerable<NestedMenuItemDescription> menuItems, IndexGenerator indexGenerator)
        {
            if (menuItems == null)
            {
                return;
            }
            foreach (var item in menuItems)
            {
                item.Index = indexGenerator.GetIndex();
                item.Children.WithIndex(indexGenerator);
            }
        }

        /// <summary>
        /// A lazy iterator: indexes are assigned only as the result is enumerated. Enumerating it
        /// twice draws new indexes for the same objects.
        /// </summary>
        internal static IEnumerable<EditorDescription> WithIndex(this IEnumerable<EditorDescription> editorDescriptions, IndexGenerator indexer)
        {
            foreach (var description in editorDescriptions)
            {
                description.Index = indexer.GetIndex();
                yield return description;
            }
        }

        /// <summary>
        /// Order: the workspace, then its menu items, then for resources, saved values and
        /// variables in turn, the category, then each item followed by that item's menu items. A
        /// null category is skipped and takes no index.
        /// </summary>
        internal static DataManagerDescription WithIndex(this DataManagerDescription dataManager, IndexGenerator indexer)
        {
            if (dataManager.Workspace != null)
            {
                dataManager.Workspace.Index = indexer.GetIndex();
                foreach (var item in dataManager.Workspace?.MenuItems) 
                {
                    item.Index = indexer.GetIndex();
                }
            }
            
            foreach (var collection in new[] { dataManager.Resources, dataManager.SavedValues, dataManager.Variables })
            {
                if (collection != null)
                {
                    collection.Index = indexer.GetIndex();
                    foreach (var item in collection?.Items)
                    {
                        item.Index = indexer.GetIndex();
                        foreach (var menuItem in item?.MenuItems)
                        {
                            menuItem.Index = indexer.GetIndex();
                        }
                    }
                }
            }
            return dataManager;
        }

        /// <summary>
        /// Resolves IDispatcherService on every call and passes false as the second argument of
        /// Invoke.
        /// </summary>
        internal static void RunOnDispatcher(this IServiceLocator locator, Action actionToPerform)
         => locator
            .ResolveType<IDispatcherService>()
            .Invoke(actionToPerform, false);

        internal static bool IsModelItemViewFullyInitialized(this IServiceLocator serviceLocator, ModelItem activityModelItem)
        {
            bool result = false;
            // result is written inside the dispatched action and read after RunOnDispatcher
            // returns.
            serviceLocator.RunOnDispatcher(() =>
            {
                // result stays false when View is not a FrameworkElement; otherwise IsInitialized,
                // IsLoaded and IsVisible must all be true.
                if(activityModelItem.View is FrameworkElement visual)
                {
                    result = visual.IsInitialized && visual.IsLoaded && visual.IsVisible;
                }
            });

            return result;
        }

    }
}
