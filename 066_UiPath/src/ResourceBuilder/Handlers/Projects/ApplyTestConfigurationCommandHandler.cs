/*
 * Builds one patch request that applies a solution's resource overwrites in Orchestrator for
 * testing, and sends it. The handler loads the solution and fetches its overwrites, which are
 * keyed by solution resource key. It then collects the target keys of processes whose overwrite is
 * an install. If there are none, it stops without contacting Orchestrator. Otherwise, each
 * overwrite whose resource has a known binding type becomes a DTO with type-specific properties,
 * and a client failure or patch error is logged and then thrown.
 */
using System.Net.Http.Json;
using Microsoft.Extensions.Logging;
using UiPath.ResourceBuilder.Clients.AutomationSolutions;
using UiPath.ResourceBuilder.Clients.OrchestratorClient;
using UiPath.ResourceBuilder.Clients.OrchestratorClient.Models;
using UiPath.ResourceBuilder.Exceptions;
using UiPath.ResourceBuilder.Handlers.Overwrites.Models;
using UiPath.ResourceBuilder.Models.Bindings;
using UiPath.ResourceBuilder.Models.Enums;
using UiPath.ResourceBuilder.Models.FileDefinitions;
using UiPath.ResourceBuilder.Services;
using UiPath.Solutions.Core.Abstractions.Bindings;
using UiPath.Solutions.Core.Abstractions.Mediator;
using Overwrite = UiPath.ResourceBuilder.Handlers.Overwrites.Models.Overwrite;
using OverwriteType = UiPath.ResourceBuilder.Handlers.Overwrites.Models.OverwriteType;

namespace UiPath.ResourceBuilder.Handlers.Projects;

internal record ApplyTestConfigurationCommand(ISolutionContext Context) : ICommand;

internal class ApplyTestConfigurationCommandHandler : ICommandHandler<ApplyTestConfigurationCommand>
{
    private readonly IOrchestratorClientFactory _orchestratorClientFactory;
    private readonly IResourceOverwritesService _resourceOverwritesService;
    private readonly ILogger<ApplyTestConfigurationCommandHandler> _logger;

    public ApplyTestConfigurationCommandHandler(
        IOrchestratorClientFactory orchestratorClientFactory,
        IResourceOverwritesService resourceOverwritesService,
        ILogger<ApplyTestConfigurationCommandHandler> logger)
    {
        _orchestratorClientFactory = orchestratorClientFactory;
        _resourceOverwritesService = resourceOverwritesService;
        _logger = logger;
    }

    public async Task HandleAsync(ApplyTestConfigurationCommand command, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Applying test configuration for solution {solution}", command.Context);

        var solution = await command.Context.LoadAsync(cancellationToken);

        var overwritesDict = await _resourceOverwritesService.GetResourceOverwritesAsync(command.Context, cancellationToken);


        // Only process resources, matched by kind case-insensitively, that carry an Install
        // overwrite are included. The overwrite's ResourceKey is parsed with Guid.Parse, so a
        // non-Guid value throws FormatException here.
        List<Guid> processKeys = solution.Resources
            .Where(x => string.Equals(x.Kind, WellKnownKinds.Process.ToString(), StringComparison.OrdinalIgnoreCase))
            .Where(x => overwritesDict.TryGetValue(x.Key, out var overwrite) && overwrite.Type == OverwriteType.Install)
            .Select(x => Guid.Parse(overwritesDict[x.Key].ResourceKey)) // MUST be a guid
            .ToList();

        // Without an installed process there is nothing to target, so no client is created and no
        // request is sent.
        if (processKeys.Count == 0)
        {
            return;
        }

        // Overwrites whose key matches no solution resource are dropped. So are those whose
        // binding type is Unknown, and that check compares strings because ResourceType holds the
        // enum's ToString form.
        var overwrites = overwritesDict
            .Select(x => new
            {
                SolutionResource = solution.GetResourceOrDefault(x.Key),
                Overwrite = x.Value
            })
            .Where(x => x.SolutionResource is not null)
            .Select(x =>
            {
                var bindingsType = SolutionToBindingMapper.GetBindingType(x.SolutionResource!.Kind, x.SolutionResource.Type);

                var properties = GetOverwriteProperties(x.SolutionResource!, x.Overwrite);

                // ResourceKey stays the solution resource's key, while EntityId carries the
                // overwrite's own ResourceKey.
                return new ExtendedResourceOverwriteDto
                {
                    ResourceType = bindingsType.ToString(),
                    ResourceKey = x.SolutionResource!.Key,
                    ResourceName = x.SolutionResource.Name,
                    Properties2 = properties,
                    EntityId = x.Overwrite.ResourceKey
                };
            })
            .Where(x => x.ResourceType != BindingsResourceType.Unknown.ToString())
            .ToList();

        var patchOverwritesRequest = new PatchResourceOverwritesRequest
        {
            ProcessKeys = processKeys,
            Overwrites = overwrites
        };


        // A null client is treated as fatal: it is logged and turned into
        // InvalidOperationException.
        var client = await _orchestratorClientFactory.GetClientAsync(cancellationToken);
        if (client is null)
        {
            _logger.LogError("Failed to create Orchestrator client when applying test configuration for solution {solution}", command.Context);
            throw new InvalidOperationException("Failed to create Orchestrator client");
        }

        try
        {
            // Any failure is logged with the solution context and then rethrown with a bare throw,
            // which keeps the original stack trace.
            await client.PatchResourceOverwritesAsync(patchOverwritesRequest, cancellationToken);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to apply test configuration for solution {solution}", command.Context);
            throw;
        }
    }

    /// <summary>
    /// Derives the binding type again from Kind and Type and picks the name/value pairs from it. A
    /// Connection gives ConnectionId, folderKey and ConnectionName. An EventTrigger gives only
    /// ConnectionId and folderKey. Every other type gives name and folderPath.
    /// </summary>
    private static List<NameValueDto> GetOverwriteProperties(ResourceDefinition resource, Overwrite overwrite)
    {
        var bindingsType = SolutionToBindingMapper.GetBindingType(resource.Kind, resource.Type);
        List<NameValueDto> properties = [];
        if (bindingsType is BindingsResourceType.Connection or BindingsResourceType.EventTrigger)
        {
            properties.Add(new NameValueDto
            {
                Name = "ConnectionId",
                Value = overwrite.ResourceKey
            });
            // The value is null when the overwrite has no FolderKey, because the null-conditional
            // ToString yields null.
            properties.Add(new NameValueDto
            {
                Name = "folderKey",
                Value = overwrite.FolderKey?.ToString()
            });

            if (bindingsType is BindingsResourceType.Connection)
            {
                properties.Add(new NameValueDto
                {
                    Name = "ConnectionName",
                    Value = overwrite.ResourceName
                });
            }
        }
        else
        {
            properties.Add(new NameValueDto
            {
                Name = "name",
                Value = overwrite.ResourceName
            });
            properties.Add(new NameValueDto
            {
                Name = "folderPath",
                Value = overwrite.FolderFullyQualifiedName
            });
        }

        return properties;
    }
}
