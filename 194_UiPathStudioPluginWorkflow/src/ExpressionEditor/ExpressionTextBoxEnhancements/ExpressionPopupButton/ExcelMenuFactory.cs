/*
 * Builds the Excel section of the expression popup: a workspace entry, one entry per root variable
 * holding a non-workspace workbook, then the Excel select assistants from the base factory. An
 * entry inserts the workbook name directly when the edited property's type accepts the workbook
 * type. Otherwise it gets a submenu of lazy dynamic values, external tools and quick items.
 * Autocompletion for the workspace name and the context for workbook-tagged items both use the
 * workbook options turned into a data-source dictionary, with the variable type resolved by name.
 */
using System;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using UiPath.Activities.Contracts.Services;
using UiPath.Shared.Extensions;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Components.BusinessWorkflow.Models;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Utilities;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ExpressionPopupButton
{
    public class ExcelMenuFactory : AssistantMenuFactory
    {
        /// <summary>
        /// Supplies the workbook type and per-variable workbook lookups for the root-variable
        /// entries. The workspace entry and autocompletion use Services.WorkbookService instead.
        /// </summary>
        private readonly IWorkbookApplicationService _workbookApplicationService;
        public const string ExcelSelectAssistantsCategory = "Excel/Select";

        public ExcelMenuFactory(IMenuFactoryServices factoryServices, IExpressionEditorWrapper editor, IExpressionMenuItemCallbacks callbacks, IMenuFactoryContext context, IWorkbookApplicationService workbookApplicationService) :
            base(factoryServices, editor, callbacks, context)
        {
            _workbookApplicationService = workbookApplicationService;
        }

        /// <summary>
        /// Nothing runs until the menu is enumerated, and each enumeration rebuilds the items. With
        /// ShowCard off it yields nothing at all, including the workspace and variable entries.
        /// </summary>
        public override IEnumerable<NestedMenuItem> CreateMenuItems()
        {
            if (!Context.Options.ShowCard)
            {
                yield break;
            }

            var workspaceMenuItem = CreateWorkspaceMenuItem();
            if (workspaceMenuItem != null)
            {
                yield return workspaceMenuItem;
            }

            foreach (var globalResource in CreateGlobalResourcesMenuItems())
            {
                yield return globalResource;
            }

            foreach (var menuItem in base.CreateMenuItems())
            {
                yield return menuItem;
            }
        }

        /// <summary>
        /// Options are built from workspace data only when workspace options exist and their
        /// NameForLater equals variableName. Any other variable, or no workspace, falls back to the
        /// base factory.
        /// </summary>
        public override IEnumerable<AutoCompleteOption> CreateAutoCompleteOptions(string variableName, string memberName, string memberArgument)
        {
            if (Context.WorkspaceOptions != null && Context.WorkspaceOptions.NameForLater == variableName)
            {
                // Workspace Options was Selected
                var data = Context.WorkspaceOptions.ToDictionary();
                Dictionary<string, object> dictionary = CreateContextFromDataSource(data);

                // Type.GetType returns null for a name it cannot resolve, and that null is passed
                // on as the variable type.
                Type variableType = System.Type.GetType(Services.WorkbookService.WorkbookTypeInfo.TypeName);
                foreach (var option in GetOptionsBasedOnContext(dictionary, variableType, memberName, memberArgument))
                {
                    yield return option;
                }
            }
            else
            {
                foreach (var autoCompleteOption in base.CreateAutoCompleteOptions(variableName, memberName, memberArgument))
                {
                    yield return autoCompleteOption;
                }
            }
        }

        /// <summary>
        /// Falls back to the Excel application card brush whenever the base supplies none.
        /// </summary>
        protected override DrawingBrush GetDefaultIcon(ExpressionAssistant assistant)
        {
            var iconBrush = base.GetDefaultIcon(assistant);
            if (iconBrush != null)
            {
                return iconBrush;
            }

            return Services.IconsService.GetBrushFromKey("ExcelApplicationCardIcon");
        }

        protected override IEnumerable<string> GetAssistantCategories()
        {
            yield return ExcelSelectAssistantsCategory;
        }

        /// <summary>
        /// For a BusinessWorkbookOptions tag, the context is built here and marked successful. Any
        /// other tag goes to the base.
        /// </summary>
        protected override MenuItemContext GetMenuItemContext(NestedMenuItem nestedMenuItem)
        {
            var context = new MenuItemContext();
            if (nestedMenuItem.Tag is BusinessWorkbookOptions options)
            {
                context.VariableType = System.Type.GetType(Services.WorkbookService.WorkbookTypeInfo.TypeName);
                context.VariableName = options.NameForLater;
                var dataProperties = options.ToDictionary();
                context.Data = CreateContextFromDataSource(dataProperties);
                context.Success = true;
                return context;
            }

            return base.GetMenuItemContext(nestedMenuItem);
        }

        /// <summary>
        /// The assistant becomes the tag, so GetMenuItemContext derives the submenu context from
        /// it. The icon is set only after the children exist.
        /// </summary>
        protected override NestedMenuItem CreateMenuItemFromAssistant(ExpressionAssistant assistant, bool withChildren)
        {
            var menuItem = CreateExcelMenuItem(assistant.Caption, assistant, withChildren);
            menuItem.IconBrush = GetDefaultIcon(assistant);

            return menuItem;
        }

        /// <summary>
        /// Yields nothing when no root variables are visible. The workbook type is resolved once
        /// and shared by every entry.
        /// </summary>
        private IEnumerable<NestedMenuItem> CreateGlobalResourcesMenuItems()
        {
            Type workbookType;
            IEnumerable<ModelItem> visibleRootVariables = Context.TargetProperty.GetRootVariables();
            if (visibleRootVariables.Any())
            {
                workbookType = Type.GetType(_workbookApplicationService.WorkbookType.TypeAsText);
                foreach (var variable in visibleRootVariables)
                {
                    var workbookOptions = _workbookApplicationService.TryGetVariableWorkbook(variable);
                    // A variable with no workbook, or whose workbook is the workspace, gets no
                    // entry here.
                    if (workbookOptions == null || workbookOptions.IsWorkspace)
                    {
                        continue;
                    }

                    // A compatible type makes the entry a leaf whose command inserts the name.
                    // Otherwise it gets the submenu built by CreateExcelMenuItem.
                    var isCompatibleWithExpression = ContextTargetType.IsCompatibleWithTargetType(workbookType);
                    var updatedWorkbookDisplayName = WorkspaceHelper.GetUpdatedWorkbookDisplayName(workbookOptions.NameForLater, workbookOptions.AutoSave);
                    var workspaceMenuItem = CreateExcelMenuItem(updatedWorkbookDisplayName, workbookOptions, withChildren: !isCompatibleWithExpression);
                    workspaceMenuItem.IconBrush = Services.IconsService.GetBrushFromKey("ExcelWorkspaceIcon");
                    if (isCompatibleWithExpression)
                    {
                        // The inserted expression is the variable name, not the display label,
                        // which may include the auto-save adjustment.
                        workspaceMenuItem.Command = Services.CommandFactory.CreateCommand(
                            () => { Callbacks.ExpressionAction(workbookOptions.NameForLater, workbookType, ExpressionActionType.Expression); });
                    }

                    yield return workspaceMenuItem;
                }
            }
        }

        private NestedMenuItem CreateWorkspaceMenuItem()
        {
            Type workbookType;
            // No workspace options, or a target type the workbook service deems not
            // Excel-compatible, means no entry.
            if (Context.WorkspaceOptions == null || !Services.WorkbookService.IsTypeCompatibleWithExcel(ContextTargetType))
            {
                return null;
            }

            workbookType = Type.GetType(Services.WorkbookService.WorkbookTypeInfo.TypeName);
            var isCompatibleWithExpression = ContextTargetType.IsCompatibleWithTargetType(workbookType);
            var updatedWorkbookDisplayName = WorkspaceHelper.GetUpdatedWorkbookDisplayName(strings.SelectFromWorkspace, Context.WorkspaceOptions.AutoSave);
            var menuItem = CreateExcelMenuItem(updatedWorkbookDisplayName, Context.WorkspaceOptions, withChildren: !isCompatibleWithExpression);
            menuItem.IconBrush = Services.IconsService.GetBrushFromKey("ExcelWorkspaceIcon");
            if (isCompatibleWithExpression)
            {
                // The lambda reads Context.WorkspaceOptions when the command runs, not when the
                // item is built.
                menuItem.Command = Services.CommandFactory.CreateCommand(
                    () => { Callbacks.ExpressionAction(Context.WorkspaceOptions.NameForLater, workbookType, ExpressionActionType.Expression); });
            }

            return menuItem;
        }

        /// <summary>
        /// Without children, the item is a bare label and tag. Otherwise Children is assigned
        /// before MakeLazy, so the loading stub lands first in the same collection, followed by the
        /// external tool item and then the quick items. The loaded values later replace the stub at
        /// the top.
        /// </summary>
        private NestedMenuItem CreateExcelMenuItem(string label, object tag, bool withChildren)
        {
            var menuItem = new NestedMenuItem
            {
                Label = label,
                Tag = tag
            };
            if (!withChildren)
            {
                return menuItem;
            }

            var childItems = new System.Collections.ObjectModel.ObservableCollection<NestedMenuItem>();
            menuItem.Children = childItems;

            // The context is derived from Tag, which is set above. The providers are then looked
            // up for the resolved variable type.
            var context = GetMenuItemContext(menuItem);
            var providers = Services.ExpressionService.GetAutoCompleteProvidersFor(context.VariableType).ToList();

            if (!Context.Options.HideDynamicValues)
            {
                MakeLazy(menuItem, LoadDynamicMenuItems);
            }

            if (Context.Options.ShowExternalTools)
            {
                var toolsMenuItem = CreateExternalToolMenuItem(tag, providers, context);
                if (toolsMenuItem != null)
                {
                    childItems.Add(toolsMenuItem);
                }
            }

            childItems.AddRange(GetQuickMenuItems(context, providers));

            return menuItem;
        }
    }
}
