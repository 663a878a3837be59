/*
 * Keeps the object browser's main tree, made of a root for the local source and a
 * "LibraryCollection" root that holds package sources with at least one object. Project refreshes
 * go through HandleProjectRefresh, which can skip one refresh on request and, while the UI is
 * hidden, only marks a refresh as pending; NotifyUiVisibilityChanged then runs it. PopulateNodes
 * rebuilds both roots only when the library sources change, then syncs the children of every root.
 * FocusObjectTreeNode selects a node by object reference, falling back to reference aliases. The
 * record command records into the local-source root, using the first object selection that has a
 * recorder.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Studio.App.Desktop.LocalizationResources;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.App.Desktop.TreeNodes.Models;
using UiPath.Studio.Contracts.MVVM;
using UiPath.Studio.ObjectBrowser.NodeModels;
using UiPath.Studio.ObjectBrowser.Services.Interfaces;
using UiPath.Studio.ObjectBrowser.ViewModels.Interfaces;
using UiPath.Studio.ObjectBrowser.LocalizationResources;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.ObjectBrowser.Models;
using UiPath.Shared.Extensions;

#nullable enable
namespace UiPath.Studio.ObjectBrowser.ViewModels;

public class ObjectTreeModel : ObjectTreeViewModelWithAdd, IObjectMainTreeViewModel, IObjectTreeViewModel, IMultiInteractActiveItemViewModel, IUiVisibilityHandler
{
    // This is the definition of the project UI descriptors tree node
    protected ObjectNodeViewModel? _projectUIDescriptorsNode;

    /// <summary>
    /// Set when a refresh arrives while the UI is hidden; OnRefresh and Reset clear it.
    /// </summary>
    private bool _hasPendingRefresh;
    /// <summary>
    /// One-shot flag: the next HandleProjectRefresh call clears it and returns at once, so it also
    /// skips UpdateObjectBrowserEnabled.
    /// </summary>
    private bool _shouldIgnoreProjectRefresh;

    public ObjectTreeModel(ObjectTreeViewModelLocalServices services)
        : base(services)
    {
        SearchHint = string.Format(strings.TooltipFormat, Resources.SearchBar_Hint, ShortcutDefinitions.FocusSearchObjectBrowserCommand.GetDisplayStringForCulture(CultureInfo.CurrentUICulture));
        _canExtractFromThisTree = true;
        // Whether the command can run depends on _projectUIDescriptorsNode, which is why OnRefresh
        // raises CanExecuteChanged after the tree is rebuilt.
        RecordCommand = _commandFactory.CreateTaskCommand(OnRecordCommandExecute, CanRecordCommandExecute);
    }

    public override string SearchHint { get; }

    public bool IsUiVisible { get; private set; }

    public event EventHandler<bool>? UiVisibilityChanged;
    public TaskCommand? RecordCommand { get; private set; }
    public string? RecordTooltip => GetRecordButtonTooltip();

    public async Task FocusObjectTreeNode(string? objectReference, string? sourceId = null)
    {
        // Look for the node containing the given objectReference and focus it
        var node = FindNodeByObjectReference(TreeItems);
        if (node is not null)
        {
            SetIsSelected(node);
            return;
        }

        // If the object was not found maybe it's a reference alias(like something.tar.gz if this is the reference that appears in a workflow library reference)
        // In this case we check the reference aliases in order to find the original package
        try
        {
            // The local function captures objectReference, so reassigning it makes each later
            // search look for the alias, and the first alias that matches is selected. A failing
            // alias lookup is traced and swallowed, and nothing is selected.
            foreach (var objectReferenceAlias in await _browserService.GetReferenceAliases(new[] { objectReference! }))
            {
                objectReference = objectReferenceAlias;
                node = FindNodeByObjectReference(TreeItems);
                if (node is not null)
                {
                    SetIsSelected(node);
                    return;
                }
            }
        }
        catch (Exception e)
        {
            e.Trace();
        }

        // Checks every node of the current level first, then recurses into each node's children in
        // order, so within a level a direct match beats a deeper one.
        TreeNodeViewModel<INodeModel>? FindNodeByObjectReference(IEnumerable<TreeNodeViewModel<INodeModel>> levelNodes)
        {
            var objectNode = levelNodes.FirstOrDefault(node =>
            {
                var (success, objectNodeModel) = node.GetObjectNodeModel();
                // A null sourceId matches a node from any source; otherwise the node's source id
                // must also be equal.
                return success && objectNodeModel?.Reference == objectReference && (sourceId is null || objectNodeModel.Source?.Id == sourceId);
            });

            //if the node is found, return the node
            if (objectNode is not null)
            {
                return objectNode;
            }

            foreach (var childNode in levelNodes)
            {
                var foundInChildren = FindNodeByObjectReference(childNode.Children);
                if (foundInChildren is not null)
                {
                    return foundInChildren;
                }
            }

            return null;
        }
    }

    public void IgnoreOneProjectRefresh()
    {
        _shouldIgnoreProjectRefresh = true;
    }

    public void HandleProjectRefresh()
    {
        // For example, IgnoreOneProjectRefresh followed by two refreshes skips the first refresh
        // and runs the second.
        if (_shouldIgnoreProjectRefresh)
        {
            _shouldIgnoreProjectRefresh = false;
            return;
        }

        _browserService.UpdateObjectBrowserEnabled();

        // While the tree is hidden nothing is rebuilt; the pending flag defers the work until the
        // UI becomes visible.
        if (!IsUiVisible)
        {
            _hasPendingRefresh = true;
            return;
        }

        TriggerRefresh();
    }

    protected override void OnExecuteItem(TreeNodeViewModel<INodeModel> item, object? context)
    {
        item.Execute();
    }

    public override async Task OnRefresh()
    {
        // Cleared before the rebuild, because this refresh satisfies any refresh that was
        // deferred.
        _hasPendingRefresh = false;
        await base.OnRefresh();
        OnPropertyChanged(nameof(RecordTooltip));
        RecordCommand?.RaiseCanExecuteChanged();
    }

    public void NotifyUiVisibilityChanged(bool isVisible)
    {
        IsUiVisible = isVisible;
        UiVisibilityChanged?.Invoke(this, isVisible);
        if (_hasPendingRefresh)
        {
            TriggerRefresh();
        }
    }

    public void Reset()
    {
        _hasPendingRefresh = false;
        // Drops any deferred refresh and also arms a skip of the next project refresh.
        _shouldIgnoreProjectRefresh = true;
    }

    protected override bool PopulateNodes()
    {
        var sources = GetLibrarySources();
        // When the sources are unchanged, the existing root nodes are kept and only synced below.
        if (SourcesChanged(sources))
        {
            _projectUIDescriptorsNode = CreateRootNodes(new[] { _browserService.GetLocalSource() }).FirstOrDefault();
            ObjectNodeViewModel packages = CreateRootLibraryNode(GetPackageSources());

            TreeItems.Clear();
            // The local-source root always comes first and the library collection second.
            TreeItems.Add(_projectUIDescriptorsNode!);
            TreeItems.Add(packages);
        }

        foreach (var nodes in TreeItems)
        {
            // The library collection's children are library nodes built from the package sources,
            // so they need their own sync; other roots are synced depth-first with CreateNode.
            if (((IObjectNodeModel)nodes.Model).Type == "LibraryCollection")
            {
                SyncLibraryCollection(nodes);
            }
            else
            {
                TreeNodeOperations.SyncChildrenDepthFirst(nodes, CreateNode);
            }
        }

        return true;
    }

    private IEnumerable<LibrarySourceModel> GetPackageSources()
    {
        // Package sources without any objects are excluded, so empty packages never appear as
        // library nodes.
        return _browserService.GetPackageSources().Where(a => _browserService.GetObjects(a).Any());
    }

    private void SyncLibraryCollection(TreeNodeViewModel<INodeModel> item)
    {
        var library = CreateRootLibraryNode(GetPackageSources());

        // We cannot compare Children enumerables directly because they never match
        if (library.Children.Count != item.Children.Count || library.Children.Zip(item.Children, (a, b) => a.DisplayName == b.DisplayName).Any(a => !a))
        {
            item.Children.Clear();
            item.Children.AddRange(library.Children);
        }

        // Each library node is then synced depth-first, whether it was kept or just replaced.
        item.Children.ForEach(n => TreeNodeOperations.SyncChildrenDepthFirst(n, CreateNode));
    }

    private ObjectNodeViewModel CreateRootLibraryNode(IEnumerable<LibrarySourceModel> librariesSources)
    {
        var ob = new ObjectModel
        {
            Type = "LibraryCollection",
            Name = Resources.ObjectBrowserUILibrariesNodeTitle
        };

        var objectNodeModel = _objectNodeModelFactory.Invoke(_objectBrowserChildrenFactory, ob, null);
        var libraryNode = _services.ViewModelFactories.LibraryCollection.Invoke(objectNodeModel);
        // Used only as the parent passed to CreateRootNodes; the node returned is libraryNode.
        var collectionRoot = new TreeNodeViewModel<INodeModel>(null, objectNodeModel);
        // Hidden library sources get no node.
        libraryNode.Children.AddRange(CreateRootNodes(librariesSources.Where(ls => ls.IsVisible), collectionRoot));
        return libraryNode;
    }

    private Task OnRecordCommandExecute()
    {
        var objectSelection = _browserService.GetAvailableObjectSelections().FirstOrDefault(s => s.HasRecorder);
        // With no selection that has a recorder, the command completes without doing anything.
        return objectSelection is not null ? _objectBrowserDialogService.Record(_projectUIDescriptorsNode!, objectSelection.SelectionName) : Task.CompletedTask;
    }

    private bool CanRecordCommandExecute()
    {
        return _objectBrowserDialogService is not null && _objectBrowserDialogService.AcceptsRecord(_projectUIDescriptorsNode!);
    }

    private string? GetRecordButtonTooltip()
    {
        var objectSelection = _browserService.GetAvailableObjectSelections()?.FirstOrDefault(s => s.HasRecorder);
        // Returns null when no selection has a recorder; otherwise uses the selection's own
        // display name, falling back to the generic Record text.
        return objectSelection is null ? null : objectSelection.RecordDisplayName ?? Resources.Record;
    }
}
