/*
 * Runs the Data Manager tree with four fixed root nodes: Excel workspace, resources, saved values
 * and value mappings. Their children are rebuilt from the active workflow designer. UpdateTree
 * clears every root, refills the item models from the designer's activities, root variables,
 * binding definitions and workspace options, then syncs view-model children from those models and
 * reapplies the root filter. A rebuild runs at construction, on refresh and whenever the active
 * document changes, and every lookup shares the cached active document id. Executing a node
 * highlights the related activity in the designer, and the toolbar button opens a menu for
 * creating new resources.
 */
using System;
using System.Activities;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.Services;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using Activity = System.Activities.Activity;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using UiPath.Shared;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Desktop.Trees;
using UiPath.Studio.App.Desktop.TreeNodes;
using TreeNodeOperations = UiPath.Studio.App.Desktop.TreeNodes.TreeNodeOperations;
using UiPath.Studio.App.Desktop.Utilities.Drawing;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Components.BusinessWorkflow.Models;
using UiPath.Studio.Plugin.Workflow.Debugger.Navigation.Models;
using UiPath.Studio.Plugin.Workflow.Debugger.Navigation.Services;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.DataManager.Interfaces;
using UiPath.Studio.Plugin.Workflow.DataManager.ItemModels;
using UiPath.Studio.Plugin.Workflow.DataManager.ViewModels;
using UiPath.Studio.Plugin.Workflow.Resources.ProjectResources;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Utilities;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;

namespace UiPath.Studio.Plugin.Workflow.DataManager
{
    /// <summary>
    /// The four root view models are kept in fields so each rebuild can reach their models
    /// directly, and TreeItems holds the same four instances.
    /// </summary>
    internal class DataManagerViewModel : GenericTreeViewModel<DataManagerItemModel>
    {
        private readonly IDataManagerWindowService _dataManagerWindowService;
        private readonly IDesignerRepository _designerRepository;
        private readonly IResourceIconsService _resourceIconsService;
        private readonly IActivityBindingService _activityBindingService;
        private readonly IWorkspaceService _workspaceService;
        private readonly IActivityIconFinder _activityIconFinder;
        private readonly IBusinessExtensionsService _businessExtensionsService;
        private readonly ISimpleDocumentService _simpleDocumentService;
        private readonly IDataManagerMenuProvider _menuProvider;
        private readonly IProjectResourceActionFactoriesProvider _projectResourceActionFactoriesProvider;
        private readonly IWorkbookApplicationService _workbookApplicationService;
        private readonly DataManagerSavedValuesRootViewModel _savedValuesRootVM;
        private readonly DataManagerResourcesRootViewModel _resourcesRootVm;
        private readonly DataManagerWorkspaceNodeViewModel _workspaceVM;
        private readonly DataManagerVariablesRootViewModel _variablesVm;
        /// <summary>
        /// Cached id of the active document. TryGetActiveDocumentId fills it when it is null, and
        /// the ActiveDocumentChanged event overwrites it, so a null id from the event makes the
        /// next lookup ask the document service again.
        /// </summary>
        private string _activeDocumentId;
        private DrawingImage _variablesIcon;
        private DrawingImage _savedForLaterIcon;

        public DataManagerViewModel(
            ICommandFactory commandFactory,
            IDataManagerWindowService dataManagerWindowService,
            IDesignerRepository designerRepository,
            IResourceIconsService resourceIconsService,
            IActivityBindingService activityBindingService,
            IWorkspaceService workspaceService,
            IActivityIconFinder activityIconFinder,
            IBusinessExtensionsService businessExtensionsService,
            ISimpleDocumentService simpleDocumentService,
            IDataManagerMenuProvider menuProvider,
            IProjectResourceActionFactoriesProvider projectResourceActionFactoriesProvider,
            IProjectResourceFactoryServices projectResourceFactoryServices,
            IWorkbookApplicationService workbookApplicationService) : base(commandFactory)
        {
            _dataManagerWindowService = dataManagerWindowService;
            _designerRepository = designerRepository;
            _resourceIconsService = resourceIconsService;
            _activityBindingService = activityBindingService;
            _workspaceService = workspaceService;
            _activityIconFinder = activityIconFinder;
            _businessExtensionsService = businessExtensionsService;
            _simpleDocumentService = simpleDocumentService;
            _menuProvider = menuProvider;
            _projectResourceActionFactoriesProvider = projectResourceActionFactoriesProvider;
            _workbookApplicationService = workbookApplicationService;
            
            // The factories are registered before any node is built. The same provider is asked
            // again by each rebuild and by the toolbar button.
            projectResourceFactoryServices.RegisterServices(_projectResourceActionFactoriesProvider.GetProjectResourceFactories());
            _savedValuesRootVM = new DataManagerSavedValuesRootViewModel(this, 
                                                        LocalizationResources.strings.DataManager_SavedValuesLabel)
                                    {Model = new DataManagerSavedValueRootItemModel()};
            _resourcesRootVm = new DataManagerResourcesRootViewModel(this, LocalizationResources.strings.DataManager_ResourcesLabel)
                                    {Model = new DataManagerResourcesRootItemModel()};
            // The workspace root gets no Model here. Its visibility comes from IsWorkspaceLoaded
            // rather than from a child count.
            _workspaceVM = new DataManagerWorkspaceNodeViewModel(_menuProvider, this, LocalizationResources.strings.DataManager_DefaultExcelWorkspaceLabel)
                                    {
                                        Icon = _resourceIconsService.GetDrawingImageFromKey("ExcelWorkspaceIcon"), 
                                        DisplayName = LocalizationResources.strings.DataManager_DefaultExcelWorkspaceLabel
                                    };
            _variablesVm = new DataManagerVariablesRootViewModel(this, LocalizationResources.strings.DataManager_ValueMappingsLabel)
                                    {Model = new DataManagerVariableRootItemModel()};

            // Toolbar buttons are set up only once, here, so factories that become available later
            // never add the button.
            AddCustomToolbarButtons();
            // The order of these Add calls is the order in which the roots appear in the tree.
            TreeItems.Add(_workspaceVM);
            TreeItems.Add(_resourcesRootVm);
            TreeItems.Add(_savedValuesRootVM);
            TreeItems.Add(_variablesVm);

            _variablesIcon = _resourceIconsService.GetDrawingImageFromKey("AssignIcon");
            _savedForLaterIcon = _resourceIconsService.GetDrawingImageFromKey("AssignIcon");

            // DataManagerWindowService_WindowClosed removes both handlers, so once the window
            // closes, document switches no longer rebuild this tree.
            _dataManagerWindowService.WindowClosed += DataManagerWindowService_WindowClosed;
            _simpleDocumentService.ActiveDocumentChanged += SimpleDocumentService_ActiveDocumentChanged;

            // The filter is installed before the first UpdateTree so that the initial build
            // already hides empty roots.
            Filters.Add(new TreeNodeOperations.ShouldStopAction<DataManagerItemModel>(node => FilterNode(node, FilterDataManagerRootCondition, FilterDataManagerRootStopCondition, FilterDataManagerRootCallback)));
            
            UpdateTree();
        }

        /// <summary>
        /// Visibility follows the condition result directly: a root is shown only when
        /// FilterDataManagerRootCondition returned true.
        /// </summary>
        private void FilterDataManagerRootCallback(ITreeNodeViewModel<DataManagerItemModel> node, bool conditionResult)
        {
            node.IsVisible = conditionResult;
        }

        /// <summary>
        /// Ignores both arguments and returns true for every node. FilterNode receives this as its
        /// stop condition.
        /// </summary>
        private bool FilterDataManagerRootStopCondition(ITreeNodeViewModel<DataManagerItemModel> node, bool conditionResult)
        {
            return true;
        }

        /// <summary>
        /// The workspace root is visible only while a workspace is loaded. For other roots, a null
        /// Model makes the lifted comparison null &gt; 0 evaluate to false, so the root is hidden,
        /// as it is with zero children. One or more children shows it.
        /// </summary>
        private bool FilterDataManagerRootCondition(ITreeNodeViewModel<DataManagerItemModel> node)
        {
            if (node is DataManagerWorkspaceNodeViewModel workspaceNode)
            {
                return workspaceNode.IsWorkspaceLoaded;
            }
            
            return node.Model?.Children.Count > 0;
        }

        private void DataManagerWindowService_WindowClosed(object sender, EventArgs e)
        {
            _simpleDocumentService.ActiveDocumentChanged -= SimpleDocumentService_ActiveDocumentChanged;
            _dataManagerWindowService.WindowClosed -= DataManagerWindowService_WindowClosed;
        }

        /// <summary>
        /// The id must be stored before rebuilding, because every Update step reads it through
        /// TryGetActiveDocumentId.
        /// </summary>
        private void SimpleDocumentService_ActiveDocumentChanged(object sender, string id)
        {
            _activeDocumentId = id;
            UpdateTree();
        }

        /// <summary>
        /// The rebuild is synchronous, so the returned task is already complete and the
        /// refresh-completed notification has already fired.
        /// </summary>
        public override Task OnRefresh()
        {
            UpdateTree();
            TriggerRefreshCompleted();
            return Task.FromResult(true);
        }

        /// <summary>
        /// FilterItems runs after the base search so that root visibility is recomputed from the
        /// current children.
        /// </summary>
        public override void SearchFor(string searchString)
        {
            base.SearchFor(searchString);
            FilterItems();
        }

        protected override TreeNodeViewModel<DataManagerItemModel> OnCreateViewModel(DataManagerItemModel model, TreeNodeViewModel<DataManagerItemModel> parentViewModel)
        {
            // DataManagerActivityResourceNodeViewModel derives from DataManagerResourcesItemModel,
            // so its case must stay above the base-type case. If the two were swapped, the
            // compiler would reject the subsumed case.
            switch (model)
            {
                case DataManagerActivityResourceNodeViewModel activityResourceWorkflowDataModel:
                    return new DataManagerActivityResourceViewModel(
                                                        parentViewModel, 
                                                        activityResourceWorkflowDataModel,
                                                        _menuProvider,
                                                        activityResourceWorkflowDataModel.Icon);
                    
                case DataManagerResourcesItemModel resourcesDataModel:
                    return new DataManagerResourcesViewModel(
                                        parentViewModel, 
                                        resourcesDataModel,
                                        _menuProvider,
                                        resourcesDataModel.Icon);
                    
                case DataManagerSavedValueItemModel savedValueDataModel:
                    return new DataManagerSavedValueViewModel(
                                        parentViewModel, 
                                        savedValueDataModel,
                                        _menuProvider,
                                        savedValueDataModel.Icon);

                case DataManagerVariableItemModel variableDataModel:
                    return new DataManagerVariableViewModel(
                                        parentViewModel, 
                                        variableDataModel, 
                                        _menuProvider, 
                                        variableDataModel.Icon);

                // Unknown models still get a placeholder node and a trace warning, so one
                // unexpected type does not stop the tree from being built.
                default:
                    Trace.TraceWarning("Found unknown data manager item model of type " + model.GetType().FullName);
                    return new DataManagerUnknownNodeViewModel(parentViewModel, model);
            }
        }

        protected override void OnExecuteItem(TreeNodeViewModel<DataManagerItemModel> item, object context)
        {
            // Only resource, saved-value and variable items react to execution; any other model
            // does nothing. Each case picks the model item whose activity gets focus.
            switch (item.Model)
            {
                case DataManagerResourcesItemModel resourceItem:
                    FocusActivity(resourceItem.SourceModelItem);
                    break;
                
                case DataManagerSavedValueItemModel savedValueItem:
                    // A saved value focuses the grandparent of its source model item. If the
                    // source has no parent, null is passed and FocusActivity does nothing.
                    FocusActivity(savedValueItem.SourceModelItem.Parent?.Parent);
                    break;

                case DataManagerVariableItemModel variableItem:
                    // A variable focuses the activity that holds it, as returned by
                    // GetHoldingParent.
                    FocusActivity(variableItem.SourceModelItem.GetHoldingParent());
                    break;
            }
        }

        /// <summary>
        /// Full rebuild: view-model children are cleared, the four item models are refilled, the
        /// view-model children are regenerated from the models with CreateNode as the factory, and
        /// then visibility is reapplied.
        /// </summary>
        private void UpdateTree()
        {
            foreach (var node in TreeItems)
            {
                node.Children.Clear();
            }

            // UpdateResources clears the resources model before filling it, and UpdateWorkspace
            // then appends root-variable resources through UpdateResourcesFromRootVariables.
            // Running UpdateWorkspace first would let that clear erase those entries.
            UpdateResources();
            UpdateSavedValues();
            UpdateWorkspace();
            UpdateVariables();

            foreach (var node in TreeItems)
            {
                node.SyncChildrenWidthFirst(CreateNode);
            }

            FilterItems();
            // FilteredChildren is raised explicitly because FilterItems changes visibility without
            // replacing the collection.
            OnPropertyChanged(nameof(FilteredChildren));
        }

        /// <summary>
        /// Sets the workspace node from the active document's workspace options. A null document id
        /// or a null file path leaves WorkflowId null. In every case, it then adds root-variable
        /// resources.
        /// </summary>
        private void UpdateWorkspace()
        {
            string workspaceVariableName = null;
            var workflowId = TryGetActiveDocumentId();
            if (workflowId != null)
            {
                var id = workflowId;
                var workspaceOptions = _workspaceService.GetWorkspaceOptions(id);
                // NameForLater is read even when there is no file path. The variable with that
                // name is excluded from the resource list built from root variables.
                workspaceVariableName = workspaceOptions?.NameForLater;
                var filePath = workspaceOptions?.FilePath;
                
                if (filePath != null)
                {
                    string fullPath;
                    try
                    {
                        // Path.GetFullPath resolves a relative path such as Data\Book.xlsx against
                        // the process's current directory. If it throws, the raw path is shown
                        // instead.
                        fullPath = Path.GetFullPath(filePath);
                    }
                    catch (Exception)
                    {
                        fullPath = filePath;
                    }
                    // DEV: file path might contain malformed characters
                    _workspaceVM.Tooltip = fullPath;
                    _workspaceVM.WorkflowId = id;
                    // The label shown depends on the default workspace label and the AutoSave
                    // option.
                    _workspaceVM.DisplayName = WorkspaceHelper.GetUpdatedWorkbookDisplayName(
                        LocalizationResources.strings.DataManager_DefaultExcelWorkspaceLabel, 
                        workspaceOptions.AutoSave);
                }
                else
                {
                    _workspaceVM.WorkflowId = null;
                }
            }
            else
            {
                _workspaceVM.WorkflowId = null;
            }
            UpdateResourcesFromRootVariables(workspaceVariableName);
        }

        /// <summary>
        /// Rebuilds the resources root from the active designer's activities. With no designer, or
        /// no activities, the model is left empty.
        /// </summary>
        private void UpdateResources()
        {
            var resourcesRootModel = _resourcesRootVm.Model;
            resourcesRootModel.ClearChildren();

            var activeDesigner = TryGetActiveWorkflowDesigner();
            var allActivities = activeDesigner?.GetAllActivities();
            
            if (allActivities == null)
            {
                return;
            }

            // The factory list is fetched once per rebuild and matched against each activity
            // below.
            var businessCardFactories = _projectResourceActionFactoriesProvider.GetProjectResourceFactories();
            foreach (var card in allActivities)
            {
                // Activities without business card info, or whose card gives a null name, are
                // skipped.
                var info = _businessExtensionsService.GetBusinessCardInfo(card);
                if (info == null)
                {
                    continue;
                }
                var name = info.GetName(card);
                if (name == null)
                {
                    continue;
                }
                name = _workbookApplicationService.GetUpdatedWorkbookDisplayNameFromCard(name, card);
                // The icon is chosen by the runtime type of the activity's current value, not by
                // the model item's declared type.
                var icon = _activityIconFinder.FindActivityIcon(card.GetCurrentValue().GetType());
                // FirstOrDefault passes null as the factory when no factory's Type equals the
                // card's ItemType.
                resourcesRootModel.AddChild(
                    DataManagerResourceItemModelFactory.CreateResourceItemModel(
                        name, icon, info.Category, card, 
                        businessCardFactories.FirstOrDefault(f => f.Type == card.ItemType), 
                        activeDesigner.UniqueId));
            }
        }

        /// <summary>
        /// Returns null when there is no active document or the repository throws
        /// KeyNotFoundException for its id. Each Update step calls this separately.
        /// </summary>
        private IWorkflowDesigner TryGetActiveWorkflowDesigner()
        {
            var documentId = TryGetActiveDocumentId();
            if (documentId != null)
            {
                try
                {
                    return _designerRepository.GetDesigner(documentId);
                }
                catch (KeyNotFoundException)
                {
                    Trace.TraceError($"No designer with the given key found. (key: {documentId})");
                }
            }
            return null;
        }

        private string TryGetActiveDocumentId()
        {
            if (_activeDocumentId == null)
            {
                _activeDocumentId = _simpleDocumentService.GetActiveDocumentId();
            }
            return _activeDocumentId;
        }

        /// <summary>
        /// Fills the value-mappings root with one entry per variable declared on a non-root
        /// activity.
        /// </summary>
        private void UpdateVariables()
        {
            var variablesModel = _variablesVm.Model;
            variablesModel.ClearChildren();

            foreach (var variable in GetAllNonRootVariables())
            {
                // The display text is the Name property's value converted with ToString.
                variablesModel.AddChild(new DataManagerVariableItemModel(
                    _variablesIcon, 
                    variable.Properties["Name"].Value.ToString(),
                    variable));
            }
        }

        /// <summary>
        /// Variables on the root activity are excluded. With no designer or no activities, the
        /// result is an empty array. ToArray runs the query once, at call time.
        /// </summary>
        private IEnumerable<ModelItem> GetAllNonRootVariables()
        {
            var activeDesigner = TryGetActiveWorkflowDesigner();
            var root = activeDesigner?.GetRootModelItem();
            return (activeDesigner?.GetAllActivities()?.Where(a => a != root) ?? Enumerable.Empty<ModelItem>()).SelectMany(
                c => c?.GetVariableCollection() ?? Enumerable.Empty<ModelItem>()).ToArray();
        }

        /// <summary>
        /// Lists one saved value per binding definition found in the binding context of the
        /// designer's root model item, using the expression preview as the label.
        /// </summary>
        private void UpdateSavedValues()
        {
            var savedValues = _savedValuesRootVM.Model;
            savedValues.ClearChildren();

            var root = TryGetActiveWorkflowDesigner()
                ?.GetService<ModelService>()?.Root;
            if (root == null)
            {
                return;
            }

            var bindingContext = _activityBindingService.GetBindingContextFor(root);
            var bindingDefinitions = _activityBindingService.GetAllBindingDefinitions(bindingContext);
            foreach (var bd in bindingDefinitions)
            {
                savedValues.AddChild(new DataManagerSavedValueItemModel(
                    _savedForLaterIcon,
                    bd.ExpressionPreview.Preview,
                    bd.SourceModelItem));
            }
        }

        /// <summary>
        /// Does nothing without an active designer, a target, or a target whose current value is an
        /// Activity. Otherwise it highlights that activity by its Id with FocusOnly.
        /// </summary>
        private void FocusActivity(ModelItem target)
        {
            var activeDesigner = TryGetActiveWorkflowDesigner();
            
            if (activeDesigner == null)
            {
                return;
            }

            if (target != null)
            {
                if (target.GetCurrentValue() is Activity activity)
                {
                    activeDesigner.GetService<IDesignerHighlightingService>().HighlightActivity(new ActivityHighlight(activity.Id)
                    {
                        Type = HighlightType.FocusOnly
                    });
                }
            }
        }

        /// <summary>
        /// Adds a resource node for each root variable whose type has a matching resource factory.
        /// The workspace variable and variables with no matching factory are skipped.
        /// </summary>
        private void UpdateResourcesFromRootVariables(string workspaceVariableName)
        {
            var activeDesigner = TryGetActiveWorkflowDesigner();
            if (activeDesigner == null)
            {
                return;
            }
            var resourcesItemModel = _resourcesRootVm.Model;
            var rootVariables = activeDesigner.GetRootVariables();

            if (rootVariables.Any())
            {
                var resourceActionFactories = _projectResourceActionFactoriesProvider.GetProjectResourceFactories();

                foreach (var rootVariable in rootVariables)
                {
                    // The workspace's own variable is skipped because the workspace node already
                    // represents it.
                    if (workspaceVariableName != null && ModelItemHelper.GetVariableName(rootVariable) == workspaceVariableName)
                    {
                        continue;
                    }

                    // The type returned by GetUnderlyingTypeFromGenericTypeOrDefault is compared
                    // with each factory's Type. The first match supplies the icon and the actions.
                    var variableType = rootVariable.ItemType.GetUnderlyingTypeFromGenericTypeOrDefault();
                    var resourceActionFactory =
                        resourceActionFactories.FirstOrDefault(f => f.Type == variableType);
                    if (resourceActionFactory == null)
                    {
                        continue;
                    }
                    // The display name comes from the workbook service, not directly from the
                    // variable's name.
                    var displayName = _workbookApplicationService.GetWorkbookDisplayNameFromVariable(rootVariable);
                    var projectResourceViewModel = new DataManagerActivityResourceNodeViewModel(
                        DrawingBrushHelper.FromUiPathUri(resourceActionFactory.IconBrushUri).ToFrozenDrawingImage(),
                        rootVariable, displayName, resourceActionFactory, activeDesigner.UniqueId);

                    resourcesItemModel.AddChild(projectResourceViewModel);
                }
            }
        }

        /// <summary>
        /// Needs a non-null, non-empty unique id from the active designer. The menu provider's
        /// result must be a WPF ContextMenu, or the cast throws InvalidCastException, and setting
        /// IsOpen shows it.
        /// </summary>
        private void TryOpenNewResourceContextMenu()
        {
            var workflowId = TryGetActiveWorkflowDesigner()?.UniqueId;
            if (StringMethods.IsNullOrEmpty(workflowId))
            {
                return;
            }

            ((ContextMenu)_menuProvider.BuildResourceNewActionsContextMenu(workflowId, _projectResourceActionFactoriesProvider.GetProjectResourceFactories())).IsOpen = true;
        }

        /// <summary>
        /// Adds the new-resource button only when at least one project resource factory exists.
        /// </summary>
        private void AddCustomToolbarButtons()
        {
            var businessCardFactories = _projectResourceActionFactoriesProvider.GetProjectResourceFactories();

            if (!businessCardFactories.Any())
            {
                return;
            }

            // The command resolves the active designer each time it runs, so the menu always
            // targets the workflow that is active at that moment.
            var openContextButton = new Command(
                () => TryOpenNewResourceContextMenu());

            var button = new ButtonDescription
            {
                Tooltip = LocalizationResources.strings.DataManager_AddResource_Tooltip,
                Command = openContextButton,
                IconBrush = _resourceIconsService.GetBrushFromKey("CreateFolderIcon")
            };

            CustomToolbarButtons.Add(button);
        }
    }
}
