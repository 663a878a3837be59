/*
 * Answers inspection queries about a designer session: the expression editors inside an activity's
 * view, their popup menus, the data manager tree, common-scenario search results, and the
 * toolbox's categories and activities. Each public method returns an already-completed Task, and
 * most wrap their work in InspectionResultUtilities.ToInspectionResult. UI objects are resolved
 * and read on the dispatcher through RunOnDispatcher or the dispatcher service while the calling
 * thread blocks. GetEditors is shared by the editor methods, so an editorIndex from
 * GetEditorsDescription addresses the same array that GetEditorPopupMenuDescription and
 * ActivateDecoratorMenuItem use. Menu item indexes are assigned through WithIndex with a fresh
 * IndexGenerator, and ActivateDecoratorMenuItem matches against those indexes.
 */
using System;
using System.Activities.Presentation.Expressions;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.ViewState;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Automation.Plugin.Workflow.Satellite.Contracts;
using UiPath.Automation.Plugin.Workflow.Satellite.Models;
using UiPath.Automation.Plugin.Workflow.Satellite.Utilities;
using UiPath.Shared.Threading;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Plugin.AutomationGateway.Contracts;
using UiPath.Studio.Plugin.AutomationGateway.Contracts.Utilities;
using UiPath.Studio.Plugin.Workflow.Contracts.Search;
using UiPath.Studio.Plugin.Workflow.DataManager;
using UiPath.Studio.Plugin.Workflow.DataManager.Interfaces;
using UiPath.Studio.Plugin.Workflow.DataManager.ViewModels;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ExpressionPopupButton;
using UiPath.Studio.Plugin.Workflow.Search;
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.Shared.Search;
using UiPath.Studio.Plugin.Workflow.Toolbox;
using UiPath.Studio.Plugin.Workflow.Toolbox.BusinessToolbox;

namespace UiPath.Automation.Plugin.Workflow.Satellite;

[ExcludeFromCodeCoverage]
public sealed class BusinessProjectProcessInspector : IBusinessProjectProcessInspector
{
    private readonly IServiceLocator _locator;
    private readonly IDispatcherService _dispatcherService;
    private readonly IDesignerSearchLocationProjectService _designerSearchLocationProjectService;

    public BusinessProjectProcessInspector(IServiceLocator locator, IDispatcherService dispatcherService, IDesignerSearchLocationProjectService designerSearchLocationProjectService)
    {
        _locator = locator;
        _dispatcherService = dispatcherService;
        _designerSearchLocationProjectService = designerSearchLocationProjectService;
    }

    /// <summary>
    /// Editors are described in the order GetEditors finds them, and a new IndexGenerator is used
    /// on every call, so numbering starts over for each request.
    /// </summary>
    public Task<InspectionResult<EditorDescription[]>> GetEditorsDescription(string workflowId, string activityId)
    {
        return Task.FromResult(InspectionResultUtilities.ToInspectionResult(() =>
        {
            var editors = GetEditors(workflowId, activityId);

            var indexGenerator = new IndexGenerator();
            return editors.Select(e => e.ToDescription()).WithIndex(indexGenerator).ToArray();
        }));
    }

    /// <summary>
    /// When the parent activity cannot be found, the completed task's result is null itself rather
    /// than an InspectionResult.
    /// </summary>
    public Task<InspectionResult<CommonScenarioDescription[]?>> GetCommonScenarios(string workflowId, string parentId, int index, string projectPath)
    {
        var parentModelItem = WfInspection.GetModelItemForActivity(_locator, workflowId, parentId);

        if (parentModelItem is null)
        {
            return Task.FromResult<InspectionResult<CommonScenarioDescription[]?>>(null);
        }

        return Task.FromResult(InspectionResultUtilities.ToInspectionResult(() =>
        {
            // The search context names the parent container by its view-state IdRef together with
            // the requested insert index.
            var searchLocation = new ActivityLocation
            {
                ContainerIdRef = WorkflowViewState.GetIdRef(parentModelItem.GetCurrentValue()),
                InsertIndex = index,
            };

            // With an empty search string, the "CommonScenario" tag is the only filter term passed
            // to the service.
            var searchText = "";

            var searchTags = new HashSet<string> { "CommonScenario" };
            var options = default(SearchOptions);

            var searchParameters = new SearchParameters { SearchString = searchText, SearchTags = searchTags.ToArray(), SearchOptions = options, SearchResultContext = searchLocation };
            // Both the state reset and the search are waited on synchronously, so the caller's
            // thread blocks until results arrive.
            _designerSearchLocationProjectService.ClearState().Wait();
            var searchResults = _designerSearchLocationProjectService.GetSearchResults(searchParameters, workflowId, projectPath, CancellationToken.None)
                .GetResult();
            return TransformSearchResults(searchResults.Unwrap());
        }));
    }

    /// <summary>
    /// Keeps only results tagged "CommonScenario", maps each one to its name, and recurses into its
    /// children. A child without the tag is dropped together with its whole subtree, and Children
    /// is left unset when the source has no children.
    /// </summary>
    private CommonScenarioDescription[] TransformSearchResults(SearchResult[] results)
    {
        return results
            .Where(result => result.Tags.FirstOrDefault(tag => tag == "CommonScenario") is not null)
            .Select(result =>
            {
                var description = new CommonScenarioDescription
                {
                    Label = result.Name,
                };
                if (result.Children is not null && result.Children.Length > 0)
                {
                    description.Children = TransformSearchResults(result.Children);
                }
                return description;
            })
            .ToArray();
    }

    public Task<InspectionResult<DataManagerDescription>> GetDataManager(string workflowId)
    {
        // The view model is resolved from the locator on every call, and the existing refresh
        // follows before any tree items are read.
        var dataManagerVM = _locator.ResolveType<DataManagerViewModel>();
        // The tree is rebuilt from the active workflow before its items are read; otherwise the
        // sections searched below may hold another workflow's items.
        dataManagerVM.OnRefresh().Wait();
        var menuProvider = _locator.ResolveType<IDataManagerMenuProvider>();

        return Task.FromResult(InspectionResultUtilities.ToInspectionResult(() =>
        {
            // Each section is the first tree item of its view-model type; a missing section leaves
            // that property of the description null.
            var workspaceVM = dataManagerVM.TreeItems.FirstOrDefault(a => a is DataManagerWorkspaceNodeViewModel);
            var workspace = workspaceVM?.ToDescription(menuProvider, workflowId);
            var resourcesVM = dataManagerVM.TreeItems.FirstOrDefault(a => a is DataManagerResourcesRootViewModel);
            var resources = resourcesVM?.ToResourceDescription(menuProvider);
            var savedValuesVM = dataManagerVM.TreeItems.FirstOrDefault(a => a is DataManagerSavedValuesRootViewModel);
            var savedValues = savedValuesVM?.ToSavedValuesDescription(menuProvider);
            var description = new DataManagerDescription
            {
                Workspace = workspace,
                Resources = resources,
                SavedValues = savedValues
            };

            // A single IndexGenerator numbers the workspace, resources and saved values together.
            description.WithIndex(new IndexGenerator());
            return description;
        }));
    }

    /// <summary>
    /// Rebuilds the editor's popup menu, then walks every item, nested ones included, to find the
    /// one whose Index equals menuItemIndex. That item's command is wrapped in an action which,
    /// when invoked, executes on the dispatcher. If nothing matches or there is no menu, null is
    /// returned. If several items match, the last one wins. An item that is not a
    /// NestedMenuItemDescriptionInternal yields an action that does nothing.
    /// </summary>
    public async Task<InspectionResult> ActivateDecoratorMenuItem(string workflowId, string activityId, int editorIndex, int menuItemIndex)
    {
        InspectionResult? result = null;

        // The default stripDynamicElements of false is used, so indexes line up with a
        // GetEditorPopupMenuDescription call made with the same default.
        PopupMenuDescription? description = (await GetEditorPopupMenuDescription(workflowId, activityId, editorIndex)).Result;

        description?.MenuItems?.WalkMenuItems(m =>
        {
            if (m.Index != menuItemIndex) return;

            Action action = () =>
            {
                if (m is NestedMenuItemDescriptionInternal extendedM)
                {
                    _locator.RunOnDispatcher(() =>
                    {
                        extendedM.ActualMenuItem.Command?.Execute(extendedM.ActualMenuItem);
                    });
                }
            };
            result = action.ToInspectionResult();
        });

        return result!;
    }

    public Task<InspectionResult<PopupMenuDescription?>> GetEditorPopupMenuDescription(string workflowId, string activityId, int editorIndex, bool stripDynamicElements = false)
    {
        PopupMenuDescription? popupMenuDescription = null;

        ICustomExpressionTextBoxComponentProvider? provider = null;

        // Editors are collected off the dispatcher first, because GetEditors polls with sleeps
        // before it hops onto the dispatcher.
        var editors = GetEditors(workflowId, activityId);

        _locator.RunOnDispatcher(() =>
        {
            provider = _locator.ResolveType<ICustomExpressionTextBoxComponentProvider>();
        });

        // The stopwatch starts only once an editor is found, so Duration measures building the
        // menu description and waiting for it, not editor discovery.
        var watch = new Stopwatch();

        Task<PopupMenuDescription?>? descriptionTask = null;

        _locator.RunOnDispatcher(() =>
        {
            // An editorIndex past the end leaves descriptionTask null, which gives a null Result
            // and a Duration of 0 because the watch never started.
            if (editorIndex < editors.Length)
            {
                var editor = editors[editorIndex];
                var decorator = provider!.GetEditorDecoratorFor(editor);
                var viewModel = decorator.DataContext as ExpressionPopupButtonViewModel;
                watch.Start();
                descriptionTask = viewModel!.ToDescription(stripDynamicElements);
            }
        });

        if (descriptionTask != null)
        {
            // The task was created on the dispatcher but is awaited here by blocking the calling
            // thread; its menu items are then numbered with a fresh IndexGenerator.
            descriptionTask.Wait();
            popupMenuDescription = descriptionTask.Result;
            popupMenuDescription!.MenuItems.WithIndex(new IndexGenerator());
        }

        watch.Stop();

        return Task.FromResult(new InspectionResult<PopupMenuDescription?>
        {
            Result = popupMenuDescription,
            Duration = watch.ElapsedMilliseconds
        });
    }

    /// <summary>
    /// Categories come only from leaf nodes: each leaf's parent chain is joined with dots, so a
    /// leaf under "App" &gt; "Excel" yields "App.Excel". Distinct collapses sibling leaves into one
    /// entry. A category holding only subcategories gets no entry of its own, and FilterString is
    /// always empty.
    /// </summary>
    public Task<InspectionResult<CategoryDescription[]>> GetToolboxCategories()
    {
        return Task.FromResult(InspectionResultUtilities.ToInspectionResult(() =>
        {
            BusinessToolboxViewModel? toolbox = null;
            // The toolbox view model is fetched on the dispatcher. If it is not a
            // BusinessToolboxViewModel, toolbox stays null and the dereference below throws inside
            // the ToInspectionResult lambda.
            _dispatcherService.Invoke(() =>
                toolbox = _locator.ResolveType<ToolboxWindowService>().GetViewModel() as
                    BusinessToolboxViewModel);
        
            return toolbox!
                .GetAvailableNodes()
                .Where(tn => !tn.Children.Any())
                .Select(tn => RecursiveCategoryConcat(tn.Parent))
                .Distinct()
                .Select(cat => new CategoryDescription { Name = cat, FilterString = "" })
                .ToArray();
        }));
    }

    public Task<InspectionResult<ActivityListItemDescription[]>> GetActivityListByCategory(string categoryName)
    {
        return Task.FromResult(InspectionResultUtilities.ToInspectionResult(() =>
        {
            BusinessToolboxViewModel? toolbox = null;
            _dispatcherService.Invoke(() =>
                toolbox = _locator.ResolveType<ToolboxWindowService>().GetViewModel() as
                    BusinessToolboxViewModel);
            
            return toolbox!
                .GetAvailableNodes()
                .Where(tn => !tn.Children.Any())
                .Select(tn => new ActivityListItemDescription { Name = tn.DisplayName, Category = RecursiveCategoryConcat(tn.Parent) })
                .Where(a => string.IsNullOrEmpty(categoryName) || a.Category?.StartsWith(categoryName) == true)
                .ToArray();
        }));
    }

    public Task<InspectionResult<ActivityListItemDescription[]>> GetActivityListByTextFilter(string? textFilter)
    {
        return Task.FromResult(InspectionResultUtilities.ToInspectionResult(() =>
        {
            BusinessToolboxViewModel? toolbox = null;
            _dispatcherService.Invoke(() =>
                toolbox = _locator.ResolveType<ToolboxWindowService>().GetViewModel() as
                    BusinessToolboxViewModel);
        
            // Null is treated as an empty filter. Running SearchCommand changes the toolbox's own
            // filter state, and the visible leaves under its AvailableViewModel node are then read
            // from that state.
            textFilter ??= string.Empty;
            toolbox!.SearchCommand.Execute(textFilter);
            var searchFactoryNode = toolbox.FilteredChildren.FirstOrDefault(node => node is AvailableViewModel);

            return searchFactoryNode
                .GetAllChildren()
                .Where(tn => tn.IsVisible && !tn.Children.Any())
                .Select(tn => new ActivityListItemDescription
                    { Name = tn.DisplayName, Category = RecursiveCategoryConcat(tn.Parent) })
                .ToArray();
        }));
    }

    /// <summary>
    /// Polls every 20 ms until the activity's view reports full initialization, with no time limit.
    /// The visual-tree walk then runs on the dispatcher, and results come back in the order
    /// FindVisualChildren yields them.
    /// </summary>
    private ExpressionActivityEditor[] GetEditors(string workflowId, string activityId)
    {
        ExpressionActivityEditor[]? result = null;

        var activityModelItem = WfInspection.GetModelItemForActivity(_locator, workflowId, activityId);
        while(!_locator.IsModelItemViewFullyInitialized(activityModelItem))
        {
            Thread.Sleep(20);
        }

        _locator.RunOnDispatcher(() =>
        {
            result = activityModelItem.View.FindVisualChildren<ExpressionActivityEditor>().ToArray();
        });

        return result!;
    }
    
    /// <summary>
    /// Joins display names from the topmost node down to this one: node "Excel" whose parent "App"
    /// has no parent gives "App.Excel". A node with no parent returns just its own name, and a null
    /// node returns an empty string.
    /// </summary>
    private static string RecursiveCategoryConcat(ITreeNodeViewModel<ToolboxItemModel>? node)
    {
        return node?.Parent is not null 
            ? RecursiveCategoryConcat(node.Parent) + $".{node.DisplayName}" 
            : node?.DisplayName ?? string.Empty;
    } 
}
