/*
 * Builds an optional "use saved values" submenu for an expression editor popup. Subclasses supply
 * the candidate values and, for each one, its label, icon, expression text and type. Each value is
 * checked against the target property's type. When direct matching is on and the target direction
 * is not In, only exact or untyped matches are offered. Other targets take compatible values, with
 * ".ToArray" appended where needed, and In targets also get conversion items and property
 * sub-items from autocomplete providers. Every leaf item's command sends an expression text and
 * its type to Callbacks.ExpressionAction.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.Linq;
using UiPath.Activities.Contracts.Services;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.TextComposer.Tokenizer;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.TextComposer;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ExpressionPopupButton
{
    public abstract class BaseSavedValueMenuFactory<T> : BaseExpressionMenuFactory
    {
        /// <summary>
        /// Always a VbTypeConversionHelper, created in the constructor; it builds conversion
        /// expressions and decides which basic types can be converted to when the target is object.
        /// </summary>
        private readonly ITypeConversionHelper _typeConversionHelper;

        /// <summary>
        /// Defaults to true and is read by ShouldAddConversionItems, which subclasses can override
        /// to ignore it.
        /// </summary>
        public bool EnableConversionItems { get; set; } = true;

        protected abstract string RootMenuItemLabel { get; }
        protected abstract string RootMenuItemIcon { get; }

        /// <summary>
        /// Enumerated once for each menu build in GetUseSavedValuesMenuItem; each value then goes
        /// through the type-matching rules.
        /// </summary>
        protected abstract IEnumerable<T> GetSourceValue();
        protected abstract string GetLabel(T sourceValue);
        protected abstract string GetIcon(T sourceValue);
        protected abstract Type GetExpressionType(T sourceValue);
        protected abstract string GetExpression(T sourceValue);

        protected BaseSavedValueMenuFactory(IMenuFactoryServices factoryServices,
            IExpressionEditorWrapper editor,
            IExpressionMenuItemCallbacks callbacks,
            IMenuFactoryContext context)
            : base(factoryServices, editor, callbacks, context)
        {
            _typeConversionHelper = new VbTypeConversionHelper();
        }

        /// <summary>
        /// Saved values contribute nothing to autocomplete, so this always returns an empty
        /// sequence.
        /// </summary>
        public override IEnumerable<AutoCompleteOption> CreateAutoCompleteOptions(string variableName, string memberName, string memberArgument)
        {
            return Enumerable.Empty<AutoCompleteOption>();
        }

        public override IEnumerable<NestedMenuItem> CreateMenuItems()
        {
            // This is an iterator, so neither the options check nor the menu construction runs
            // until the result is enumerated.
            if (!Context.Options.ShowUseSavedValues)
                yield break;

            var menu = GetUseSavedValuesMenuItem();
            if (menu != null)
                yield return menu;
        }

        /// <summary>
        /// When true, targets whose direction is not In accept only untyped out arguments or an
        /// exact inner-type match, and never get conversion or property items.
        /// </summary>
        protected virtual bool UseDirectMatchForOutArguments => true;

        protected virtual bool ShouldAddConversionItems()
        {
            return EnableConversionItems;
        }

        /// <summary>
        /// Returns a root item holding one child or more per matching value, or null when nothing
        /// matched, so CreateMenuItems can skip the menu.
        /// </summary>
        private NestedMenuItem GetUseSavedValuesMenuItem()
        {
            var menuItems = new List<NestedMenuItem>();
            var sourceValues = GetSourceValue();

            foreach (var value in sourceValues)
            {
                var expressionType = GetExpressionType(value);

                var direction = Context.TargetProperty.PropertyType.DirectionFromType();
                if (UseDirectMatchForOutArguments && direction != ArgumentDirection.In)
                {
                    // For an untyped OutArgument or InOutArgument target, a value is offered when
                    // object passes IsCompatibleWithTargetType for its type; the continue stops
                    // the exact-match check from adding it a second time.
                    if (Context.TargetProperty?.PropertyType == typeof(OutArgument) || Context.TargetProperty?.PropertyType == typeof(InOutArgument))
                    {
                        if (typeof(object).IsCompatibleWithTargetType(expressionType))
                        {
                            menuItems.Add(CreateValueMenuItem(value, true));
                            continue;
                        }
                    }
                    // Exact type equality: for example, an OutArgument<Int32> target accepts an
                    // Int32 value but not an Int64 or object value.
                    if (Context.TargetProperty.GetArgumentInnerType() == expressionType)
                        menuItems.Add(CreateValueMenuItem(value, true));
                }
                else
                {
                    string nullableTypeCompatibilitySufix;
                    // On success the suffix is null, or ".ToArray" when the match came through the
                    // array-as-IEnumerable rule.
                    if (IsContextTargetPropertyCompatibleWithTargetType(expressionType, out nullableTypeCompatibilitySufix))
                    {
                        menuItems.Add(CreateValueMenuItem(value, true, nullableTypeCompatibilitySufix));
                    }
                    else if (direction == ArgumentDirection.In)
                    {
                        //conversion items
                        var conversionItems = CreateConversionMenuItems(value);
                        // Conversion and property items are built only when there is no direct
                        // match and the target direction is In.
                        menuItems.AddRange(conversionItems);

                        //expandable items (properties)
                        var expandableItems = LookupAndCreateExpandableOptions(value);
                        menuItems.AddRange(expandableItems);
                    }
                }
            }

            if (menuItems.Any())
            {
                return new NestedMenuItem()
                {
                    Label = RootMenuItemLabel,
                    IconBrush = Services.IconsService.GetBrushFromKey(RootMenuItemIcon),
                    Children = menuItems
                };
            }

            return null;
        }

        /// <summary>
        /// Tries three rules in order: a direct managed-type match, then an array target matched
        /// through its IEnumerable form, then generic-definition compatibility, which applies only
        /// when the property carries IsLinkedToActivityGenericTypeArgument metadata.
        /// </summary>
        private bool IsContextTargetPropertyCompatibleWithTargetType(Type expressionType, out string expressionSufixForCompatibility)
        {
            expressionSufixForCompatibility = null;

            // managed types match
            if (ContextTargetType.IsCompatibleWithTargetType(expressionType))
                return true;

            // Array matches with IEnumerable<T>
            var contextInnerIenumerableType = ContextTargetType.GetArrayAsIEnumerable();
            // The check that the converted type differs from ContextTargetType keeps this rule
            // from repeating the first check; a match appends ".ToArray", so an expression "items"
            // is inserted as "items.ToArray".
            if (contextInnerIenumerableType != null && contextInnerIenumerableType != ContextTargetType && contextInnerIenumerableType.IsCompatibleWithTargetType(expressionType))
            {
                expressionSufixForCompatibility = ".ToArray";
                return true;
            }

            var isLinkedToActivityGenericTypeArgumentMetatada = MetadataInfoUtils.GetMetadata(Context.TargetProperty, "IsLinkedToActivityGenericTypeArgument");
            return isLinkedToActivityGenericTypeArgumentMetatada.Any() && ContextTargetType.AreGenericTypeDefinitionsCompatible(expressionType);
        }

        /// <summary>
        /// With addCommand false the item has no command and acts only as a parent for property
        /// sub-items.
        /// </summary>
        private NestedMenuItem CreateValueMenuItem(T value, bool addCommand = true, string expressionSufix = null)
        {
            var valueMenuItem = new NestedMenuItem()
            {
                Label = GetLabel(value),
                IconBrush = Services.IconsService.GetBrushFromKey(GetIcon(value))
            };

            if (addCommand)
            {
                var expression = GetExpression(value);
                var expressionType = GetExpressionType(value);
                // The expression and type are read once, when the item is built; a null suffix
                // concatenates as nothing, so the plain expression is inserted.
                var localCommand = Services.CommandFactory.CreateCommand(() => Callbacks.ExpressionAction(expression + expressionSufix, expressionType, ExpressionActionType.Expression));
                valueMenuItem.Command = localCommand;
            }
            return valueMenuItem;
        }

        private IEnumerable<NestedMenuItem> CreateConversionMenuItems(T sourceValue)
        {
            if (!ShouldAddConversionItems())
                return Enumerable.Empty<NestedMenuItem>();

            var sourceValueType = GetExpressionType(sourceValue);
            // Only values of a basic business type or of object get conversion items; any other
            // value type yields none.
            if (!BusinessTypeExtensions.BusinessBasicTypes.Contains(sourceValueType) && sourceValueType != typeof(object))
                return Enumerable.Empty<NestedMenuItem>();

            var expression = GetExpression(sourceValue);

            // A Nullable target is unwrapped, so an Int32? target offers a conversion to Int32.
            var ctxTargetType = ContextTargetType.IsGenericType && ContextTargetType.GetGenericTypeDefinition() == typeof(Nullable<>)
                ? Nullable.GetUnderlyingType(ContextTargetType)
                : ContextTargetType;
            // An object target offers one conversion for every basic type the helper supports; any
            // other target offers a single conversion to its own type.
            var convertToTypes = ctxTargetType == typeof(object)
                ? BusinessTypeExtensions.BusinessBasicTypes.Where(_typeConversionHelper.SupportsConversionToType)
                : new[] { ctxTargetType };

            var conversionItems = new List<NestedMenuItem>();
            foreach (var convertToType in convertToTypes)
            {
                string conversionExpr;
                string typeDisplayName;
                // Types for which the helper cannot build an expression are skipped silently.
                if (_typeConversionHelper.TryGetConvertVariableExpression(convertToType, expression, sourceValueType, out typeDisplayName, out conversionExpr))
                {
                    var command = Services.CommandFactory.CreateCommand(() => Callbacks.ExpressionAction(conversionExpr, convertToType, ExpressionActionType.Expression));
                    // The label is the value's label followed by the helper's type display name in
                    // parentheses.
                    conversionItems.Add(new NestedMenuItem()
                    {
                        Label = GetLabel(sourceValue) + " (" + typeDisplayName + ")",
                        Command = command,
                        IconBrush = Services.IconsService.GetBrushFromKey(GetIcon(sourceValue))
                    });
                }
            }

            return conversionItems;
        }

        private IEnumerable<NestedMenuItem> LookupAndCreateExpandableOptions(T value)
        {
            var expressionType = GetExpressionType(value);
            // A null provider list yields no items.
            var autoCompleteProviders = Services.ExpressionService.GetAutoCompleteProvidersFor(expressionType);

            if (autoCompleteProviders != null)
            {
                foreach (var provider in autoCompleteProviders)
                {
                    // Each provider gets a fresh empty context, so no state is shared between
                    // providers.
                    var contextData = CreateEmptyContextWithEmptyDataSourceDictionary();
                    // Options are kept only when they pass the base class's
                    // CheckBasicTypeCondition.
                    var options = provider.GetOptions(expressionType, contextData, ContextTargetType).Where(CheckBasicTypeCondition).ToList();

                    if (options.Any())
                    {
                        // One parent item is made for each provider that returns options, so the
                        // same value can appear more than once.
                        var valueMenuItem = CreateValueMenuItem(value, false);
                        var subitems = new List<NestedMenuItem>();
                        valueMenuItem.Children = subitems;

                        foreach (var option in options)
                        {
                            // GetExpression is called when the command runs, not when the item is
                            // built, and the result is "expression.option", for example
                            // "row.Count".
                            var localCommand = Services.CommandFactory.CreateCommand(() =>
                                Callbacks.ExpressionAction(GetExpression(value) + "." + option.Expression, option.ExpressionType, ExpressionActionType.Expression));

                            subitems.Add(new NestedMenuItem()
                            {
                                Label = option.Label,
                                Command = localCommand,
                                IconBrush = Services.IconsService.GetBrushFromKey(GetIcon(value))
                            });
                        }
                        yield return valueMenuItem;
                    }
                }
            }
        }
    }
}
