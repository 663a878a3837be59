/*
 * Folder node of the resource search tree whose children are ResourceSearchModel leaves. Each leaf
 * wraps one of the folder's resources and has this node as parent. AddChild, RemoveChild and
 * ClearChildren change the child list directly, and GetChildren returns that list as it stands.
 * Only refresh rebuilds it from the folder, which drops any added children.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using UiPath.Studio.Plugin.Workflow.Solutions;

namespace UiPath.Studio.Plugin.Workflow.Presentation.SolutionResource;

internal class RootFolderSearchModel : IResourceSearchModel
{
    private Folder _folder;
    
    private List<IResourceSearchModel> _children;
    
    public RootFolderSearchModel(Folder folder, IResourceSearchModel parent)
    {
        _folder = folder;
        _children = new List<IResourceSearchModel>();
        // The display name is the folder's fully qualified name, not its path.
        Name = _folder.FullyQualifiedName;
        Parent = parent;
    }
    
    public string Name { get; }
    public Folder Folder => _folder;
    public IResourceSearchModel Parent { get; [param: AllowNull] init; }

    public void AddChild(IResourceSearchModel child)
    {
        _children.Add(child);
    }

    public void ClearChildren()
    {
        _children.Clear();
    }

    public IReadOnlyCollection<IResourceSearchModel> GetChildren(bool refresh = false)
    {
        if (_children == null || refresh)
        {
            // A null Folder or Resources yields an empty list. Folder already turns null resources
            // into an empty array.
            _children = Folder?.Resources?.Select(r => new ResourceSearchModel(r, this)).ToList<IResourceSearchModel>() ??
                        new List<IResourceSearchModel>();
        }

        return _children;
    }

    public void RemoveChild(IResourceSearchModel child)
    {
        _children.Remove(child);
    }

    public void SyncItem(IResourceSearchModel otherItem)
    {
    }
}
