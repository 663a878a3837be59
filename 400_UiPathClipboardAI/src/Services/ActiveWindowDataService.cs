using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.API.Enums;
using UiPath.UIAutomationNext.Contracts;

namespace UiPath.ClipboardAI.Services;

/// <summary>
/// The active window of a node: the node itself, as an element, in the application of its top window; nothing for
/// a node that is no longer valid.
/// </summary>
internal class ActiveWindowDataService : IActiveWindowDataService
{
    private readonly IDriverService _driverService;

    public ActiveWindowDataService(IDriverService driverService)
    {
        _driverService = driverService;
    }

    public Task<ActiveWindowData?> GetActiveWindowDataAsync(IUiNodeX node, CancellationToken token)
    {
        if (node == null || !_driverService.IsValid(node))
        {
            return Task.FromResult<ActiveWindowData?>(null);
        }

        return Task.FromResult<ActiveWindowData?>(new ActiveWindowData
        {
            Node = node,
            ApplicationNode = _driverService.GetTopParent(node) ?? node,
            SingleInputType = SingleInputType.Element
        });
    }
}
