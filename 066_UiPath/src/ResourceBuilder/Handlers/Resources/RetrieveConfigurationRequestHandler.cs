/*
 * Resolves the configuration for one resource reference, using the solution's own definition when
 * present and otherwise exporting the resource from the first-party service that owns it. Either
 * way, a resource definition is sent as a GetMappedResourceConfigurationRequest through the
 * service provider, so both paths produce the configuration the same way. Failures to resolve the
 * service, to export the resource or to find it in the export are logged and thrown as bad-request
 * or not-found exceptions.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using UiPath.ResourceBuilder.Clients.FirstPartyService;
using UiPath.ResourceBuilder.Exceptions;
using UiPath.ResourceBuilder.Extensions;
using UiPath.ResourceBuilder.Localization;
using UiPath.ResourceBuilder.Models.FileDefinitions;
using UiPath.ResourceBuilder.Models.Helpers;
using UiPath.ResourceBuilder.Models.Helpers.Extensions;
using UiPath.ResourceBuilder.Models.Request;
using UiPath.ResourceBuilder.Models.Response;
using UiPath.ResourceBuilder.Services.Metadata;
using UiPath.Solutions.Core.Abstractions.Mediator;

namespace UiPath.ResourceBuilder.Handlers.Resources;

/// <summary>
/// Pairs the solution context with the reference, identified by key, kind and type, whose
/// configuration is wanted.
/// </summary>
public record RetrieveConfigurationRequest(ISolutionContext Context, ResourceReferenceModel ResourceReference) : IRequest<ResourceConfiguration>;

public class RetrieveConfigurationRequestHandler : IRequestHandler<RetrieveConfigurationRequest, ResourceConfiguration>
{
    private readonly IMetadataReader _metadataReader;
    private readonly IFirstPartyServiceClientProxy _firstPartyReader;
    private readonly IServiceProvider _serviceProvider;
    private readonly ILogger<RetrieveConfigurationRequestHandler> _logger;

    public RetrieveConfigurationRequestHandler(IMetadataReader metadataReader,
        IFirstPartyServiceClientProxy fpsClientProxy,
        IServiceProvider serviceProvider,
        ILogger<RetrieveConfigurationRequestHandler> logger)
    {
        _metadataReader = metadataReader;
        _firstPartyReader = fpsClientProxy;
        _serviceProvider = serviceProvider;
        _logger = logger;
    }

    public async Task<ResourceConfiguration> HandleAsync(RetrieveConfigurationRequest request, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Retrieving resource configuration for resource {resourceKey} of kind {kind} from solution {solutionKey}", request.ResourceReference.Key, request.ResourceReference.Kind, request.Context);
        var solution = await request.Context.LoadAsync(cancellationToken);
        // A resource already present in the solution, matched by key, is mapped directly and no
        // remote call is made.
        if (solution.TryGetResource(request.ResourceReference.Key, out var resourceDefinition))
        {
            return await _serviceProvider.SendRequestAsync<GetMappedResourceConfigurationRequest, ResourceConfiguration>(
                new GetMappedResourceConfigurationRequest(request.Context, resourceDefinition), cancellationToken);
        }

        // Kind and type determine the owning service through metadata, and an unknown combination
        // yields null and a bad-request error with code 2014.
        var serviceName = await _metadataReader.GetServiceNameAsync(request.ResourceReference.Kind, request.ResourceReference.Type, cancellationToken);
        if (serviceName == null)
        {
            _logger.LogError("Resource kind {kind} or type {type} are invalid solution resource metadata identifiers", request.ResourceReference.Kind, request.ResourceReference.Type);
            throw new BadRequestException("2014", LocalizableMessage.CreateString("InvalidResourceMetadataIdentifier"));
        }

        var projectResourceIdentifier = request.ResourceReference.ToProjectResourceIdentifier(serviceName);
        // A null export and an export lacking the requested key both throw the same not-found
        // error, code 3002, and differ only in the log message.
        var fpsExportResult = await _firstPartyReader.ExportResourcesAsync(projectResourceIdentifier, cancellationToken);
        if (fpsExportResult == null)
        {
            _logger.LogError("Failed to export resource {resourceReferenceKey} from {serviceName}", request.ResourceReference.Key, serviceName);
            throw new NotFoundException("3002", LocalizableMessage.CreateString("MissingFpsConfiguration", request.ResourceReference.Key, serviceName));
        }

        var targetResource = fpsExportResult.Resources.FirstOrDefault(x => x.Key == request.ResourceReference.Key);
        if (targetResource == null)
        {
            _logger.LogError("Exported payload from {serviceName} does not include a resource with key {resourceReferenceKey}", serviceName, request.ResourceReference.Key);
            throw new NotFoundException("3002", LocalizableMessage.CreateString("MissingFpsConfiguration", request.ResourceReference.Key, serviceName));
        }

        // The exported resource is converted to the solution's resource definition model so it
        // goes through the same mapping request as the local case.
        var mappedResourceDefinition = Mappings.Mapper.Map(targetResource);
        return await _serviceProvider.SendRequestAsync<GetMappedResourceConfigurationRequest, ResourceConfiguration>(
            new GetMappedResourceConfigurationRequest(request.Context, mappedResourceDefinition), cancellationToken);
    }
}
