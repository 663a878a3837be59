/*
 * Presents a solution resource as an asset node. The display name is the resource's Name, and the
 * kind is always Asset, whatever the wrapped resource contains.
 */
using UiPath.Studio.Contracts.Desktop.Solutions;

namespace UiPath.Studio.Solutions.Models;

internal class SolutionAssetItem : SolutionResourceItem
{
    public SolutionAssetItem(SolutionResource solutionResource)
        : base(solutionResource)
    {
    }

    public override string DisplayName => _solutionResource.Name;
    public override ResourceNodeKind Kind => ResourceNodeKind.Asset;
}
