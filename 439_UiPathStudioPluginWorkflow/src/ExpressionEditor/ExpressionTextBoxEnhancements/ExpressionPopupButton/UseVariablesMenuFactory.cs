/*
 * Builds the expression popup's variables menu. When the context's options allow variables, each
 * variable in scope whose type fits the target property becomes a leaf that inserts its name. An
 * incompatible variable becomes a submenu of member options from the expression service's
 * autocomplete providers, or is dropped if it has none. The whole menu is omitted when no item
 * survives, and picking an item sends the resulting expression to the callbacks' ExpressionAction.
 */
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.Linq;
using UiPath.Activities.Contracts.Services;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ExpressionPopupButton
{
    public class UseVariablesMenuFactory : BaseExpressionMenuFactory
    {
        private const string IconKey = "AssignIcon";

        public UseVariablesMenuFactory(IMenuFactoryServices factoryServices, IExpressionEditorWrapper editor, IExpressionMenuItemCallbacks callbacks, IMenuFactoryContext context)
            : base(factoryServices, editor, callbacks, context)
        {
        }

        /// <summary>
        /// This factory contributes menu items only and offers no autocomplete options for any
        /// input.
        /// </summary>
        public override IEnumerable<AutoCompleteOption> CreateAutoCompleteOptions(string variableName, string memberName, string memberArgument) => Enumerable.Empty<AutoCompleteOption>();

        /// <summary>
        /// Iterator method, so nothing is read from the context until the result is enumerated; it
        /// yields at most one item.
        /// </summary>
        public override IEnumerable<NestedMenuItem> CreateMenuItems()
        {
            if (Context.Options.ShowVariables)
            {
                var variablesMenu = GetVariableMenuItems();
                if (variablesMenu != null)
                {
                    yield return variablesMenu;
                }
            }
        }

        private NestedMenuItem? GetVariableMenuItems()
        {
            // Variables are taken from the target property's parent model item.
            var variables = Context.TargetProperty.Parent.GetVariablesExcludingRoot();
            return BuildVariableMenuItems(variables);
        }

        /// <summary>
        /// Returns null when no variable produced an item, so CreateMenuItems yields nothing.
        /// </summary>
        private NestedMenuItem? BuildVariableMenuItems(IEnumerable<ModelItem> variables)
        {
            var variablesMenuItems = new List<NestedMenuItem>();

            foreach (var variable in variables)
            {
                var variableName = variable.GetName();

                if (IsCompatibleWithUnderlyingType(variable))
                {
                    variablesMenuItems.Add(CreateMenuItemFor(variableName));
                }
                else
                {
                    var subMenuItems = GetVariablePropertiesMenuItems(variable);
                    // A variable with neither a compatible type nor any member options gets no
                    // entry.
                    if (subMenuItems.Any())
                    {
                        variablesMenuItems.Add(CreateMenuItemFor(variableName, subMenuItems));
                    }
                }
            }

            if (variablesMenuItems.Any())
            {
                return new NestedMenuItem()
                {
                    Label = strings.BusinessVariablesMenuItemLabel,
                    IconBrush = Services.IconsService.GetBrushFromKey(IconKey),
                    Children = variablesMenuItems
                };
            }

            return null;
        }

        private bool IsCompatibleWithUnderlyingType(ModelItem variable) =>
            ContextTargetType.IsCompatibleWithTargetType(variable.GetModelItemType());

        /// <summary>
        /// Becomes a submenu when given a non-empty child list; with null or an empty list it
        /// becomes a leaf whose command inserts the label as an expression with no type.
        /// </summary>
        private NestedMenuItem CreateMenuItemFor(string label, IList<NestedMenuItem>? childItems = null)
        {
            string variableName = label;

            var menuItem = new NestedMenuItem
            {
                Label = variableName,
                IconBrush = Services.IconsService.GetBrushFromKey(IconKey)
            };

            bool isSubmenu = childItems is not null && childItems.Any();

            if (isSubmenu)
            {
                menuItem.Children = childItems;
            }
            else
            {
                menuItem.Command = Services.CommandFactory.CreateCommand(() =>
                {
                    Callbacks.ExpressionAction(variableName, null, ExpressionActionType.Expression);
                });
            }

            return menuItem;
        }

        private IList<NestedMenuItem> GetVariablePropertiesMenuItems(ModelItem variable)
        {
            var variableType = variable.GetModelItemType();

            // Each provider gets its own empty context, and all their options are flattened into
            // one list. An option whose Expression is 'Count' on a variable named 'items' inserts
            // 'items.Count' with the option's expression type.
            var items = Services.ExpressionService.GetAutoCompleteProvidersFor(variableType)
                .SelectMany(provider =>
                {
                    var context = CreateEmptyContext();
                    return provider
                        .GetOptions(variableType, context, ContextTargetType, null)
                        .Select(op =>
                        {
                            var menuItem = new NestedMenuItem
                            {
                                Label = op.Label,
                                Command = Services.CommandFactory.CreateCommand(() =>
                                {
                                    // The variable name is read again when the command runs, not
                                    // when the menu is built.
                                    Callbacks.ExpressionAction(variable.GetName() + "." + op.Expression, op.ExpressionType, ExpressionActionType.Expression);
                                }),
                                IconBrush = Services.IconsService.GetBrushFromKey(IconKey)
                            };

                            return menuItem;
                        });
                })
                .ToList();

            return items;
        }
    }
}
