/*
 * Presents a solution resource as a connection node. The display name is the resource's Name, and
 * the kind is always Connection, whatever the wrapped resource contains.
 */
using UiPath.Studio.Contracts.Desktop.Solutions;

namespace UiPath.Studio.Solutions.Models;

internal class SolutionConnectionItem : SolutionResourceItem
{
    public SolutionConnectionItem(SolutionResource solutionResource)
        : base(solutionResource)
    {
    }

    public override string DisplayName => _solutionResource.Name;
    public override ResourceNodeKind Kind => ResourceNodeKind.Connection;
}
