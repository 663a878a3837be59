/*
 * Leaf node of the resource search tree that wraps one Resource and takes its name. GetChildren
 * always returns an empty array, and the add, remove, clear and sync methods do nothing, so this
 * node never has children.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UiPath.Studio.Plugin.Workflow.Solutions;

namespace UiPath.Studio.Plugin.Workflow.Presentation.SolutionResource;

public sealed class ResourceSearchModel : IResourceSearchModel
{
    public ResourceSearchModel(Resource resource, IResourceSearchModel parent)
    {
        Name = resource.Name;
        Resource = resource;
        Parent = parent;
    }

    public string Name { get; }
    public Resource Resource { get; }
    /// <summary>
    /// Accepts null for a node without a parent.
    /// </summary>
    public IResourceSearchModel Parent { get; [param: AllowNull] init; }
    
    public IReadOnlyCollection<IResourceSearchModel> GetChildren(bool refresh = false)
    {
        return Array.Empty<IResourceSearchModel>();
    }

    public void AddChild(IResourceSearchModel child)
    {
    }

    public void ClearChildren()
    {
    }

    public void RemoveChild(IResourceSearchModel child)
    {
    }

    public void SyncItem(IResourceSearchModel otherItem)
    {
    }
}
