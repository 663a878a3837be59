/*
 * Builds the popup menu entries and auto-complete options for a business expression editor from a
 * fixed set of menu factories. The constructor checks and stores the services, builds the text and
 * calculation parsers, and passes this instance to every factory it creates. GetMenuItems resolves
 * the editor's underlying model property and builds one shared context. It then runs either only
 * the tool-items factory or all nine factories, and sends the result through the ordering service.
 * Advanced-editor and clear entries are appended according to the options, and a "no results" item
 * is added when nothing else was. GetAutoCompleteOptions lazily runs the same factories with no-op
 * callbacks and skips ordering.
 */
using System.Activities;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using UiPath.Activities.Contracts.Services;
using UiPath.Shared.EnumerableExtensions;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Plugin.Workflow.Components.BusinessWorkflow.Models;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.CalculationComposer;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.Services;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.TextComposer.Tokenizer;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Utilities;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis.Contracts;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ExpressionPopupButton
{
    public class BusinessExpressionMenuProvider : IExpressionMenuProvider, IMenuFactoryServices, IMenuFactoryContextFactory
    {
        /// <summary>
        /// Used only when context items are shown, and it replaces the list with its ordered
        /// version.
        /// </summary>
        private readonly IExpressionMenuProviderOrderingService _orderingService;
        /// <summary>
        /// Handed only to ExcelMenuFactory.
        /// </summary>
        private readonly IWorkbookApplicationService _workbookApplicationService;

        public IDispatcherService DispatcherService { get; }
        public IBusinessExtensionsService BusinessExtensionsService { get; }
        public ICommandFactory CommandFactory { get; }
        public IExpressionService ExpressionService { get; }
        public IExpressionTokenizer ExpressionTokenizer { get; }
        public IConditionTokenizer ConditionTokenizer { get; }
        public IArithmeticTokenizer ArithmeticTokenizer { get; }
        public IFileSystem FileSystem { get; }
        public IResourceIconsService IconsService { get; }
        public ISimpleMessageBoxService MessageBoxService { get; }
        public IExpressionPopupButtonOptions PopupOptionsProvider { get; }
        public UiPath.Studio.App.Desktop.Windows.IWindowFactory WindowFactory { get; }
        public IWorkbookApplicationService WorkbookService { get; }
        public TextComposerExpressionParser TextComposerExpressionParser { get; }
        public CalculationComposerExpressionParser NumericFormulaExpressionParser { get; }
        public IExternalToolLifecycleManager ExternalToolLifecycleManager { get; }
        public IActivityBindingService ActivityBindingService { get; }
        public IDesignTimeExpressionExpanderService ExpanderService { get; }

        public BusinessExpressionMenuProvider(IResourceIconsService iconsService,
            IExpressionPopupButtonOptions popupOptionsProvider,
            IExpressionService expressionService,
            App.Desktop.Windows.IWindowFactory windowFactory,
            ISimpleMessageBoxService messageBoxService,
            IBusinessExtensionsService businessExtensionsService,
            ICommandFactory commandFactory,
            IExpressionTokenizer expressionTokenizer,
            IConditionTokenizer conditionTokenizer,
            IWorkbookApplicationService workbookService,
            IFileSystem fileSystem,
            IExternalToolLifecycleManager externalToolLifecycleManager,
            IActivityBindingService activityBindingService, IExpressionMenuProviderOrderingService orderingService,
            IDispatcherService dispatcherService,
            IDesignTimeExpressionExpanderService expanderService,
            IArithmeticTokenizer arithmeticTokenizer,
            IWorkbookApplicationService workbookApplicationService)
        {
            // Every service except orderingService and workbookApplicationService is required; a
            // null one throws ArgumentNullException naming that parameter.
            DispatcherService = dispatcherService ?? throw new System.ArgumentNullException(nameof(dispatcherService));
            IconsService = iconsService ?? throw new System.ArgumentNullException(nameof(iconsService));
            PopupOptionsProvider = popupOptionsProvider ?? throw new System.ArgumentNullException(nameof(popupOptionsProvider));
            WindowFactory = windowFactory ?? throw new System.ArgumentNullException(nameof(windowFactory));
            ExpressionTokenizer = expressionTokenizer ?? throw new System.ArgumentNullException(nameof(expressionTokenizer));
            ConditionTokenizer = conditionTokenizer ?? throw new System.ArgumentNullException(nameof(conditionTokenizer));
            WorkbookService = workbookService ?? throw new System.ArgumentNullException(nameof(workbookService));
            ExpressionService = expressionService ?? throw new System.ArgumentNullException(nameof(expressionService));
            MessageBoxService = messageBoxService ?? throw new System.ArgumentNullException(nameof(messageBoxService));
            BusinessExtensionsService = businessExtensionsService ?? throw new System.ArgumentNullException(nameof(businessExtensionsService));
            CommandFactory = commandFactory ?? throw new System.ArgumentNullException(nameof(commandFactory));
            FileSystem = fileSystem ?? throw new System.ArgumentNullException(nameof(fileSystem));
            ExternalToolLifecycleManager = externalToolLifecycleManager ?? throw new System.ArgumentNullException(nameof(externalToolLifecycleManager));
            ActivityBindingService = activityBindingService ?? throw new System.ArgumentNullException(nameof(activityBindingService));
            ExpanderService = expanderService ?? throw new System.ArgumentNullException(nameof(expanderService));
            ArithmeticTokenizer = arithmeticTokenizer ?? throw new System.ArgumentNullException(nameof(arithmeticTokenizer));

            // Must follow the tokenizer assignments, since each parser is built from the already
            // validated tokenizer property.
            TextComposerExpressionParser = new TextComposerExpressionParser(ExpressionTokenizer);
            NumericFormulaExpressionParser = new CalculationComposerExpressionParser(ArithmeticTokenizer);

            _orderingService = orderingService;
            _workbookApplicationService = workbookApplicationService;
        }

        /// <summary>
        /// Returns an empty sequence, without the "no results" item, only when the editor has no
        /// underlying property; every other path returns at least one item.
        /// </summary>
        public IEnumerable<NestedMenuItem> GetMenuItems(ExpressionEditorMenuOptions options, IExpressionEditorWrapper editor,
            IExpressionMenuItemCallbacks callbacks)
        {
            var menuItems = new List<NestedMenuItem>();

            var modelProperty = editor.GetUnderlyingProperty();
            if (modelProperty is null)
            {
                return Enumerable.Empty<NestedMenuItem>();
            }

            if (options.ShowContextItems)
            {
                // One context is built per call and shared by every factory.
                var context = GetContextFor(options, editor.GetUnderlyingProperty());

                // ShowToolItemsOnly matters only when ShowContextItems is true.
                if (options.ShowToolItemsOnly)
                {
                    var toolFactory = new ToolItemsMenuFactory(this, editor, callbacks, context, ConditionTokenizer);
                    menuItems.AddRange(toolFactory.CreateMenuItems());
                }
                else
                {
                    // Items are collected in the fixed order of GetFactories before the ordering
                    // service rearranges them.
                    GetFactories(editor, callbacks, context).ToList()
                        .ForEach(f => menuItems.AddRange(f.CreateMenuItems()));
                }

                menuItems = _orderingService.ReturnOrderedItems(menuItems, context);
            }

            // These entries are added after ordering, so they always follow the context items.
            if (options.ShowAdvancedEditor)
            {
                menuItems.Add(ExpressionEditorMenuOptionsHelper.GenerateOpenAdvancedMenuEditor(editor, CommandFactory, IconsService));
            }

            // Clear is offered only for writable editors, and only when the property already holds
            // a value or the options ask for the inline option only.
            if (options.ShowClear && !editor.IsReadOnly)
            {
                if (modelProperty.IsSet || options.InlineOptionOnly)
                {
                    menuItems.Add(ExpressionEditorMenuOptionsHelper.GenerateClearValueMenuEditor(callbacks, CommandFactory, IconsService));
                }
            }

            // For example, with ShowContextItems, ShowAdvancedEditor and ShowClear all false, the
            // list is empty here and gets the single "no results" item.
            if (menuItems.Count is 0)
            {
                menuItems.Add(ExpressionEditorMenuOptionsHelper.GenerateNoResultsMenuItem());
            }

            return menuItems;
        }

        /// <summary>
        /// As an iterator, nothing runs until the result is enumerated, including the null-property
        /// check. Options are yielded factory by factory in GetFactories order, without the
        /// ordering service.
        /// </summary>
        public IEnumerable<AutoCompleteOption> GetAutoCompleteOptions(ExpressionEditorMenuOptions options, IExpressionEditorWrapper editor, string variableName,
            string memberName, string memberNameArgument)
        {
            var modelProperty = editor.GetUnderlyingProperty();
            if (modelProperty is null)
            {
                yield break;
            }

            var context = GetContextFor(options, modelProperty);
            // Factories need callbacks to be constructed; FakeCallbacks ignores anything routed
            // through it.
            var factories = GetFactories(editor, new FakeCallbacks(), context);
            
            foreach (var factory in factories)
            {
                foreach (var replacement in factory.CreateAutoCompleteOptions(variableName, memberName, memberNameArgument))
                {
                    yield return replacement;
                }
            }
        }

        /// <summary>
        /// The property must have a parent, since Parent.Root is read directly. The binding context
        /// and workbook options are both derived from that root model item.
        /// </summary>
        public IMenuFactoryContext GetContextFor(
            ExpressionEditorMenuOptions options,
            ModelProperty property)
        {
            var root = property.Parent.Root;
            return new MenuFactoryContext
            {
                ExpressionAssistants = LookupExpressionAssistants(property),
                Options = options,
                ExpressionContext = ActivityBindingService.GetBindingContextFor(root),
                WorkspaceOptions = GetBusinessWorkbookOptions(root),
                TargetProperty = property,
                GenericType = WorkbookService.ExcelValueType
            };
        }

        /// <summary>
        /// Returns null when the root's current value is not an ActivityBuilder, so
        /// WorkspaceOptions in the context can be null.
        /// </summary>
        private BusinessWorkbookOptions GetBusinessWorkbookOptions(ModelItem rootModelItem)
        {
            if (rootModelItem.GetCurrentValue() is ActivityBuilder activity)
            {
                return WorkspaceHelper.GetWorkspaceOptions(activity,
                    ExpressionTokenizer,
                    WorkbookService.WorkbookTypeInfo);
            }

            return null;
        }

        /// <summary>
        /// Asks the extensions service for assistants that match the property's owning item, the
        /// property itself and its argument inner type.
        /// </summary>
        private IEnumerable<ExpressionAssistant> LookupExpressionAssistants(ModelProperty targetProperty)
        {
            var container = targetProperty.Parent;
            var type = targetProperty.GetArgumentInnerType();

            return BusinessExtensionsService.GetExpressionAssistants(container, targetProperty, type, false);
        }

        /// <summary>
        /// New factory instances are created on every call, and the list order is the order in
        /// which their items are produced. ToolItemsMenuFactory is also part of this full set.
        /// </summary>
        private IEnumerable<BaseExpressionMenuFactory> GetFactories(IExpressionEditorWrapper editor,
            IExpressionMenuItemCallbacks callbacks,
            IMenuFactoryContext context)
        {
            return new List<BaseExpressionMenuFactory>
            {
                new ExcelMenuFactory(this, editor, callbacks, context, _workbookApplicationService),
                new NamesMenuFactory(this, editor, callbacks, context),
                new IteratorMenuFactory(this, editor, callbacks, context),
                new CardMenuFactory(this, editor, callbacks, context),
                new UseSavedValueMenuFactory(this, editor, callbacks, context),
                new ToolItemsMenuFactory(this, editor, callbacks, context, ConditionTokenizer),
                new InjectedMenuFactory(this, editor, callbacks, ExpanderService, context),
                new SaveForLaterMenuFactory(this, editor, callbacks, context),
                new UseVariablesMenuFactory(this, editor, callbacks, context)
            };
        }

        /// <summary>
        /// No-op callbacks for the auto-complete path, where clearing a value or applying an
        /// expression has no effect.
        /// </summary>
        private class FakeCallbacks : IExpressionMenuItemCallbacks
        {
            public void ClearValue()
            {
            }

            public void ExpressionAction(string expressionText, System.Type expressionType, ExpressionActionType actionType = ExpressionActionType.Expression)
            {
            }

            public void ActivityWithResultAction(ActivityWithResult activity)
            {
            }
        }
    }
}
