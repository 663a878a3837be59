/*
 * Root node of the resource search tree, labelled "Solution Resources", built over a fixed array
 * of resources. Children start empty and change only through AddChild, RemoveChild and
 * ClearChildren. GetChildren with refresh replaces them with one ResourceSearchModel leaf per
 * resource, each parented to this node.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using UiPath.Studio.Plugin.Workflow.Solutions;

namespace UiPath.Studio.Plugin.Workflow.Presentation.SolutionResource;

internal sealed class RootSolutionSearchModel : IResourceSearchModel
{
    private readonly Resource[] _resources;

    private List<IResourceSearchModel> _children;

    public RootSolutionSearchModel(Resource[] resources, IResourceSearchModel parent)
    {
        _resources = resources;
        _children = new List<IResourceSearchModel>();
        Name = "Solution Resources";
        Parent = parent;
    }

    public string Name { get; }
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
            // Select throws on a null array, so the resources must be non-null whenever refresh is
            // true.
            _children = _resources.Select((r) => new ResourceSearchModel(r, this)).ToList<IResourceSearchModel>();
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
