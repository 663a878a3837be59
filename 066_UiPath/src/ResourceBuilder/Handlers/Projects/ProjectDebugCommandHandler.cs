/*
 * Starts a remote debug session for a solution project by sending two serialized documents to the
 * automation solutions client proxy. The handler loads the solution, requires a tenant key and
 * fetches that tenant's resource overwrites. Unless a package version key marks cross-project
 * debug, it drops artefact resources from the loaded definition. It then replaces secret-backed
 * spec values with values from the secrets provider, serializes the solution and a single-tenant
 * overwrite document into file parameters, and passes both with the command's fields to the proxy.
 * Proxy failures are logged and rethrown unchanged.
 */
using System.Threading;
using Microsoft.Extensions.Logging;
using UiPath.ResourceBuilder.Clients.AutomationSolutions;
using UiPath.ResourceBuilder.ExternalProviders;
using UiPath.ResourceBuilder.Handlers.Overwrites.Models;
using UiPath.ResourceBuilder.Models.FileDefinitions;
using UiPath.ResourceBuilder.Services;
using UiPath.ResourceBuilder.Services.Metadata;
using UiPath.Solutions.Core.Abstractions.Mediator;
using ResourceOverwrite = UiPath.ResourceBuilder.Handlers.Overwrites.Models.ResourceOverwrite;

namespace UiPath.ResourceBuilder.Handlers.Projects;

public class ProjectDebugCommandHandler(
    IAutomationSolutionsClientProxy automationSolutionsClientProxy,
    IResourceOverwritesService resourceOverwritesService,
    IResourceBuilderAccessProvider resourceBuilderAccessProvider,
    IMetadataReader metadataReader,
    ISecretsProvider secretsProvider,
    IStreamSerializer streamSerializer,
    ILogger<ProjectDebugCommandHandler> logger) : ICommandHandler<ProjectDebugCommand, ProjectDebugResult>
{
    public async Task<ProjectDebugResult> HandleAsync(ProjectDebugCommand command, CancellationToken cancellationToken = default)
    {
        logger.LogInformation("Debugging project from solution {solution}", command.Context);

        // The loaded definition is mutated below by filtering and secret substitution before
        // serialization; this handler never saves it back through the context.
        SolutionDefinition solution = await command.Context.LoadAsync(cancellationToken);
        Guid? tenantKey = await resourceBuilderAccessProvider.GetTenantKeyAsync(cancellationToken);
        // Without a tenant key neither the overwrite document nor the proxy call can be built, so
        // the handler fails before any serialization.
        if (!tenantKey.HasValue)
        {
            logger.LogError("Tenant key not found while debugging project from solution {solution}", command.Context);
            throw new InvalidOperationException("Tenant key must be set.");
        }
        List<ResourceOverwrite> resourceOverwrites = await resourceOverwritesService.GetTenantResourceOverwritesAsync(command.Context, cancellationToken);
        // Cross-project debug keeps artefact resources; a plain project debug sends only resources
        // whose IsArtefactResource flag is false.
        if (!command.CrossProjectDebug) 
        {
            solution.Resources = FilterOutArtefactResources(solution.Resources);
        }
        // Secrets are resolved after filtering, so lookups are made only for resources that will
        // be sent.
        var solutionDefinition = await SetSecretValuesAsync(solution, cancellationToken);
        using DisposableFileParameter resourcesConfigurationParam = await ToFileParameter(solutionDefinition, cancellationToken);
        using DisposableFileParameter userDebugOverwritesParam = await ToFileParameter(new UserResourceOverwrites
        {
            DocVersion = "1.0.0",
            Tenants =
            [
                new TenantResourceOverwrites
                {
                    // The overwrite document holds exactly one tenant entry, keyed by the tenant
                    // key checked above, with every overwrite fetched for that tenant.
                    TenantKey = tenantKey.Value,
                    Resources = resourceOverwrites
                }
            ]
        }, cancellationToken);

        // Both file parameters are using declarations, so their streams stay open through the
        // awaited proxy call and are disposed when the method exits, on success or failure.
        try
        {
            return await automationSolutionsClientProxy.SolutionProjectsDebugSolutionAsync(
                tenantKey: tenantKey.Value,
                context: command.Context,
                installationFolderKey: command.InstallationFolderKey,
                solutionRootFolderName: command.SolutionRootFolderName,
                debugSessionId: command.DebugSessionId,
                packageVersionKey: command.PackageVersionKey,
                forceProvisioning: command.ForceProvisioning,
                resourcesConfiguration: resourcesConfigurationParam,
                userDebugOverwrites: userDebugOverwritesParam,
                cancellationToken: cancellationToken);
        }
        catch (Exception exception)
        {
            logger.LogError(exception, "Failed to debug project from solution {solution}", command.Context);
            // A bare throw keeps the original exception and stack trace for callers.
            throw;
        }
    }

    /// <summary>
    /// Copies into a new set only the resources not flagged as artefacts; the input set is not
    /// changed, and an empty input yields an empty set.
    /// </summary>
    private static HashSet<ResourceDefinition> FilterOutArtefactResources(HashSet<UiPath.ResourceBuilder.Models.FileDefinitions.ResourceDefinition> resources)
    {
        HashSet<ResourceDefinition> projectResources = [];
        foreach (var resource in resources.Where(r => !r.IsArtefactResource))
        {
            projectResources.Add(resource);
        }
        return projectResources;
    }

    /// <summary>
    /// Serializes any value to a stream and wraps it, passing null for the wrapper's other two
    /// constructor arguments; the caller owns disposal of the result.
    /// </summary>
    private async Task<DisposableFileParameter> ToFileParameter<T>(T parameter, CancellationToken cancellationToken)
    {
        var stream = await streamSerializer.SerializeAsync(parameter, cancellationToken);
        return new DisposableFileParameter(stream, null, null);
    }

    /// <summary>
    /// Resolves secrets in place on every resource and returns the same solution instance.
    /// </summary>
    private async Task<SolutionDefinition> SetSecretValuesAsync(UiPath.ResourceBuilder.Models.FileDefinitions.SolutionDefinition solution, CancellationToken cancellationToken)
    {
        foreach (var resourceDefinition in solution.Resources)
        {
            await SetSecretValuesAsync(resourceDefinition, cancellationToken);
        }
        return solution;
    }

    /// <summary>
    /// Loads property metadata for the resource's identifier, then replaces each secret-marked spec
    /// entry with the secret fetched from the provider.
    /// </summary>
    private async Task<ResourceDefinition> SetSecretValuesAsync(ResourceDefinition resourceDefinition, CancellationToken cancellationToken)
    {
        var resourceIdentifier = resourceDefinition.ToResourceIdentifier(false, false);
        Dictionary<string, UiPath.Solutions.Core.Abstractions.ResourcePropertyMetadata> propertiesMetadata = await metadataReader.GetPropertyMetadataAsDictionaryAsync(resourceIdentifier, cancellationToken);

        foreach (KeyValuePair<string, object?> definitionSpec in resourceDefinition.Spec)
        {
            var key = definitionSpec.Key;
            // Keys without metadata, or with non-secret metadata, are left untouched.
            if (propertiesMetadata.TryGetValue(key, out var propertyMetadata) && propertyMetadata.IsSecretProperty)
            {
                // The id may come from a different spec key than the one overwritten: if metadata
                // for key A names property B, the value under B is the secret id and the fetched
                // secret replaces A's value.
                resourceDefinition.Spec.TryGetValue(propertyMetadata.Property, out var secretId);
                var secretIdString = secretId?.ToString();
                // A missing, null or empty secret id leaves the spec value as it was and makes no
                // provider call.
                if (!string.IsNullOrEmpty(secretIdString))
                {
                    resourceDefinition.Spec[key] = await secretsProvider.GetSecretAsync(secretIdString, cancellationToken);
                }
            }
        }
        return resourceDefinition;
    }
}
