/*
 * Drives a searchable popup tree of solution resources for one resource kind. Update records the
 * kind from the widget and marks the tree stale when the kind changes. LoadObjectTree then fetches
 * resource info for that kind and builds one solution root node plus one root node per available
 * folder; it skips the work when nothing changed, unless a refresh is forced. A cloud HTTP failure
 * leaves the tree stale, so the next load retries. Accepting a selected leaf closes the popup and
 * hands the leaf and its parent's model to AcceptObjectAction. LoadTreeCommand and
 * CancelLoadingTreeCommand share one cancellation source through _cts.
 */
using System;
using System.Activities.ViewModels.Widgets;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Desktop.Trees;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.Contracts;
using UiPath.Studio.OnlineServices.Models;
using UiPath.Studio.Plugin.Workflow.Solutions;

#nullable enable

namespace UiPath.Studio.Plugin.Workflow.Presentation.SolutionResource;

public sealed class ResourceSearchTreeViewModel : GenericTreeViewModel<IResourceSearchModel>
{
    private string? _label;
    private string? _resourceKind;
    private bool _isSelectingResource;
    private bool _isResourceTreeLoaded;
    private CancellationTokenSource? _cts;
    /// <summary>
    /// Starts true so the first LoadObjectTree builds the tree; it is cleared only after a
    /// complete, successful load.
    /// </summary>
    private bool _isStale = true;
    private readonly ISolutionResourcesInfoService _solutionInfo;
    private readonly Func<ITreeNodeViewModel<IResourceSearchModel>, IResourceSearchModel, ResourceSearchViewModel> _viewModelFactory;
    private readonly Func<ITreeNodeViewModel<IResourceSearchModel>, IResourceSearchModel, RootResourceSearchViewModel> _viewModelRootFactory;

    public ResourceSearchTreeViewModel(ICommandFactory commandFactory,
        ISolutionResourcesInfoService solutionInfo,
        Func<ITreeNodeViewModel<IResourceSearchModel>, IResourceSearchModel, ResourceSearchViewModel> viewModelFactory,
        Func<ITreeNodeViewModel<IResourceSearchModel>, IResourceSearchModel, RootResourceSearchViewModel> viewModelRootFactory)
        : base(commandFactory)
    {
        _solutionInfo = solutionInfo;
        _viewModelFactory = viewModelFactory;
        _viewModelRootFactory = viewModelRootFactory;

        LoadTreeCommand = commandFactory.CreateTaskCommand(LoadTreeCommandExecute);
        CancelLoadingTreeCommand = commandFactory
            .CreateCommand(CancelLoadingTreeCommandExecute);
        AcceptObjectCommand = commandFactory.CreateTaskCommand(AcceptObjectExecute, CanAcceptObject);
        // The default action does nothing, so accepting before a host assigns its own action
        // completes without effect.
        AcceptObjectAction = async (model, _) => await Task.CompletedTask;
        // Set only here in this class; nothing below changes it.
        IsResourceTreeLoaded = true;
    }

    public bool IsResourceTreeLoaded
    {
        get => _isResourceTreeLoaded;
        set => SetIfChanged(value, ref _isResourceTreeLoaded);
    }

    public ICommandBase LoadTreeCommand { get; }
    public ICommandBase CancelLoadingTreeCommand { get; }
    public Func<ResourceSearchModel, IResourceSearchModel, ValueTask>? AcceptObjectAction { get; set; }
    public ICommandBase AcceptObjectCommand { get; }

    public event EventHandler? OnClosePopupRequest;

    public string? Label
    {
        get => _label;
        // Blank labels are stored as null, e.g. "  " becomes null, so bindings see a single "no
        // label" value.
        set => SetIfChanged(string.IsNullOrWhiteSpace(value) ? null : value, ref _label);
    }

    public bool IsSelectingResource
    {
        get => _isSelectingResource;
        set => SetIfChanged(value, ref _isSelectingResource);
    }

    public void ClosePopup()
    {
        OnClosePopupRequest?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Runs the base handling and the accept only when AcceptObjectCommand allows it; exceptions
    /// are traced and not rethrown, so a failing accept does not escape the tree's item handler.
    /// </summary>
    protected override void OnExecuteItem(ITreeNodeViewModel<IResourceSearchModel> item, object? context)
    {
        try
        {
            if (AcceptObjectCommand.CanExecute())
            {
                base.OnExecuteItem(item, context);
                AcceptObjectCommand.Execute();
            }
        }
        catch (Exception ex)
        {
            ex.Trace();
        }
    }

    public void Update(IWidgetViewModel? viewModel)
    {
        // Only SolutionResourcesWidget info counts; a null view model or any other widget leaves
        // the current kind as it is.
        if ((viewModel?.WidgetInfo as SolutionResourcesWidget) is { } widget)
        {
            // Compared before assigning: switching from one kind to another marks the tree stale,
            // while repeating the same kind keeps the loaded tree.
            if (_resourceKind != widget.ResourceType)
            {
                _isStale = true;
            }

            _resourceKind = widget.ResourceType;
        }
    }

    public async Task LoadObjectTree(CancellationToken cancellationToken, bool forceRefresh = false)
    {
        if (!_isStale && !forceRefresh)
        {
            return;
        }

        // With no kind known yet nothing is loaded and _isStale stays as it was, so a later call
        // after Update can still load.
        if (_resourceKind == null)
        {
            return;
        }

        try
        {
            IsLoading = true;
            // Cleared before the fetch is awaited, so the tree shows empty while IsLoading is
            // true.
            TreeItems.Clear();

            var rootResource = await _solutionInfo.GetSolutionResourceInfoAsync(_resourceKind);

            var rootNode = CreateNode(new RootSolutionSearchModel(rootResource.SolutionResources, null));
            TreeItems.Add(rootNode);

            foreach (var folder in rootResource.AvailableResources)
            {
                // Cancellation is checked between folders; returning here still runs the finally
                // block and leaves a partial tree with _isStale still true, so the next load
                // rebuilds it.
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                var folderRootNode = CreateNode(new RootFolderSearchModel(folder, null));
                TreeItems.Add(folderRootNode);
            }

            await RefreshAsync();

            // Nodes are expanded only after RefreshAsync completes over all added roots.
            ExpandNodes(2);
            _isStale = false;
        }
        catch (CloudHttpException)
        {
            // With forceRefresh a fresh tree may already have been cleared above, so marking it
            // stale makes the next call rebuild it; the exception is rethrown for the caller to
            // handle.
            _isStale = true;
            throw;
        }
        finally
        {
            IsLoading = false;
        }
    }

    protected override void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        base.OnPropertyChanged(propertyName);

        if (propertyName == nameof(SelectedItem))
        {
            // Selection changes re-run CanAcceptObject, so the accept command's enabled state
            // follows the selected node.
            AcceptObjectCommand.RaiseCanExecuteChanged();
        }
    }

    private async Task LoadTreeCommandExecute()
    {
        // The source is kept in _cts so CancelLoadingTreeCommandExecute can reach it; the
        // null-conditional dispose covers a cancel that already disposed and cleared it during the
        // await.
        _cts = new CancellationTokenSource();
        await LoadObjectTree(_cts.Token);
        _cts?.Dispose();
        _cts = null;
    }

    public void CancelLoadingTreeCommandExecute()
    {
        // Does nothing when no load started by LoadTreeCommand is in progress.
        if (_cts != null)
        {
            _cts.Cancel();
            _cts.Dispose();
            _cts = null;
        }
    }

    private async Task AcceptObjectExecute()
    {
        // Only leaf ResourceSearchModel nodes are accepted; a selected root or folder node returns
        // without closing the popup.
        if (SelectedItem.Model is not ResourceSearchModel selectedObject)
        {
            return;
        }

        // The popup closes before the action is awaited, so the user does not wait on it inside
        // the popup.
        ClosePopup();

        try
        {
            IsSelectingResource = true;
            // The parent node's model goes along as context, e.g. the folder root that the chosen
            // resource sits under; the finally block resets IsSelectingResource even when the
            // action throws.
            await AcceptObjectAction!(selectedObject, SelectedItem.Parent.Model);
        }
        finally
        {
            IsSelectingResource = false;
        }
    }

    /// <summary>
    /// Any non-null selection enables the command, root nodes included; AcceptObjectExecute does
    /// the leaf filtering.
    /// </summary>
    private async Task<bool> CanAcceptObject()
    {
        var selectedItem = SelectedItem;

        if (selectedItem == null)
        {
            return false;
        }

        return true;
    }

    protected override TreeNodeViewModel<IResourceSearchModel> OnCreateViewModel(
        IResourceSearchModel model,
        ITreeNodeViewModel<IResourceSearchModel>? parentViewModel)
    {
        // Every model that is not a ResourceSearchModel, such as the solution root and the folder
        // roots, gets the root view model.
        if (model is not ResourceSearchModel)
        {
            return _viewModelRootFactory(parentViewModel, model);
        }

        return _viewModelFactory(parentViewModel, model);
    }
}
