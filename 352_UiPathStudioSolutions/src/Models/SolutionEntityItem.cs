/*
 * Presents a solution resource as an entity node. The display name is the resource's Name, and the
 * kind is always Entity, whatever the wrapped resource contains.
 */
using UiPath.Studio.Contracts.Desktop.Solutions;

namespace UiPath.Studio.Solutions.Models;

internal class SolutionEntityItem : SolutionResourceItem
{
    public SolutionEntityItem(SolutionResource solutionResource)
        : base(solutionResource)
    {
    }

    public override string DisplayName => _solutionResource.Name;
    public override ResourceNodeKind Kind => ResourceNodeKind.Entity;
}
