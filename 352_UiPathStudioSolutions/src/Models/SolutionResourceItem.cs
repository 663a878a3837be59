using UiPath.Studio.App.Desktop.ProjectItems;
using UiPath.Studio.Contracts.Desktop.Solutions;

namespace UiPath.Studio.Solutions.Models;

/// <summary>
/// A resource of the solution as a node of the solution explorer; it has no children and no path.
/// </summary>
internal abstract class SolutionResourceItem : ProjectItemBase
{
    protected readonly SolutionResource _solutionResource;

    protected SolutionResourceItem(SolutionResource solutionResource)
        : base(null)
    {
        _solutionResource = solutionResource;
        Name = solutionResource.Name;
        Location = string.Empty;
    }

    public abstract string DisplayName { get; }

    public abstract ResourceNodeKind Kind { get; }

    public override string ProjectItemId => _solutionResource.Id;
}
