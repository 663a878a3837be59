/*
 * Checks whether a widget view model still reflects a design property, and turns the property's
 * menu actions into menu items on the view model. Items built here carry a fixed tag.
 * MatchesPropertyMenu uses that tag to tell them apart from the widget's other menu items, and
 * adds back the separately stored main action before comparing. Running one of these items either
 * opens its URL, or awaits its handler and then the supplied refresh callback.
 */
using System;
using System.Activities.DesignViewModels;
using System.Activities.ViewModels;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Shared.Extensions;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Utils;
using UiPath.Studio.App.Presentation.Notations;
using UiPath.Studio.Plugin.Workflow.Presentation;
using UiPath.Studio.Workflow.Shared.Presentation;

namespace UiPath.Studio.Plugin.Workflow.Net6Windows
{
    public static class IWidgetModelExtensions
    {
        private const string PropertyMenuItemTag = "PropertyMenuItemTag";

        public static bool MatchesProperty(this IWidgetViewModel viewModel, ReadOnlyDesignProperty property)
        {
            // True only when every field agrees; the menu comparison, which builds lists, runs
            // last and only if all the simple checks pass.
            return viewModel.PropertyId == property.Id
                   && viewModel.Name == property.Name
                   && viewModel.IsVisible == property.IsVisible
                   && viewModel.IsReadOnly == property.IsReadOnly
                   && viewModel.IsPrincipal == property.IsPrincipal
                   && viewModel.Required == property.IsRequired
                   && viewModel.OriginalType == property.Type
                   && viewModel.DisplayName == property.DisplayName
                   && viewModel.MatchesPropertyMenu(property);
        }

        public static bool MatchesPropertyMenu(this IWidgetViewModel viewModel, ReadOnlyDesignProperty property)
        {
            // Only items carrying this file's tag are counted, so menu items added by other code
            // do not affect the result.
            var currentPropertyMenu = viewModel.GetMenuItems()
                                               .Where(p => p.Tag is string && (string)p.Tag == PropertyMenuItemTag)
                                               .ToList();
            if (viewModel.MainAction != null)
            {
                currentPropertyMenu.Add(viewModel.MainAction);
            }

            // A null action list counts as empty, so a view model with no tagged items and no main
            // action matches it.
            var properyMenuActions = property.MenuActions ?? new List<MenuAction>();

            // Example: two tagged items plus a main action make three, so a property with two
            // actions returns false here.
            if (currentPropertyMenu.Count != properyMenuActions.Count)
            {
                return false;
            }

            // Items are paired by position and compared only on visibility and on label against
            // display name.
            return currentPropertyMenu.Zip(properyMenuActions)
                                      .All(pair => pair.Item1.IsVisible == pair.Item2.IsVisible
                                                   && pair.Item1.Label == pair.Item2.DisplayName);
        }

        public static void AddMenuItemsFromProperty(this IWidgetViewModel viewModel,
                                                    ReadOnlyDesignProperty property,
                                                    ICommandFactory commandFactory, IUrlService urlService,
                                                    Func<Task> refreshAction)
        {
            if (property.MenuActions == null || !property.MenuActions.Any())
            {
                return;
            }

            // The first action flagged IsMain becomes the main action, and the remaining actions
            // become menu items.
            var mainAction = property.MenuActions.FirstOrDefault(ma => ma.IsMain);
            var subActions = mainAction == null
                ? property.MenuActions
                : property.MenuActions.Except(new[] { mainAction });

            if (mainAction != null)
            {
                viewModel.SetMainAction(CreateMenuItemFromMenuAction(mainAction, commandFactory, urlService, refreshAction));
            }

            if (subActions.Any())
            {
                subActions.ForEach(ea => viewModel.AddMenuItem(CreateMenuItemFromMenuAction(ea, commandFactory, urlService, refreshAction)));
                // The separator has no tag, so MatchesPropertyMenu does not count it.
                viewModel.AddMenuItem(new NestedMenuItem() { IsSeparator = true, Order = -1 });
            }
        }

        private static NestedMenuItem CreateMenuItemFromMenuAction(MenuAction menuAction, 
                                                                   ICommandFactory commandFactory,
                                                                   IUrlService urlService,
                                                                   Func<Task> refreshAction)
        {
            return new NestedMenuItem
                   {
                       Label = menuAction.DisplayName,
                       Order = -1,
                       Tag = PropertyMenuItemTag,
                       Command = commandFactory.CreateTaskCommand(
                           async () => await HandleMenuItem(menuAction, urlService, refreshAction), 
                           () => menuAction.IsEnabled),
                   };
        }

        private static async Task HandleMenuItem(MenuAction menuAction, IUrlService urlService, Func<Task> refreshAction)
        {
            // A non-empty URL takes precedence: the handler is not called and no refresh follows.
            if (!string.IsNullOrEmpty(menuAction.Url))
            {
                urlService.OpenUrl(menuAction.Url);
                return;
            }

            if (menuAction.Handler != null)
            {
                await menuAction.Handler(menuAction);
                // The refresh runs only after the handler's task completes.
                await refreshAction();
            }
        }
    }
}
