/*
 * Turns the expression assistants in the factory context into expression-editor menu items and
 * autocomplete options, limited to the categories a subclass returns. Each assistant with a source
 * variable becomes a menu item whose Tag carries the assistant. That tag is later rebuilt into a
 * MenuItemContext (variable type, name and a data dictionary), which drives the provider lookups
 * for the quick options, the lazily loaded dynamic options and the external-tool entry. Clicking
 * an option writes an expression through Callbacks.ExpressionAction, opens a hosted tool window,
 * or starts an external tool session whose callback writes back on the dispatcher. Dynamic loading
 * and external tool launch run their provider calls on Task.Run.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using UiPath.Activities.Contracts;
using UiPath.Activities.Contracts.CodeAnalysis;
using UiPath.Activities.Contracts.Services;
using UiPath.Shared;
using UiPath.Shared.Events;
using UiPath.Shared.Extensions;
using UiPath.Studio.App.Desktop.Utilities.Drawing;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.Toolbox;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Utilities;
using static System.Activities.Presentation.View.DesignerView;
using static UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ExpressionPopupButton.MenuFactoryHelpers;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ExpressionPopupButton
{
    /// <summary>
    /// Subclasses only choose the assistant categories; menu building, option loading and
    /// expression writing are shared here and can be overridden through the virtual members.
    /// </summary>
    public abstract class AssistantMenuFactory : BaseExpressionMenuFactory
    {
        protected AssistantMenuFactory(IMenuFactoryServices factoryServices, IExpressionEditorWrapper editor, IExpressionMenuItemCallbacks callbacks, IMenuFactoryContext context)
            : base(factoryServices, editor, callbacks, context)
        {
        }

        /// <summary>
        /// Categories are compared by equality with each assistant's Category, and the method is
        /// called again for every assistant filtered. An empty result yields no menu items and no
        /// autocomplete options.
        /// </summary>
        protected abstract IEnumerable<string> GetAssistantCategories();

        /// <summary>
        /// Called after an external or hosted tool writes an expression, to bring the current
        /// process's main window to the front.
        /// </summary>
        [DllImport("USER32.DLL")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Items are yielded lazily, one per matching assistant with a source variable. Assistants
        /// whose source card is the parent of the edited property are excluded, so the activity
        /// that owns the property is not offered as its own source.
        /// </summary>
        public override IEnumerable<NestedMenuItem> CreateMenuItems()
        {
            var filteredAssistants = Context.ExpressionAssistants
                .Where(e => e.SourceCard != Context.TargetProperty.Parent &&
                            GetAssistantCategories().Any(c => e.Category == c));

            // add source variables
            foreach (var assistant in filteredAssistants.Where(m => m?.SourceVariable != null))
            {
                var assistantMenuItem = CreateAssistantMenuItemWithDirectMatchCheck(assistant);
                yield return assistantMenuItem;
            }
        }

        /// <summary>
        /// A null variableName keeps every assistant in the categories; otherwise only assistants
        /// whose source variable name equals it contribute. Unlike CreateMenuItems, no source-card
        /// exclusion is applied here.
        /// </summary>
        public override IEnumerable<AutoCompleteOption> CreateAutoCompleteOptions(string variableName, string memberName, string memberArgument)
        {
            var filteredAssistants = Context.ExpressionAssistants
                .Where(e => GetAssistantCategories().Contains(e.Category));

            // add from source variables
            foreach (var option in filteredAssistants.Where(m => m?.SourceVariable != null &&
                                                       (variableName == null ||
                                                        m.GetSourceVariableName() == variableName))
                                                     .SelectMany(a => CreateAutoCompleteOptionsFromAssistant(a, memberName, memberArgument)))
            {
                yield return option;
            }
        }

        /// <summary>
        /// Returns null when the assistant or its IconBrushUri is null, leaving the item without an
        /// icon.
        /// </summary>
        protected virtual DrawingBrush GetDefaultIcon(ExpressionAssistant assistant)
        {
            return assistant?.IconBrushUri != null ? DrawingBrushHelper.FromUiPathUri(assistant.IconBrushUri) : null;
        }

        /// <summary>
        /// The default GetMenuItemContext reads the Tag as an ExpressionAssistant. An override that
        /// returns any other tag must also override GetMenuItemContext, or
        /// CreateMenuItemFromAssistant will return null.
        /// </summary>
        protected virtual object CreateMenuItemTagFromAssistant(ExpressionAssistant assistant) => assistant;

        protected virtual IEnumerable<AutoCompleteOption> CreateAutoCompleteOptionsFromAssistant(ExpressionAssistant assistant, string memberName, string memberArgument)
        {
            // The data dictionary built here is modified by GetOptionsBasedOnContext, which sets
            // its MaxDepth key to 1.
            var context = CreateContextFromDataSource(assistant.SourceCard?.GetCurrentValue());
            return GetOptionsBasedOnContext(context, assistant?.SymbolType, memberName, memberArgument);
        }

        /// <summary>
        /// Runs on a worker thread. Any failure, including the RecoverableExceptions thrown when no
        /// provider or tool is found, is traced and reported in an error message box instead of
        /// propagating to the command.
        /// </summary>
        protected async Task LaunchExternalExpressionToolHandler(Studio.Contracts.Desktop.NestedMenuItem nestedMenuItem)
        {
            await Task.Run(() =>
            {
                try
                {
                    // A tag that is not an assistant gives Success false, and the handler exits
                    // silently.
                    var getContextResult = GetMenuItemContext(nestedMenuItem);
                    if (!getContextResult.Success)
                    {
                        return;
                    }

                    // Picks the first provider that reports a tool for both the variable type and
                    // the built context data.
                    var autocompleteProvider = Services.ExpressionService.GetAutoCompleteProvidersFor(getContextResult.VariableType).Where(a => a.HasExpressionToolForType(getContextResult.VariableType, getContextResult.Data)).FirstOrDefault();
                    if (autocompleteProvider == null)
                    {
                        throw new Studio.Contracts.RecoverableException(string.Format("External tool service not found for type {0}", getContextResult.VariableType));
                    }

                    // The inner type of the target argument is passed as the third argument, so
                    // the tool is opened with the property's type.
                    var externalTool = autocompleteProvider.OpenExpressionTool(getContextResult.VariableType, getContextResult.Data, Context.TargetProperty.GetArgumentInnerType());
                    if (externalTool == null)
                    {
                        throw new Studio.Contracts.RecoverableException(string.Format("External tool not found for type {0} or invalid context", getContextResult.VariableType));
                    }

                    Dictionary<string, string> sessionData = new Dictionary<string, string>();
                    // The same dictionary instance given to OpenSession is stored on the
                    // registered session.
                    string sessionId = externalTool.OpenSession(sessionData);

                    // The callback captures the variable name, so relative results from the tool
                    // are prefixed with it in ApplyExpression.
                    Services.ExternalToolLifecycleManager.RegisterSession(new Services.ExternalToolSession
                    {
                        SessionData = sessionData,
                        SessionId = sessionId,
                        SetExpressionCallback = (string expressionString, Type expressionType, bool isAbsolute) => ExternalToolSetExpressionCallback(getContextResult.VariableName, expressionString, expressionType, isAbsolute),
                        Tool = externalTool
                    });
                }
                catch (Exception ex)
                {
                    ex.Trace();

                    Services.MessageBoxService.Show(
                         ex.Message,
                        LocalizationResources.strings.ExternalToolErrorTitle,
                         MessageBoxImage.Error,
                         MessageBoxButton.OK);
                }
            });
        }

        /// <summary>
        /// Builds the context from the menu item's Tag. If the tag is not an ExpressionAssistant,
        /// the result keeps Success false and all other fields default to null.
        /// </summary>
        protected virtual MenuItemContext GetMenuItemContext(Studio.Contracts.Desktop.NestedMenuItem nestedMenuItem)
        {
            var context = new MenuItemContext();
            var expressionSuggestionItem = nestedMenuItem.Tag as ExpressionAssistant;
            if (expressionSuggestionItem == null)
            {
                return context;
            }

            context.VariableType = expressionSuggestionItem.GetSourceVariableType();
            context.VariableName = expressionSuggestionItem.GetSourceVariableName();
            // Data starts from the source card's current value. Metadata is merged in next, then
            // the model item is added.
            context.Data = CreateContextFromDataSource(expressionSuggestionItem.SourceCard?.GetCurrentValue());

            // A null Context or TargetProperty contributes nothing. Keys already in the data win:
            // with data {Sheet: x} and metadata (Sheet, y), (Range, A1), Sheet stays x and Range
            // is added as A1.
            foreach (var (Name, Value) in Context?.TargetProperty?.GetMetadata() ?? Enumerable.Empty<(string Name, string Value)>())
            {
                if (!context.Data.ContainsKey(Name))
                {
                    context.Data.Add(Name, Value);
                }
            }

            // Add supplementary data (SourceModelItem)
            context.Data["DataSourceModelItem"] = expressionSuggestionItem.SourceCard;

            context.Success = true;
            return context;
        }

        /// <summary>
        /// Loader handed to MakeLazy for assistant submenus. The fallback is empty when the submenu
        /// already has a child other than the loading placeholder, such as a quick option or the
        /// external tool entry. Otherwise the fallback is a single disabled "no options" item.
        /// </summary>
        protected async Task<IEnumerable<Studio.Contracts.Desktop.NestedMenuItem>> LoadDynamicMenuItems(Studio.Contracts.Desktop.NestedMenuItem nestedMenuItem)
        {
            var noOptionsMenuItem = nestedMenuItem.Children?.Any(c => c.Key != KnownUIElements.LoadingMenuItem) == true
                ? Enumerable.Empty<Studio.Contracts.Desktop.NestedMenuItem>()
                : new[]
                {
                    // options menu item is not selectable
                    new Studio.Contracts.Desktop.NestedMenuItem(KnownUIElements.NoOptionsMenuItem)
                    {
                        IsEnabled = false,
                        Label = LocalizationResources.strings.NoOptionsMenuItemLabel
                    }
                };

            // The context is built on the calling thread; only the provider queries run on
            // Task.Run.
            var getContextResult = GetMenuItemContext(nestedMenuItem);
            if (!getContextResult.Success)
            {
                return noOptionsMenuItem;
            }

            return await Task.Run(() =>
            {
                try
                {
                    if (getContextResult.VariableName == null)
                    {
                        return noOptionsMenuItem;
                    }

                    var autocompleteProviders = Services.ExpressionService.GetAutoCompleteProvidersFor(getContextResult.VariableType);
                    if (autocompleteProviders == null)
                    {
                        return noOptionsMenuItem;
                    }

                    var itemsToAdd = new List<Studio.Contracts.Desktop.NestedMenuItem>();
                    foreach (var provider in autocompleteProviders)
                    {
                        var context = getContextResult.Data;
                        // Every provider is queried with the property's target type and a null
                        // fourth argument. Options are appended in provider order, each converted
                        // with the assistant's variable name.
                        var options = provider.GetOptions(getContextResult.VariableType, context, ContextTargetType, null);
                        foreach (var option in options)
                        {
                            itemsToAdd.Add(CreateMenuItemFromAutoCompleteOption(option, getContextResult.VariableName));
                        }
                    }

                    // An empty result falls back to the "no options" item, so an expanded submenu
                    // is never silently blank unless it already had children.
                    return itemsToAdd.Count > 0 ? itemsToAdd : noOptionsMenuItem;
                }
                catch (Exception ex)
                {
                    ex.Trace();
                    // A failure becomes one disabled item whose label shows the exception message,
                    // replacing the whole dynamic list.
                    return new List<Studio.Contracts.Desktop.NestedMenuItem>
                    {
                        new Studio.Contracts.Desktop.NestedMenuItem
                        {
                            Label = String.Format(LocalizationResources.strings.ExpressionDropwdown_ErrorFetchingData, ex.Message),
                            Type = NestedMenuItemType.Submenu,
                            IsEnabled = false
                        }
                    };
                }
            });
        }

        /// <summary>
        /// A direct match needs a target type other than object that is compatible with the
        /// assistant's SymbolType. For example, with target String and symbol type String, the item
        /// gets no dynamic children and clicking it inserts the symbol alone. Because an object
        /// target never counts as a direct match, object targets always get dynamic children.
        /// </summary>
        protected NestedMenuItem CreateAssistantMenuItemWithDirectMatchCheck(ExpressionAssistant assistant)
        {
            bool containsDirectMatch = ContextTargetType != typeof(object) && ContextTargetType.IsCompatibleWithTargetType(assistant.SymbolType);

            // A null result is passed through unchanged, and in that case no command is attached.
            var menuItem = CreateMenuItemFromAssistant(assistant, !containsDirectMatch);

            // Assign command for direct matches
            if (menuItem != null && containsDirectMatch)
            {
                menuItem.Command = Services.CommandFactory.CreateCommand(
                    () => ApplyExpression(assistant.Symbol, null, assistant.SymbolType));
            }
            return menuItem;
        }

        /// <summary>
        /// The expression is "variable.expression": variableName row with expressionString Name
        /// gives row.Name, and a null expressionString gives row. The workspace notice is shown at
        /// most once per WorkspaceMessageShown flag and is only informational; the expression is
        /// still written.
        /// </summary>
        protected virtual void ApplyExpression(string variableName, string expressionString, Type expressionType)
        {
            var targetPropertyType = Context.TargetProperty.GetArgumentInnerType();
            var argumentDirection = Context.TargetProperty.PropertyType.DirectionFromType();
            if (!WorkspaceMessageShown && IsTargetingWorkspaceWithSaveChangesOff(Context.WorkspaceOptions, variableName, Context.TargetProperty))
            {
                WorkspaceMessageShown = true;
                Services.MessageBoxService.Show(
                     LocalizationResources.strings.GetUserConfirmationIfTargetIsWorkspace_Message,
                     LocalizationResources.strings.GetUserConfirmationIfTargetIsWorkspace_Title,
                     MessageBoxImage.Information,
                     MessageBoxButton.OK);
            }

            string expression = (variableName ?? "") + (expressionString != null ? "." + expressionString : "");

            // For non-In arguments whose inner type differs from the expression type and is not
            // object, the target is reached through a typed member. An Int32 target turns row.Name
            // into row.Name.Int32Value.
            if (argumentDirection != System.Activities.ArgumentDirection.In &&
                targetPropertyType != expressionType &&
                targetPropertyType != typeof(object))
            {
                // Any type in the same namespace as string qualifies. DataTable sits in another
                // namespace, so it is handled by the next check instead.
                if (targetPropertyType.Namespace == typeof(string).Namespace)
                {
                    // If target = built-in type, use e.g. `.StringValue`
                    Callbacks.ExpressionAction($"{expression}.{targetPropertyType.Name}Value", expressionType);
                    return;
                }

                if (targetPropertyType == typeof(DataTable))
                {
                    // If target = data table, use `.DataTableOutValue`
                    Callbacks.ExpressionAction($"{expression}.{targetPropertyType.Name}OutValue", expressionType);
                    return;
                }
            }

            // Reached for In arguments, matching types, object targets, or other target types such
            // as user classes.
            Callbacks.ExpressionAction(expression, expressionType);
        }

        /// <summary>
        /// Writes the text unchanged, with no variable prefix and no typed Value suffix.
        /// </summary>
        protected void ApplyAbsoluteExpression(string expressionString, Type expressionType)
        {
            Callbacks.ExpressionAction(expressionString, expressionType);
        }

        /// <summary>
        /// A tool takes priority over an expression, so an option with both opens the hosted tool.
        /// An option with neither gets no command and acts as a plain parent of its children.
        /// </summary>
        protected NestedMenuItem CreateMenuItemFromAutoCompleteOption(AutoCompleteOption option, string variableName)
        {
            Action clickAction = null;

            if (option.Tool != null)
            {
                clickAction = () => OpenHostedTool(option, variableName);
            }
            else if (option.Expression != null)
            {
                clickAction = option.IsAbsolute ?
                    (() => ApplyAbsoluteExpression(option.Expression, option.ExpressionType)) :
                    (Action)(() => ApplyExpression(variableName, option.Expression, option.ExpressionType));
            }

            var menuItem = new Studio.Contracts.Desktop.NestedMenuItem
            {
                Label = option.Label,
                IconBrush = GetAutoCompleteOptionIcon(option),
                Command = clickAction != null ? Services.CommandFactory.CreateCommand(clickAction) : null,
                Type = NestedMenuItemType.Menu,
                Children = option.Children?.Select(x => CreateMenuItemFromAutoCompleteOption(x, variableName)).ToList()
            };

            return menuItem;
        }

        /// <summary>
        /// Evaluated lazily when the caller enumerates it. Providers that return null quick options
        /// are skipped.
        /// </summary>
        protected IEnumerable<Studio.Contracts.Desktop.NestedMenuItem> GetQuickMenuItems(MenuItemContext context, IEnumerable<AutoCompleteService> autocompleteProviders)
        {
            foreach (var provider in autocompleteProviders)
            {
                var quickOptions = provider.GetQuickOptions(context.VariableType, context.Data, ContextTargetType);
                if (quickOptions != null)
                {
                    foreach (var option in quickOptions)
                    {
                        yield return CreateMenuItemFromAutoCompleteOption(option, context.VariableName);
                    }
                }
            }
        }

        /// <summary>
        /// The Tag is set before GetMenuItemContext because the context is read back from the tag.
        /// Children are ordered as the external tool entry and a separator, then the quick options,
        /// with dynamic options loaded lazily on top when requested.
        /// </summary>
        protected virtual Studio.Contracts.Desktop.NestedMenuItem CreateMenuItemFromAssistant(ExpressionAssistant assistant, bool withChildren)
        {
            var result = new Studio.Contracts.Desktop.NestedMenuItem
            {
                Label = assistant.Caption,
                IconBrush = GetDefaultIcon(assistant),
                Tag = CreateMenuItemTagFromAssistant(assistant)
            };

            var childrenNodes = new ObservableCollection<Studio.Contracts.Desktop.NestedMenuItem>();
            var context = GetMenuItemContext(result);
            // With the default GetMenuItemContext, all three fields are null only when the tag is
            // not an ExpressionAssistant.
            if (context.Data == null && context.VariableName == null && context.VariableType == null)
            {
                // invalid state
                return null;
            }

            result.Children = childrenNodes;

            // Load children
            var autocompleteProviders = Services.ExpressionService.GetAutoCompleteProvidersFor(context.VariableType).ToList();

            // External tools if available
            if (Context.Options.ShowExternalTools)
            {
                var externalToolMenuItem = CreateExternalToolMenuItem(assistant, autocompleteProviders, context);
                if (externalToolMenuItem != null)
                {
                    // Replaces the raw assistant with the parent's tag, so
                    // LaunchExternalExpressionToolHandler rebuilds the same context even when
                    // CreateMenuItemTagFromAssistant is overridden.
                    externalToolMenuItem.Tag = result.Tag;
                    childrenNodes.Add(externalToolMenuItem);
                    childrenNodes.Add(new Studio.Contracts.Desktop.NestedMenuItem { IsSeparator = true });
                }
            }

            // Dynamic values are skipped for direct matches and when the options hide them.
            if (withChildren && !Context.Options.HideDynamicValues)
            {
                MakeLazy(result, LoadDynamicMenuItems);
            }

            childrenNodes.AddRange(GetQuickMenuItems(context, autocompleteProviders));

            return result;
        }

        /// <summary>
        /// Mutates the caller's dictionary. Only the first provider for the type is asked, with a
        /// null target type.
        /// </summary>
        protected IEnumerable<AutoCompleteOption> GetOptionsBasedOnContext(Dictionary<string, object> context, Type autoCompleteType, string memberName, string memberArgument)
        {
            // limit the context search to one level
            context[AutoCompleteService.ContextKeys.MaxDepth] = 1;
            var autocompleteProvider = Services.ExpressionService.GetAutoCompleteProvidersFor(autoCompleteType).FirstOrDefault();

            if (autocompleteProvider == null)
            {
                return Enumerable.Empty<AutoCompleteOption>();
            }

            return autocompleteProvider.GetOptions(autoCompleteType, context, null, memberName, memberArgument);
        }

        /// <summary>
        /// Returns null when no provider has an expression tool for the context's type and data,
        /// and then no entry or separator is added.
        /// </summary>
        protected Studio.Contracts.Desktop.NestedMenuItem CreateExternalToolMenuItem(object tag, List<AutoCompleteService> autocompleteProviders, MenuItemContext context)
        {
            var matchingProvider = autocompleteProviders
                .FirstOrDefault(a => a.HasExpressionToolForType(context.VariableType, context.Data));

            if (matchingProvider == null)
            {
                return null;
            }

            var externalToolMenuItem = new Studio.Contracts.Desktop.NestedMenuItem
            {
                Label = LocalizationResources.strings.ExpressionDropdown_OpenExcel,
                IconBrush = Services.IconsService.GetBrushFromKey("IndicateInExcelIcon"),
                Type = NestedMenuItemType.MenuItem,
                Command = Services.CommandFactory.CreateTaskCommand<Studio.Contracts.Desktop.NestedMenuItem>(LaunchExternalExpressionToolHandler),
                Tag = tag
            };

            // the menu item itself is the command parameter
            externalToolMenuItem.CommandParameter = externalToolMenuItem;
            return externalToolMenuItem;
        }

        /// <summary>
        /// Tools may call back from any thread, so the write is marshalled through the dispatcher.
        /// Absolute results are written as is; relative ones get the variable prefix and typed
        /// suffix rules of ApplyExpression.
        /// </summary>
        private void ExternalToolSetExpressionCallback(string variableName, string expressionString, Type expressionType, bool isAbsolute)
        {
            Services.DispatcherService.BeginInvoke(() =>
            {
                if (isAbsolute)
                {
                    ApplyAbsoluteExpression(expressionString, expressionType);
                }
                else
                {
                    ApplyExpression(variableName, expressionString, expressionType);
                }

                SetForegroundWindow(System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle);
            }, true);
        }

        /// <summary>
        /// The property's current expression is tokenized with the variables in scope at the parent
        /// activity and the expression type's assembly-qualified name. An empty expression leaves
        /// the tokenized value null. The hosted tool's results are always applied as relative, so
        /// they are prefixed with variableName.
        /// </summary>
        private void OpenHostedTool(AutoCompleteOption option, string variableName)
        {
            UiPathExpression tokenizedExpression = null;
            string expressionString = Context.TargetProperty?.GetExpressionString();
            IReadOnlyDictionary<string, Type> inScopeVariables = ModelItemHelper.GetInScopeVariableContext(Context.TargetProperty.Parent);

            if (!String.IsNullOrEmpty(expressionString))
            {
                tokenizedExpression = Services.ExpressionService.GetTokenizedExpression(
                        expressionString,
                        inScopeVariables,
                        Context.TargetProperty.GetExpressionType()?.AssemblyQualifiedName);
            }

            Services.DispatcherService.BeginInvoke(() =>
            {
                HostedTool.HostedToolWindow.ShowHostedTool(
                    Services.WindowFactory,
                    option.Tool,
                    (string newExpressionString, Type newExpressionType) => ExternalToolSetExpressionCallback(variableName, newExpressionString, newExpressionType, false),
                    tokenizedExpression);
            }, true);
        }

        /// <summary>
        /// Being a struct, its default value has Success false, which callers treat as "no usable
        /// context".
        /// </summary>
        protected struct MenuItemContext
        {
            public bool Success { get; set; }
            public Type VariableType { get; set; }
            public string VariableName { get; set; }
            public Dictionary<string, object> Data { get; set; }
        }
    }
}
