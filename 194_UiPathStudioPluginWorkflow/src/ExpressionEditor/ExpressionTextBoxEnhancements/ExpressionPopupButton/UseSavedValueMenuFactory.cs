/*
 * Builds the "use saved value" submenu from binding expressions saved in the current expression
 * context. A binding whose resolved type fits the target type becomes a direct item that inserts
 * its raw expression. A binding that does not fit is expanded through the autocomplete providers
 * registered for its type, giving parent items whose children insert member accesses such as
 * "raw.member". The submenu appears only when ShowUseSavedValues is set and at least one item
 * results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.Activities.Contracts.Services;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Services;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ExpressionPopupButton
{
    public class UseSavedValueMenuFactory : BaseExpressionMenuFactory
    {
        public UseSavedValueMenuFactory(IMenuFactoryServices factoryServices, IExpressionEditorWrapper editor, IExpressionMenuItemCallbacks callbacks, IMenuFactoryContext context) : base(factoryServices, editor, callbacks, context)
        {
        }

        public override IEnumerable<AutoCompleteOption> CreateAutoCompleteOptions(string variableName, string memberName, string memberArgument)
        {
            return Enumerable.Empty<AutoCompleteOption>();
        }

        public override IEnumerable<NestedMenuItem> CreateMenuItems()
        {
            if (!Context.Options.ShowUseSavedValues)
            {
                yield break;
            }

            var usedSavedValueMenuItem = GetCompatibleSavedValues();

            if (usedSavedValueMenuItem != null)
            {
                yield return usedSavedValueMenuItem;
            }

        }
        
        private NestedMenuItem GetCompatibleSavedValues()
        {
            var compatibleBindings = new List<NestedMenuItem>();

            foreach (var binding in Services.ActivityBindingService.GetAllBindingExpressions(Context.ExpressionContext))
            {
                // Passing false returns null for a type name that cannot be resolved, instead of
                // throwing.
                var bindingType = Type.GetType(binding.Expression.ExpressionType, false);

                // A compatible binding is inserted as it stands and is never expanded into
                // members.
                if (ContextTargetType.IsCompatibleWithTargetType(bindingType))
                {
                    compatibleBindings.Add(CreateDirectBindingOption(binding));
                    continue;
                }

                var availableToExpand = LookupAndCreateExpandableBindingOptions(bindingType, binding);
                compatibleBindings.AddRange(availableToExpand);
            }

            // Returning null lets CreateMenuItems skip the submenu instead of showing an empty
            // parent.
            if (compatibleBindings.Any())
            {
                return new NestedMenuItem()
                {
                    Label = strings.UsedSavedValue,
                    IconBrush = Services.IconsService.GetBrushFromKey("SaveForLaterIcon"),
                    Children = compatibleBindings
                };
            }

            return null;
        }

        /// <summary>
        /// addCommand is false when the item serves only as a parent for member options. Clicking
        /// that parent inserts nothing, and only its children carry commands.
        /// </summary>
        private NestedMenuItem CreateDirectBindingOption(ExpressionWithPreview binding, bool addCommand = true)
        {
            var item = new NestedMenuItem()
            {
                Label = binding.ExpressionPreview.Preview,
                IconBrush = Services.IconsService.GetBrushFromKey("SaveForLaterIcon")
            };

            if (addCommand)
            {
                var bindingType = Type.GetType(binding.Expression.ExpressionType);
                // The binding's type is resolved once, when the item is built, and is passed along
                // with the raw expression so the caller knows its type.
                item.Command = Services.CommandFactory.CreateCommand(() => Callbacks.ExpressionAction(binding.Expression.RawExpression, bindingType, ExpressionActionType.Expression));
            }
            
            return item;
        }

        private IEnumerable<NestedMenuItem> LookupAndCreateExpandableBindingOptions(Type expressionType, ExpressionWithPreview binding)
        {
            // A type with no registered providers yields no expandable entries.
            var providersForActivityType = Services.ExpressionService.GetAutoCompleteProvidersFor(expressionType);
            if (providersForActivityType == null)
            {
                yield break;
            }

            // Each provider that returns options produces its own parent item. Two such providers
            // for one binding give two entries with the same preview label.
            foreach (var provider in providersForActivityType)
            {
                var context = CreateEmptyContext();
                // The target type is passed so the provider can offer only members that fit the
                // field being edited.
                var options = provider.GetOptions(expressionType, context, ContextTargetType, null).ToList();
                if (options.Any())
                {
                    var item = CreateDirectBindingOption(binding, false);
                    var children = new List<NestedMenuItem>();
                    item.Children = children;
                    foreach (var option in options)
                    {
                        // Example: raw expression "config" with option expression "Count" inserts
                        // "config.Count", typed by the option's own ExpressionType.
                        var command = Services.CommandFactory.CreateCommand(() => Callbacks.ExpressionAction($"{binding.Expression.RawExpression}.{option.Expression}", option.ExpressionType, ExpressionActionType.Expression));
                        children.Add(new NestedMenuItem()
                        {
                            Label = option.Label,
                            Command = command,
                            IconBrush = Services.IconsService.GetBrushFromKey("SaveForLaterIcon")
                        });
                    }

                    yield return item;
                }
            }
        }
    }
}
