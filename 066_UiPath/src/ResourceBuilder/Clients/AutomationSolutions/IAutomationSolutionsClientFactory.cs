/*
 * Declares two ways to get an automation solutions client: one built asynchronously from an access
 * provider and an IP-range bypass secret provider, and one without authorization.
 */
using UiPath.ResourceBuilder.ExternalProviders;
using UiPath.ResourceBuilder.Services;

namespace UiPath.ResourceBuilder.Clients.AutomationSolutions;

public interface IAutomationSolutionsClientFactory
{
    Task<IAutomationSolutionsClient> GetClient(
        IResourceBuilderAccessProvider resourceBuilderAccessProvider,
        IIpRangeBypassSecretProvider ipRangeBypassSecretProvider,
        CancellationToken cancellationToken);

    IAutomationSolutionsClient GetNotAuthorizedClient();
}
