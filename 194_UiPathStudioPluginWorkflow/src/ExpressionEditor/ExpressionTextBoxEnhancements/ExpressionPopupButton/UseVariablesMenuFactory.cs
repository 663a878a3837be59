/*
 * Builds the variables submenu from variables visible from the target property's parent, excluding
 * root-level ones. A variable whose type fits the target inserts its name directly. Otherwise,
 * members offered by the autocomplete providers for its type become child items that insert
 * "name.member". A variable with neither is left out. The submenu is returned only when
 * ShowVariables is set and at least one item was built.
 */
using System.Collections.Generic;
using System.Linq;
using System.Activities.Presentation.Model;
using UiPath.Activities.Contracts.Services;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ExpressionPopupButton
{
    public class UseVariablesMenuFactory : BaseExpressionMenuFactory
    {
        /// <summary>
        /// The same icon is used for the submenu, for each variable and for each member item.
        /// </summary>
        private const string IconKey = "AssignIcon";

        public UseVariablesMenuFactory(IMenuFactoryServices factoryServices, IExpressionEditorWrapper editor, IExpressionMenuItemCallbacks callbacks, IMenuFactoryContext context) : base(factoryServices, editor, callbacks, context)
        {
        }

        public override IEnumerable<AutoCompleteOption> CreateAutoCompleteOptions(string variableName, string memberName, string memberArgument)
        {
            return Enumerable.Empty<AutoCompleteOption>();
        }

        public override IEnumerable<NestedMenuItem> CreateMenuItems()
        {
            if (!Context.Options.ShowVariables)
            {
                yield break;
            }

            var variablesMenuItem = GetVariableMenuItems();

            if (variablesMenuItem != null)
            {
                yield return variablesMenuItem;
            }
        }

        private NestedMenuItem GetVariableMenuItems()
        {
            var visibleVariables = Context.TargetProperty.Parent.GetVariablesExcludingRoot();
            return BuildVariableMenuItems(visibleVariables);
        }

        private NestedMenuItem BuildVariableMenuItems(IEnumerable<ModelItem> variables)
        {
            var menuOptions = new List<NestedMenuItem>();

            foreach (var variable in variables)
            {
                var variableName = variable.GetName();

                // A compatible variable becomes a leaf item, and its members are not listed.
                if (IsCompatibleWithUnderlyingType(variable))
                {
                    menuOptions.Add(CreateMenuItemFor(variableName));
                    continue;
                }

                var properties = GetVariablePropertiesMenuItems(variable);

                // Variables with an incompatible type and no member options are omitted entirely.
                if (properties.Any())
                {
                    menuOptions.Add(CreateMenuItemFor(variableName, properties));
                }
            }

            // Null tells CreateMenuItems to yield nothing, instead of showing an empty variables
            // parent.
            if (menuOptions.Any())
            {
                return new NestedMenuItem()
                {
                    Label = strings.BusinessVariablesMenuItemLabel,
                    IconBrush = Services.IconsService.GetBrushFromKey(IconKey),
                    Children = menuOptions
                };
            }

            return null;
        }

        private bool IsCompatibleWithUnderlyingType(ModelItem variable)
        {
            return ContextTargetType.IsCompatibleWithTargetType(variable.GetModelItemType());
        }

        /// <summary>
        /// With child items, the entry is a parent with no command. Otherwise it is a leaf that
        /// inserts the label as an expression with a null type.
        /// </summary>
        private NestedMenuItem CreateMenuItemFor(string label, IList<NestedMenuItem> childItems = null)
        {
            var variableName = label;
            var item = new NestedMenuItem()
            {
                Label = variableName,
                IconBrush = Services.IconsService.GetBrushFromKey(IconKey)
            };
            
            if (childItems != null && childItems.Any())
            {
                item.Children = childItems;
                return item;
            }

            var command = Services.CommandFactory.CreateCommand(() => Callbacks.ExpressionAction(variableName, null, ExpressionActionType.Expression));
            item.Command = command;
            return item;
        }

        private IList<NestedMenuItem> GetVariablePropertiesMenuItems(ModelItem variable)
        {
            var variableType = variable.GetModelItemType();
            var types = Services.ExpressionService.GetAutoCompleteProvidersFor(variableType);
            
            // Flattens the options of every provider into one list, so members from several
            // providers appear side by side under a single variable entry.
            var options = types.SelectMany(provider =>
            {
                var context = CreateEmptyContext();
                var providerOptions = provider.GetOptions(variableType, context, ContextTargetType, null).ToList();
                return providerOptions.Select(op =>
                { 
                    // The variable name is read again when the command runs. Example: variable
                    // "total" with option expression "Length" inserts "total.Length", typed by the
                    // option's ExpressionType.
                    return new NestedMenuItem()
                    {
                        Label = op.Label,
                        Command = Services.CommandFactory.CreateCommand(() => Callbacks.ExpressionAction($"{variable.GetName()}.{op.Expression}", op.ExpressionType, ExpressionActionType.Expression)),
                        IconBrush = Services.IconsService.GetBrushFromKey(IconKey)
                    };
                });
            }).ToList();

            // An empty list here means the variable is skipped by BuildVariableMenuItems.
            return options;
        }
    }
}
