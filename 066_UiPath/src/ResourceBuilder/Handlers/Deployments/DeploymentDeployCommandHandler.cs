/*
 * Starts a deployment of a package version through the automation solutions proxy. It does this on
 * behalf of the user in the command's authentication info, and carries the tenant's reference
 * overwrites with it. The overwrites are fetched, filtered and converted into ResourceOverwrite
 * entries before the proxy call, all inside one authentication scope. A failure from the proxy is
 * logged with tenant and organization keys and rethrown unchanged.
 */
using Microsoft.Extensions.Logging;
using UiPath.ResourceBuilder.Clients.AutomationSolutions;
using UiPath.ResourceBuilder.Handlers.Overwrites.Models;
using UiPath.ResourceBuilder.Services;
using UiPath.Solutions.Core.Abstractions.Mediator;
using ResourceOverwrite = UiPath.ResourceBuilder.Handlers.Overwrites.Models.ResourceOverwrite;
using Overwrite = UiPath.ResourceBuilder.Handlers.Overwrites.Models.Overwrite;
using OverwriteType = UiPath.ResourceBuilder.Handlers.Overwrites.Models.OverwriteType;

namespace UiPath.ResourceBuilder.Handlers.Deployments;

public class DeploymentDeployCommandHandler(
    IAutomationSolutionsClientProxy automationSolutionsClientProxy,
    IResourceOverwritesService resourceOverwritesService,
    IResourceBuilderAccessProvider builderAccessProvider,
    ILogger<DeploymentDeployCommandHandler> logger)
    : ICommandHandler<DeploymentDeployCommand, DeploymentResultDto>
{
    public async Task<DeploymentResultDto> HandleAsync(DeploymentDeployCommand command, CancellationToken cancellationToken = default)
    {
        logger.LogInformation("Starting deployment for package version {packageVersionKey} user {userKey} tenant {tenantKey} organization {orgKey}", command.PackageVersionKey,
            command.AuthenticationInfo.UserId, command.AuthenticationInfo.TenantKey, command.AuthenticationInfo.OrganizationKey);

        // The scope is disposed when the method returns or throws, so both the overwrite lookup
        // and the deploy call run under the command's authentication.
        using var _ = builderAccessProvider.UsingScopedAuthenticationInfo(command.AuthenticationInfo);

        // Only Reference overwrites are fetched, and entries whose Overwrite is null are dropped,
        // so the deployment receives only resources that actually have one set.
        var userResourceOverwrites = (await resourceOverwritesService
                .GetTenantResourceOverwritesDictionaryAsync(command.Context, OverwriteType.Reference, cancellationToken))
            .Where(x => x.Value.Overwrite != null)
            .ToDictionary(
                x => x.Key,
                x => x.Value.Overwrite!);

        logger.LogInformation("Found {userResourceOverwrites} for deployment.", userResourceOverwrites.Count);

        try
        {
            DeploymentResultDto? deploymentResult = await automationSolutionsClientProxy.DeploymentDeployAsync(
                command.PackageVersionKey,
                command.InstallationFolderKey,
                command.FolderFQN,
                new List<ResourceOverwrite>(userResourceOverwrites.Select(x => new ResourceOverwrite { SolutionResourceKey = x.Key, Overwrite = x.Value })),
                cancellationToken);

            logger.LogInformation("Successfully started deployment for package version {packageVersionKey}. Deployment name: {deploymentName}", command.PackageVersionKey,
                deploymentResult.DeploymentName);

            return deploymentResult;
        }
        catch (Exception e)
        {
            logger.LogError(e, "Failed to deploy package version {packageVersionKey} to tenant {tenantKey} organization {orgKey}", command.PackageVersionKey,
                command.AuthenticationInfo.TenantKey, command.AuthenticationInfo.OrganizationKey);
            // A bare throw keeps the original exception and stack trace for the caller.
            throw;
        }
    }
}
