using System.Windows.Media;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Solutions.Models;

namespace UiPath.Studio.Solutions.ViewModels;

/// <summary>
/// A resource node of the solution explorer; each kind of resource names its own icon.
/// </summary>
internal abstract class SolutionResourceViewModel : TreeNodeViewModel<IProjectItem>
{
    private readonly IResourceIconsService _resourceIconsService;

    protected SolutionResourceViewModel(ITreeNodeViewModel<IProjectItem> parent, IProjectItem model, IResourceIconsService resourceIconsService)
        : base(parent, model)
    {
        _resourceIconsService = resourceIconsService;
    }

    protected abstract string IconKey { get; }

    public override string DisplayName => (Model as SolutionResourceItem)?.DisplayName ?? Model?.Name;

    public Brush Icon => _resourceIconsService?.GetBrushFromKey(IconKey);
}
