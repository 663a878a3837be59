using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Contracts;

namespace UiPath.Semantic.Activities.Services;

/// <summary>
/// A copy of the group parent's node clipped to the group's area, so the parent's own node stays as it was.
/// </summary>
internal class SemanticGroupHighlightService : ISemanticGroupHighlightService
{
    private readonly IDriverService _driverService;

    public SemanticGroupHighlightService(IDriverService driverService)
    {
        _driverService = driverService;
    }

    public Task<SemanticGroupHighlight> GetHighlightAsync(SemanticGroupInfo groupInfo)
    {
        var node = _driverService.Clone(groupInfo.Parent.Node);
        if (node != null)
        {
            _driverService.SetClippingRegion(node, groupInfo.Area);
        }

        return Task.FromResult(new SemanticGroupHighlight { Node = node });
    }
}
