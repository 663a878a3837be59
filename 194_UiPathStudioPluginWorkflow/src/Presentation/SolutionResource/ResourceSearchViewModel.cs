using System.Windows.Media;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Solutions;

namespace UiPath.Studio.Plugin.Workflow.Presentation.SolutionResource;

public sealed class ResourceSearchViewModel : TreeNodeViewModel<IResourceSearchModel>
{
    public ResourceSearchViewModel(
        ITreeNodeViewModel<IResourceSearchModel> parent,
        IResourceSearchModel model,
        IResourceIconsService? resourceIconsService = null)
        : base(parent, model, resourceIconsService: resourceIconsService)
    {
    }

    /// <summary>
    /// A non-resource model or an unlisted kind falls back to the icon for an empty name.
    /// </summary>
    /// <summary>The tree asks for the node's icon when it updates its overlays.</summary>
    public override System.Threading.Tasks.Task UpdateIconAsync()
    {
        Icon = GetIcon();
        return System.Threading.Tasks.Task.CompletedTask;
    }

    protected DrawingImage GetIcon()
    {
        var kind = (Model as ResourceSearchModel)?.Resource.Kind;
        return kind switch
        {
            SolutionResourceKind.Queue => GetIcon(nameof(IResources.QueueIcon)),
            SolutionResourceKind.Asset => GetIcon(nameof(IResources.AssetIcon)),
            SolutionResourceKind.Entity => GetIcon(nameof(IResources.EntityIcon)),
            SolutionResourceKind.Connection => GetIcon(nameof(IResources.ConnectionIcon)),
            _ => GetIcon(string.Empty)
        };
    }

    private DrawingImage GetIcon(string key) => _resourceIconsService?.GetDrawingImageFromKey(key);
}

public sealed class RootResourceSearchViewModel : TreeNodeViewModel<IResourceSearchModel>
{
    public RootResourceSearchViewModel(
        ITreeNodeViewModel<IResourceSearchModel> parent,
        IResourceSearchModel model,
        IResourceIconsService? resourceIconsService = null)
        : base(parent, model, resourceIconsService: resourceIconsService)
    {
    }

    /// <summary>
    /// Solution root gets the solution-folder icon; every other root gets the plain folder icon.
    /// </summary>
    /// <summary>The tree asks for the node's icon when it updates its overlays.</summary>
    public override System.Threading.Tasks.Task UpdateIconAsync()
    {
        Icon = GetIcon();
        return System.Threading.Tasks.Task.CompletedTask;
    }

    protected DrawingImage GetIcon()
        => Model is RootSolutionSearchModel
            ? GetIcon(nameof(IResources.SolutionFolderIcon))
            : GetIcon(nameof(IResources.FolderIcon));

    private DrawingImage GetIcon(string key) => _resourceIconsService?.GetDrawingImageFromKey(key);
}
