/*
 * Builds menu items from the autocomplete options that registered AutoCompleteService providers
 * inject for the target property. CreateMenuItems gives each provider a context dictionary holding
 * the menu location, the property, a data source resolver and a string expander. It then turns the
 * returned options into NestedMenuItem trees. Leaf items carry a command that either writes an
 * expression through the callbacks or creates an ActivityWithResult, and GetDataSource lets
 * providers look up a symbol's current value.
 */
using System;
using System.Activities;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.Linq;
using UiPath.Activities.Contracts.Services;
using UiPath.Shared;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.TextComposer.Tokenizer;
using UiPath.Studio.Plugin.Workflow.Project;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Utilities;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ExpressionPopupButton
{
    class InjectedMenuFactory : BaseExpressionMenuFactory
    {
        /// <summary>
        /// Both delegates are created once per factory, so every provider gets the same instances
        /// in its context.
        /// </summary>
        private readonly Func<ModelProperty, Type, string, object> _dataSourceResolverFunction;
        private readonly Func<string, string> _expanderFunc;

        public InjectedMenuFactory(IMenuFactoryServices factoryServices, IExpressionEditorWrapper editor, IExpressionMenuItemCallbacks callbacks, IDesignTimeExpressionExpanderService expressionExpanderService, IMenuFactoryContext context)
            : base(factoryServices, editor, callbacks, context)
        {
            _dataSourceResolverFunction = GetDataSource;
            _expanderFunc = expressionExpanderService.ExpandString;
        }

        public override IEnumerable<NestedMenuItem> CreateMenuItems()
        {
            var items = new List<NestedMenuItem>();
            // Returns an empty list when injection is off, there is no target property, or no
            // providers are registered.
            if (!Context.Options.ShowInjected)
            {
                return items;
            }

            if (Context.TargetProperty == null)
            {
                return items;
            }

            var autoCompleteProviders = Services.ExpressionService.GetAutoCompleteProvidersFor(typeof(AutoCompleteService));

            if (autoCompleteProviders == null)
            {
                return items;
            }

            var argumentType = Context.TargetProperty.GetArgumentInnerType();

            // Three keys are built with nameof, while the resolver key is the value of
            // AutoCompleteService.ContextKeys.DataSourceResolverFunction itself.
            var autocompleteContext = new Dictionary<string, object>
            {
                {nameof(AutoCompleteService.ContextKeys.AutoCompleteLocation), GetLocation()},
                {nameof(AutoCompleteService.ContextKeys.ModelPropertyKey), Context.TargetProperty},
                {AutoCompleteService.ContextKeys.DataSourceResolverFunction, _dataSourceResolverFunction},
                {nameof(AutoCompleteService.ContextKeys.StringExpanderFunction), _expanderFunc},
            };

            foreach (AutoCompleteService autocompleteProvider in autoCompleteProviders)
            {
                try
                {
                    var newOptions = autocompleteProvider.GetOptions(typeof(AutoCompleteService),
                        autocompleteContext,
                        argumentType, null);
                    // AddRange enumerates the lazy CreateInjectedMenuItems inside the try, so a
                    // failure in GetOptions or while building top-level items is traced and the
                    // loop moves on to the next provider. Nested children are built later, when
                    // Children is enumerated.
                    items.AddRange(CreateInjectedMenuItems(newOptions));
                }
                catch (Exception e)
                {
                    e.Trace();
                }
            }

            return items;
        }

        /// <summary>
        /// Lookups run in order: first the workspace options, when symbolName equals NameForLater
        /// and the workbook type text starts with the requested type's full name. Next comes the
        /// source card value of the first expression assistant whose Symbol matches, then the value
        /// of the first variable up to the root whose Name equals symbolName. If none match, the
        /// result is null, and null arguments throw ArgumentNullException.
        /// </summary>
        private object GetDataSource(ModelProperty property, Type desiredDataSourceType, string symbolName)
        {
            _ = property ?? throw new ArgumentNullException(nameof(property));
            _ = desiredDataSourceType ?? throw new ArgumentNullException(nameof(desiredDataSourceType));
            _ = symbolName ?? throw new ArgumentNullException(nameof(symbolName));
            if (Context.WorkspaceOptions.NameForLater == symbolName &&
                BusinessProjectConstants.WorkbookType.TypeAsText.StartsWith(desiredDataSourceType.FullName))
            {
                // The workspace is returned as a dictionary built by
                // BusinessWorkbookOptionsHelper, not as the options object.
                return BusinessWorkbookOptionsHelper.ToDictionary(Context.WorkspaceOptions);
            }

            var resolved =
                Services.BusinessExtensionsService.GetExpressionAssistants(property.Parent, property,
                        desiredDataSourceType)
                    .FirstOrDefault(a => a.Symbol == symbolName)?.SourceCard?.GetCurrentValue();
            
            if (resolved != null)
            {
                return resolved;
            }
            
            resolved = property?.Parent?.GetAllVariablesToRoot()?
                    .FirstOrDefault(v => (v.Properties["Name"]?.ComputedValue as string) == symbolName)?.GetCurrentValue();

            if (resolved != null)
            {
                return resolved;
            }

            return null;
        }

        private string GetLocation()
        {
            // Maps the menu location to the name of the matching ContextKeys member; any other
            // location gives an empty string.
            switch (Context.Options.Location)
            {
                case ExpressionEditorMenuLocation.PropertyEditor:
                    return nameof(AutoCompleteService.ContextKeys.PropertyEditorLocation);
                case ExpressionEditorMenuLocation.TextComposer:
                    return nameof(AutoCompleteService.ContextKeys.TextComposerLocation);
                default:
                    return string.Empty;
            }
        }

        public override IEnumerable<AutoCompleteOption> CreateAutoCompleteOptions(string variableName, string memberName, string memberArgument)
        {
            // This factory offers no autocomplete options of its own; it only produces menu items.
            return Enumerable.Empty<AutoCompleteOption>();
        }

        private IEnumerable<NestedMenuItem> CreateInjectedMenuItems(IEnumerable<AutoCompleteOption> options)
        {
            // Options that produce null, such as activity options that do not apply here, are
            // dropped.
            foreach (var option in options)
            {
                var item = CreateInjectedMenuItemFromAutoCompleteOption(option);
                if (item != null)
                {
                    yield return item;
                }
            }
        }
        
        private NestedMenuItem CreateInjectedMenuItemFromAutoCompleteOption(AutoCompleteOption option)
        {
            Command innerCommand;
            if (IsActivityWithResultOption(option))
            {
                var direction = Context.TargetProperty.PropertyType.DirectionFromType();
                // Activity options are offered only for In arguments in the property editor;
                // anywhere else the option yields no item.
                if (direction != ArgumentDirection.In || Context.Options.Location != ExpressionEditorMenuLocation.PropertyEditor)
                {
                    return null;
                }

                innerCommand = Services.CommandFactory.CreateCommand(() =>
                {
                    // Activator.CreateInstance needs a public parameterless constructor on
                    // ExpressionType; the new activity is handed to ActivityWithResultAction.
                    var activity = (ActivityWithResult) Activator.CreateInstance(option.ExpressionType);
                    Callbacks.ActivityWithResultAction(activity);
                });
            }
            else
            {
                innerCommand = Services.CommandFactory.CreateCommand(() =>
                {
                    ApplyExpression(option);
                });
            }
            // Options whose ExpressionType is AutoCompleteService itself get Position Top, which
            // the ordering service's ArrangeItems lifts above its separator. Only leaves get a
            // command; an option with Children becomes a submenu built recursively by this method.
            var item = new NestedMenuItem
            {
                Label = option.Label,
                IconBrush = GetAutoCompleteOptionIcon(option),
                Position = option.ExpressionType == typeof(AutoCompleteService)?  NestedMenuItemPosition.Top : NestedMenuItemPosition.Default,
                Command = option.Children == null ? innerCommand : null,
                Children = option.Children?.Select(CreateInjectedMenuItemFromAutoCompleteOption)
            };
            return item;
        }

        private void ApplyExpression(AutoCompleteOption option)
        {
            switch (option.ActionType)
            {
                case nameof(AutoCompleteOption.ActionTypes.AppendExpression):
                    // An append with no expression leaves the property unchanged.
                    if (string.IsNullOrEmpty(option.Expression))
                    {
                        return;
                    }
                    var argumentType = Context.TargetProperty.GetArgumentInnerType();
                    // For string or object targets, the wrapped option expression is appended
                    // after the property's current composer content. Other types set the option's
                    // expression alone.
                    if (argumentType == typeof(string) || argumentType == typeof(object))
                    {
                        var content = TextComposerHelper.GetContentWithPlaceHolders(Context.TargetProperty, Services.TextComposerExpressionParser);

                        var newExpression =  ComposerExpressionParserHelper.WrapWithExpressionPlaceholder(option.Expression);
                                        
                        // The combined text holds the new placeholder, so it is always output as an expression.
                        var text = Services.TextComposerExpressionParser.ToComposerExpression(content + newExpression, true);
                        
                        Callbacks.ExpressionAction(text, option.ExpressionType);
                    }
                    else
                    {
                        Callbacks.ExpressionAction(option.Expression, option.ExpressionType);
                    } 
                    break;
                case nameof(AutoCompleteOption.ActionTypes.ReplaceExpresssion):
                    
                    // Sets the option's expression without combining it with the current content.
                    Callbacks.ExpressionAction(option.Expression, option.ExpressionType);
                    break;
                default:
                    // This runs when the menu command executes, outside the provider try/catch in
                    // CreateMenuItems, so it is not traced there.
                    throw new NotSupportedException(option.ActionType.ToString());
            }
        }

        private static bool IsActivityWithResultOption(AutoCompleteOption option)
        {
            // An option with no expression text and an ActivityWithResult type is treated as an
            // activity to create; any option with expression text is applied as an expression.
            return option.Expression == null && typeof(ActivityWithResult).IsAssignableFrom(option.ExpressionType);
        }
    }
}
