using System;
using System.Collections;
using System.Collections.ObjectModel;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.App.Desktop.Trees;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.BaseClasses;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.Solutions;
using UiPath.Studio.Solutions.Models;

namespace UiPath.Studio.Solutions.ViewModels;

/// <summary>
/// The tree of the solution explorer: a node for each asset, queue, entity and connection of the
/// open solution, in the solution's order; it is built again whenever the solution changes.
/// </summary>
public sealed class SolutionExplorerViewModel : NotifyPropertyChangedImpl, IGenericTreeViewModel
{
    private readonly ISolutionService _solutionService;
    private readonly IResourceIconsService _resourceIconsService;
    private ObservableCollection<ITreeNodeViewModel<IProjectItem>> _nodes = new();
    private string _searchText = string.Empty;

    public SolutionExplorerViewModel(ISolutionService solutionService, IResourceIconsService resourceIconsService)
    {
        _solutionService = solutionService;
        _resourceIconsService = resourceIconsService;
        _solutionService.SolutionChanged += (_, _) => Reload();
        Reload();
    }

    public IEnumerable Nodes => _nodes;

    public void Search(string searchText)
    {
        _searchText = searchText ?? string.Empty;
        foreach (var node in _nodes)
        {
            node.ApplyFilter(_searchText);
        }
    }

    private void Reload()
    {
        var nodes = new ObservableCollection<ITreeNodeViewModel<IProjectItem>>();
        foreach (var resource in _solutionService.CurrentSolution?.Resources ?? new())
        {
            var node = CreateNode(resource);
            if (node != null)
            {
                node.ApplyFilter(_searchText);
                nodes.Add(node);
            }
        }

        _nodes = nodes;
        OnPropertyChanged(nameof(Nodes));
    }

    /// <summary>
    /// The node of a resource by its kind (ignoring case); null for a kind that the explorer
    /// does not show.
    /// </summary>
    private SolutionResourceViewModel? CreateNode(SolutionResource resource)
    {
        if (!Enum.TryParse(resource.Kind, true, out ResourceNodeKind kind))
        {
            return null;
        }

        return kind switch
        {
            ResourceNodeKind.Asset => new SolutionAssetViewModel(null, new SolutionAssetItem(resource), _resourceIconsService),
            ResourceNodeKind.Queue => new SolutionQueueViewModel(null, new SolutionQueueItem(resource), _resourceIconsService),
            ResourceNodeKind.Entity => new SolutionEntityViewModel(null, new SolutionEntityItem(resource), _resourceIconsService),
            ResourceNodeKind.Connection => new SolutionConnectionViewModel(null, new SolutionConnectionItem(resource), _resourceIconsService),
            _ => null
        };
    }
}
