using UiPath.ResourceBuilder.Models.Request;
using UiPath.Solutions.Core.Abstractions.Mediator;
using UiPath.Solutions.Core.Abstractions;

namespace UiPath.ResourceBuilder.Handlers.Resources
{
    /// <summary>
    /// Command for update resource
    /// </summary>
    /// <param name="Context">The solution context</param>
    /// <param name="ProjectKey">The resource key</param>
    /// <param name="Kind">The resource kind</param>
    /// <param name="ResourceUpdateModel">The resource update model</param>
    public record UpdateResourceCommand(ISolutionContext Context, Guid ProjectKey, string Kind, ResourceUpdateModel ResourceUpdateModel) : ICommand;
}
