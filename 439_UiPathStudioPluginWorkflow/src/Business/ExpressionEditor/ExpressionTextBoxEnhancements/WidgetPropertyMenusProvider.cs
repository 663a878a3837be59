/*
 * Builds the expression and variable menus shown for widget properties, and sends any chosen
 * expression back through an Action<string, Type> that the caller supplies.
 * WidgetPropertyMenusProvider keeps the injected services and creates a
 * BusinessExpressionMenuProvider on each call. It then resolves the target ModelProperty and picks
 * menu options by whether that property is an OutArgument. Finally it expands the provider's
 * factories into menu items and orders them. WidgetPropertyVariablesMenuProvider passes itself as
 * the provider to VariablesMenuFactory or UseSavedValueMenuFactory, choosing between them by
 * profile, while its own factory overrides yield nothing. ConfigurableCallbacks is the adapter
 * that forwards only ExpressionAction to that Action.
 */
using System;
using System.Activities;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Abstractions;
using System.Linq;
using UiPath.Activities.Contracts.Services;
using UiPath.Shared.Threading;
using UiPath.Studio.Activities.Api.Expressions;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Desktop.Windows;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Plugin.Workflow.ActivityBinding;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis.Contracts;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ExpressionPopupButton;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.Services;
using UiPath.Studio.Plugin.Workflow.Presentation;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.ExpressionEditor;
using UiPath.Studio.Plugin.Workflow.Widgets;
using IExpressionEditorWrapper = UiPath.Studio.Plugin.Workflow.ExpressionEditor.IExpressionEditorWrapper;
using IExpressionService = UiPath.Studio.Plugin.Workflow.Services.Interfaces.IExpressionService;

namespace UiPath.Studio.Plugin.Workflow.Business.ExpressionEditor.ExpressionTextBoxEnhancements
{
    /// <inheritdoc />
    internal sealed class WidgetPropertyMenusProvider : IWidgetPropertyMenusProvider
    {
        /// <summary>
        /// These services are only held here so they can be handed to a fresh
        /// BusinessExpressionMenuProvider on every GetMenuItems call.
        /// </summary>
        private readonly IResourceIconsService _iconsService;
        private readonly IExpressionPopupButtonOptions _popupOptionsProvider;
        private readonly IExpressionService _expressionService;
        private readonly IWindowFactory _windowFactory;
        private readonly ISimpleMessageBoxService _messageBoxService;
        private readonly IBusinessExtensionsService _businessExtensionsService;
        private readonly ICommandFactory _commandFactory;
        private readonly IExpressionTokenizer _expressionTokenizer;
        private readonly IWorkbookApplicationService _workbookService;
        private readonly IFileSystem _fileSystem;
        private readonly IExternalToolLifecycleManager _externalToolLifecycleManager;
        private readonly IExpressionMenuProviderOrderingService _orderingService;
        private readonly IDispatcherService _dispatcherService;
        private readonly IDesignTimeExpressionExpanderService _expanderService;
        private readonly IArithmeticTokenizer _arithmeticTokenizer;
        private readonly ISaveForLaterViewModelFactory _saveForLaterViewModelFactory;
        private readonly IProfile _profile;

        /// <inheritdoc />
        public WidgetPropertyMenusProvider(
            IResourceIconsService iconsService,
            IExpressionPopupButtonOptions popupOptionsProvider,
            IExpressionService expressionService,
            IWindowFactory windowFactory,
            ISimpleMessageBoxService messageBoxService,
            IBusinessExtensionsService businessExtensionsService,
            ICommandFactory commandFactory,
            IExpressionTokenizer expressionTokenizer,
            IWorkbookApplicationService workbookService,
            IFileSystem fileSystem,
            IExternalToolLifecycleManager externalToolLifecycleManager,
            IExpressionMenuProviderOrderingService orderingService,
            IDispatcherService dispatcherService,
            IDesignTimeExpressionExpanderService expanderService,
            IArithmeticTokenizer arithmeticTokenizer,
            ISaveForLaterViewModelFactory saveForLaterViewModelFactory,
            IProfile profile)
        {
            _iconsService = iconsService;
            _popupOptionsProvider = popupOptionsProvider;
            _expressionService = expressionService;
            _windowFactory = windowFactory;
            _messageBoxService = messageBoxService;
            _businessExtensionsService = businessExtensionsService;
            _commandFactory = commandFactory;
            _expressionTokenizer = expressionTokenizer;
            _workbookService = workbookService;
            _fileSystem = fileSystem;
            _externalToolLifecycleManager = externalToolLifecycleManager;
            _orderingService = orderingService;
            _dispatcherService = dispatcherService;
            _expanderService = expanderService;
            _arithmeticTokenizer = arithmeticTokenizer;
            _saveForLaterViewModelFactory = saveForLaterViewModelFactory;
            _profile = profile;
        }

        /// <inheritdoc />
        public IEnumerable<NestedMenuItem> GetMenuItems(IWidgetViewModel viewModel, string property, Action<string, Type> applyExpression)
        {
            // A new provider is built per call, so no menu state is shared between calls. Because
            // the method is an iterator, none of this runs until the caller starts enumerating.
            var provider = new BusinessExpressionMenuProvider(
                _iconsService,
                _popupOptionsProvider,
                _expressionService,
                _windowFactory,
                _messageBoxService,
                _businessExtensionsService,
                _commandFactory,
                _expressionTokenizer,
                _workbookService,
                _fileSystem,
                _externalToolLifecycleManager,
                _orderingService,
                _dispatcherService,
                _expanderService,
                _arithmeticTokenizer,
                saveForLaterViewModelFactory: _saveForLaterViewModelFactory,
                profile: _profile);

            // ActivityPropertyName is preferred and Name is the fallback. If neither names a
            // property on the ModelItem, control falls to the OutArgument branch below.
            var propertyName = viewModel.ActivityPropertyName ?? viewModel.Name;
            if (propertyName != null && viewModel.ModelItem.Properties[propertyName] is { } modelProperty )
            {
                // OutArgument<T> derives from OutArgument, so every generic out argument counts.
                // For such targets, which receive a value, external tools and cards are hidden and
                // save-for-later is shown instead.
                var targetPropertyIsVariable = typeof(OutArgument).IsAssignableFrom(modelProperty.PropertyType);
                var context = provider.GetContextFor(new ExpressionEditorMenuOptions
                    {
                        ShowUseSavedValues = true,
                        ShowExternalTools = !targetPropertyIsVariable,
                        ShowCard = !targetPropertyIsVariable,
                        ShowSaveForLater = targetPropertyIsVariable,
                        ShowCreateVariableForNonEmptyTargets = true,
                    },
                    modelProperty);

                // No editor is passed, so chosen expressions reach the caller only through
                // ConfigurableCallbacks. The final true asks create-variable actions to use that
                // same apply callback.
                var factories = provider.GetFactories(null, new ConfigurableCallbacks(applyExpression), context, true);
                // The filter compares exact runtime types, so a subclass of
                // BusinessExcelMenuFactory would still be kept.
                if (targetPropertyIsVariable)
                {
                    // Create Excel Range is not valid for OutArguments
                    factories = factories.Where(f => f.GetType() != typeof(BusinessExcelMenuFactory));
                }

                // Lazy factories contribute a single root item whose children are built on demand,
                // while the others expand eagerly. ToList materializes everything before ordering.
                var menus = factories
                    .SelectMany(f => f is ILazyMenuItemFactory lazyMenuItem
                        ? new[] { lazyMenuItem.CreateLazyRootMenuItem() }
                        : f.CreateMenuItems()).ToList();

                // Ordering uses the same context that drove option selection, so the final order
                // can depend on the target property.
                menus = _orderingService.ReturnOrderedItems(menus, context);

                foreach (var item in menus)
                {
                    yield return item;
                }
            }
            else if (viewModel.OriginalType != null && typeof(OutArgument).IsAssignableFrom(viewModel.OriginalType))
            {
                // Items are collected into a list first because C# forbids yield return inside a
                // try block that has a catch clause.
                var newMenus = new List<NestedMenuItem>();
                try
                {
                    // This is a fallback lookup by display name. A null result, or a property that
                    // is not an OutArgument, leaves newMenus empty.
                    var targetProperty = viewModel.GetModelPropertyDesigntimeMatchByDisplayName().GetResult();

                    if (targetProperty?.PropertyType is {} propertyType && typeof(OutArgument).IsAssignableFrom(propertyType))
                    {
                        // TargetTypeOverride makes the menus work with the widget's own Type
                        // rather than the property's type. Since the target is known to be an
                        // OutArgument, the options are fixed to the variable-style set.
                        var context = provider.GetContextFor(new ExpressionEditorMenuOptions
                            {
                                TargetTypeOverride = viewModel.Type,
                                ShowUseSavedValues = true,
                                ShowExternalTools = false,
                                ShowCard = false,
                                ShowSaveForLater = true,
                                ShowCreateVariableForNonEmptyTargets = true
                            },
                            targetProperty);

                        // On this path the Excel factory is always removed, because the target is
                        // always an OutArgument here.
                        var factories = provider.GetFactories(null, new ConfigurableCallbacks(applyExpression), context, true)
                            .Where(f => f.GetType() != typeof(BusinessExcelMenuFactory));

                        newMenus.AddRange(factories
                            .SelectMany(f => f is ILazyMenuItemFactory lazyMenuItem
                                ? new[] { lazyMenuItem.CreateLazyRootMenuItem() }
                                : f.CreateMenuItems()));

                        newMenus = _orderingService.ReturnOrderedItems(newMenus, context);
                    }
                }
                catch (Exception e)
                {
                    // Errors are only traced. The caller then receives whatever newMenus holds at
                    // that point: empty, or filled but unordered if ordering threw.
                    Trace.TraceError(e.ToString());
                }

                foreach (var item in newMenus)
                {
                    yield return item;
                }
            }
        }
    }

    /// <inheritdoc />
    internal sealed class WidgetPropertyVariablesMenuProvider : BaseExpressionMenuProvider, IWidgetPropertyVariablesMenuProvider
    {
        /// <summary>
        /// Used only for business profiles, to build the saved-values menu.
        /// </summary>
        private readonly ISaveForLaterViewModelFactory _saveForLaterViewModelFactory;
        private readonly IProfile _profile;
        /// <summary>
        /// Passed to every VariablesMenuFactory this class creates, for non-business profiles and
        /// for GetVariablesMenuItems.
        /// </summary>
        private readonly UiPath.Studio.JitAssemblyCompiler.GlobalVariables.IGlobalVariablesProjectService _globalVariablesService;

        /// <summary>
        /// The shared services go to BaseExpressionMenuProvider, which lets this instance serve as
        /// the provider argument for the menu factories below.
        /// </summary>
        public WidgetPropertyVariablesMenuProvider(
            IResourceIconsService iconsService,
            IExpressionPopupButtonOptions popupOptionsProvider,
            IExpressionService expressionService,
            IWindowFactory windowFactory,
            ISimpleMessageBoxService messageBoxService,
            IBusinessExtensionsService businessExtensionsService,
            ICommandFactory commandFactory,
            IExpressionTokenizer expressionTokenizer,
            IWorkbookApplicationService workbookService,
            IFileSystem fileSystem,
            IExternalToolLifecycleManager externalToolLifecycleManager,
            IExpressionMenuProviderOrderingService orderingService,
            IDispatcherService dispatcherService,
            IDesignTimeExpressionExpanderService expanderService,
            IArithmeticTokenizer arithmeticTokenizer,
            ISaveForLaterViewModelFactory saveForLaterViewModelFactory,
            IProfile profile,
            UiPath.Studio.JitAssemblyCompiler.GlobalVariables.IGlobalVariablesProjectService globalVariablesService)
            : base(iconsService, popupOptionsProvider, expressionService, windowFactory, messageBoxService, businessExtensionsService, commandFactory, expressionTokenizer, workbookService, fileSystem, externalToolLifecycleManager, orderingService, dispatcherService, expanderService, arithmeticTokenizer)
        {
            _saveForLaterViewModelFactory = saveForLaterViewModelFactory;
            _profile = profile;
            _globalVariablesService = globalVariablesService;
        }

        /// <inheritdoc />
        public NestedMenuItem GetMenuItem(ModelItem activity, string propertyName, Action<string, Type> applyExpression)
        {
            // A null activity, a null name, or a name with no matching property all give null
            // instead of a menu.
            if (activity is null || propertyName is null || activity.Properties[propertyName] is null)
            {
                return null;
            }

            // Only ShowUseSavedValues is set; every other option keeps its default.
            var context = MenuFactoryContext
                .FromModelProperty(activity.Properties[propertyName])
                .WithOptions(new ExpressionEditorMenuOptions
                {
                    ShowUseSavedValues = true
                });

            // false means a business profile still gets the saved-values menu on this
            // model-property path.
            return GetMenuItemInternal(context, applyExpression, false);
        }

        /// <inheritdoc />
        public NestedMenuItem GetMenuItem(IWidgetViewModel viewModel, Action<string, Type> applyExpression)
        {
            if (viewModel is null)
            {
                return null;
            }

            // The context comes from the view model itself, not from a resolved ModelProperty.
            var context = MenuFactoryContext
                .FromViewModel(viewModel)
                .WithOptions(new ExpressionEditorMenuOptions
                {
                    ShowUseSavedValues = true
                });

            // true means a business profile gets null here, so the view-model path offers no menu
            // to business users.
            return GetMenuItemInternal(context, applyExpression, true);
        }

        /// <inheritdoc />
        public IEnumerable<NestedMenuItem> GetVariablesMenuItems(IWidgetViewModel viewModel, Action<string, Type> applyExpression)
        {
            if (viewModel is null)
            {
                // Returns an empty sequence, not null, so callers can enumerate the result
                // directly.
                return Enumerable.Empty<NestedMenuItem>();
            }

            var context = MenuFactoryContext
                .FromViewModel(viewModel)
                .WithOptions(new ExpressionEditorMenuOptions
                {
                    ShowUseSavedValues = true
                });
            var menu = new VariablesMenuFactory(this, null, new ConfigurableCallbacks(applyExpression), context, _globalVariablesService);
            // Returns the root's children directly instead of a lazy root item, and never consults
            // the profile, so business users also get variables here.
            return menu.GetLazyRootChildren();
        }

        private NestedMenuItem GetMenuItemInternal(IMenuFactoryContext context, Action<string, Type> applyExpression, bool returnEmptyForBusiness)
        {
            // The profile decides the menu type. Business users get saved values (or nothing), and
            // everyone else gets the variables menu.
            if (_profile.IsBusiness())
            {
                if (returnEmptyForBusiness)
                {
                    return null;
                }

                // The editor is null, so selections are applied only through the callback.
                var saveFactory = new UseSavedValueMenuFactory(this, null, new ConfigurableCallbacks(applyExpression), context, _saveForLaterViewModelFactory);
                return saveFactory.CreateLazyRootMenuItem();
            }
            else
            {
                var variablesMenu = new VariablesMenuFactory(this, null, new ConfigurableCallbacks(applyExpression), context, _globalVariablesService);
                return variablesMenu.CreateLazyRootMenuItem();
            }
        }

        /// <summary>
        /// Yields nothing, so the base class pipeline produces no factories for this class. Its
        /// menus come only from the factories built explicitly above.
        /// </summary>
        public override IEnumerable<BaseExpressionMenuFactory> GetFactories(IExpressionEditorWrapper editor, IExpressionMenuItemCallbacks callbacks, IMenuFactoryContext context, bool useApplyExpressionForCreateVariable = false)
        {
            yield break;
        }

        /// <summary>
        /// Also yields nothing, so base-driven menu loading is empty for this class.
        /// </summary>
        protected override IEnumerable<NestedMenuItem> LoadMenuItems(ExpressionEditorMenuOptions options, IExpressionEditorWrapper editor, IExpressionMenuItemCallbacks callbacks, ModelProperty targetProperty)
        {
            yield break;
        }
    }

    /// <inheritdoc />
    internal sealed class ConfigurableCallbacks : IExpressionMenuItemCallbacks
    {
        /// <summary>
        /// Receives both the expression text and the expression type for every ExpressionAction
        /// call.
        /// </summary>
        private readonly Action<string, Type> _applyExpression;

        public ConfigurableCallbacks(Action<string, Type> applyExpression)
        {
            _applyExpression = applyExpression;
        }

        /// <inheritdoc />
        public void ClearValue()
        {
        }

        /// <inheritdoc />
        public void ExpressionAction(string expressionText, Type expressionType, ExpressionActionType actionType = ExpressionActionType.InitializeVariableWithValue, string targetPropertyName = null)
        {
            // actionType and targetPropertyName are ignored; only the text and type are forwarded.
            // ClearValue and ActivityWithResultAction do nothing.
            _applyExpression(expressionText, expressionType);
        }

        /// <inheritdoc />
        public void ActivityWithResultAction(ActivityWithResult activity)
        {
        }
    }
}
