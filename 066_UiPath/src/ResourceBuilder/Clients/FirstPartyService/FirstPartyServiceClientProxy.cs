using Microsoft.Extensions.Logging;
using UiPath.ResourceBuilder.Clients.AutomationSolutions;
using UiPath.ResourceBuilder.Exceptions;
using UiPath.ResourceBuilder.Mappings;
using UiPath.ResourceBuilder.Models;
using UiPath.ResourceBuilder.Models.Internal;
using UiPath.ResourceBuilder.Models.Response;
using UiPath.ResourceBuilder.Services;
using UiPath.Solutions.Core.Abstractions.Models;
using UiPath.ResourceBuilder.ExternalProviders;
using System.Net.Http;
using UiPath.Solutions.Core;

namespace UiPath.ResourceBuilder.Clients.FirstPartyService;

public class FirstPartyServiceClientProxy : IFirstPartyServiceClientProxy
{
    private readonly IAutomationSolutionsClientProxy _clientProxy;
    private readonly IResourceBuilderAccessProvider _resourceBuilderAccessProvider;
    private readonly IHttpClientFactory _httpClientFactory;
    private readonly IIpRangeBypassSecretProvider _ipRangeBypassSecretProvider;
    private readonly IJsonSerializerFactory _jsonSerializerFactory;
    private readonly ILogger<FirstPartyServiceClientProxy> _logger;

    public FirstPartyServiceClientProxy(
        IAutomationSolutionsClientProxy clientProxy,
        IResourceBuilderAccessProvider resourceBuilderAccessProvider,
        IHttpClientFactory httpClientFactory,
        IIpRangeBypassSecretProvider ipRangeBypassSecretProvider,
        IJsonSerializerFactory jsonSerializerFactory,
        ILogger<FirstPartyServiceClientProxy> logger)
    {
        _clientProxy = clientProxy;
        _resourceBuilderAccessProvider = resourceBuilderAccessProvider;
        _httpClientFactory = httpClientFactory;
        _ipRangeBypassSecretProvider = ipRangeBypassSecretProvider;
        _jsonSerializerFactory = jsonSerializerFactory;
        _logger = logger;
    }

    public async Task<FpsSolutionResources> ExportResourcesAsync(IEnumerable<ProjectResourceIdentifier> projectResourceIdentifiers, CancellationToken cancellationToken = default)
    {
        //assume project resource identifier will always have the same service name
        var serviceName = projectResourceIdentifiers.FirstOrDefault()?.ServiceName;
        // An empty sequence, or a first identifier without a service name, returns null without
        // calling any service or logging.
        if (serviceName is null)
        {
            return null;
        }

        try
        {
            // A null client means configuration, base URL, tenant or account key was missing; that
            // path returns null rather than throwing.
            var firstPartyServiceClient = await GetUserTokenHttpClientAsync(serviceName, cancellationToken);
            if (firstPartyServiceClient == null)
            {
                return null;
            }
            var fpsResourceIdentifiers = new ResourceIdentifiersOfExportResourceIdentifier
            {
                Resources = [.. projectResourceIdentifiers.Select(x => x.ResourceIdentifier.Map())]
            };

            var exporToken = await firstPartyServiceClient.ExportAsync(fpsResourceIdentifiers, cancellationToken);

            return exporToken.Map();
        }
        catch (TaskCanceledException exception)
        {
            _logger.LogError(exception, BuildServiceExportErrorMessage(serviceName, projectResourceIdentifiers));
            throw new BadRequestException("1005", exception.Message)
            {
                ExceptionData = GetExceptionData(exception, projectResourceIdentifiers)
            };
        }
        catch (DisconnectedException exception)
        {
            const string errorMessage = "Cannot export resources in disconnected mode.";
            _logger.LogError(exception, errorMessage);
            throw;
        }
        catch (Exception exception)
        {
            string generalErrorMessage = BuildServiceExportErrorMessage(serviceName, projectResourceIdentifiers);

            _logger.LogError(exception, generalErrorMessage);
            throw new BadRequestException("0000", generalErrorMessage, exception)
            {
                ExceptionData = GetExceptionData(exception, projectResourceIdentifiers)
            };
        }
    }

    public Task<FpsSolutionResources> ExportResourcesAsync(ProjectResourceIdentifier projectResourceIdentifier, CancellationToken cancellationToken = default)
    {
        return ExportResourcesAsync([projectResourceIdentifier], cancellationToken);
    }

    /// <summary>
    /// Captures the service name and every requested identifier so the caller can report which
    /// resources failed.
    /// </summary>
    private static ResourceExportError? GetExceptionData(Exception ex, IEnumerable<ProjectResourceIdentifier> projectResourceIdentifiers)
    {
        return new ResourceExportError
        {
            ServiceName = projectResourceIdentifiers.FirstOrDefault()?.ServiceName,
            ResourceIdentifiers = [.. projectResourceIdentifiers.Select(x => x.ResourceIdentifier).Cast<BaseResourceIdentifier>()],
            ErrorMessage = ex.Message
        };
    }

    /// <summary>
    /// The identifiers are interpolated with the enumerable's own ToString, not a list of their
    /// values.
    /// </summary>
    private static string BuildServiceExportErrorMessage(string serviceName, IEnumerable<ProjectResourceIdentifier> projectResourceIdentifiers) =>
        $"There was an error while service {serviceName} was exporting resourceIdentifiers={projectResourceIdentifiers}";

    private async Task<IFirstPartyServiceClient?> GetUserTokenHttpClientAsync(string serviceName, CancellationToken cancellationToken = default)
    {
        var fpsConfigurations = await _clientProxy.GetFirstPartyServiceConfigurationAsync(cancellationToken);
        // Service names match case-insensitively, so "Orchestrator" and "orchestrator" find the
        // same configuration.
        var fpsConfiguration = fpsConfigurations.FirstOrDefault(c =>
            string.Equals(c.ServiceName, serviceName, StringComparison.OrdinalIgnoreCase));

        if (fpsConfiguration == null)
        {
            var availableServices = string.Join(", ", fpsConfigurations.Select(c => c.ServiceName));
            _logger.LogError("No First Party Service configuration retrieved for service {serviceName}. " +
                                 "Known services are: {knownServiceNames}", serviceName, availableServices);
            return null;
        }

        // ApiServiceName takes precedence; OmsServiceName is used only when it is null.
        var fpsBaseUrl =
            await _resourceBuilderAccessProvider.GetResourceUrlAsync(fpsConfiguration.ApiServiceName ?? fpsConfiguration.OmsServiceName, cancellationToken);
        if (string.IsNullOrWhiteSpace(fpsBaseUrl))
        {
            _logger.LogInformation("No First Party Service base URL retrieved for service {serviceName}", serviceName);
            return null;
        }

        var tenantIdHeaderValue = await _resourceBuilderAccessProvider.GetTenantKeyAsync(cancellationToken);
        var accountIdHeaderValue = await _resourceBuilderAccessProvider.GetAccountKeyAsync(cancellationToken);

        // Both keys are required for the default headers; either missing ends the export with null
        // and no log.
        if (!tenantIdHeaderValue.HasValue || !accountIdHeaderValue.HasValue)
        {
            return null;
        }

        var ipRangeBypassSecret = await _ipRangeBypassSecretProvider.GetIpRangeBypassSecretAsync(cancellationToken);

        var accessToken = await _resourceBuilderAccessProvider.GetAccessTokenAsync(fpsConfiguration.OpenIdScopes, false, cancellationToken);

        var fpsSolutionsBaseUrl =
            $"{fpsBaseUrl.TrimEnd('/')}/{fpsConfiguration.SolutionsBaseApiRoute.TrimStart('/').TrimEnd('/')}/";

        // Created from the factory per call, so base address and default headers set below affect
        // only this client.
        var httpClient = _httpClientFactory.CreateClient("FirstPartyServiceClient");
        httpClient.BaseAddress = new Uri(fpsSolutionsBaseUrl);
        httpClient
            .AddDefaultHeaders(
                tenantIdHeaderValue.ToString()!,
                accountIdHeaderValue.ToString()!,
                _resourceBuilderAccessProvider.IsGatewayIntegrationEnabled(),
                ipRangeBypassSecret)
            .AddAuthorization(accessToken);

        return new FirstPartyServiceClient(new FirstPartyServiceClientConfig(serviceName, fpsConfiguration.ApiVersion), httpClient, _jsonSerializerFactory.Get());
    }

}

public class FpsSolutionResources
{
    public List<FpsSolutionResourceOfDictionaryOfStringAndObject> Resources { get; set; } = [];
    public List<Solutions.Core.Abstractions.Models.SolutionFile>? Files { get; set; }
}

public class FpsSolutionResourceOfDictionaryOfStringAndObject
{
    public Dictionary<string, object> Spec { get; set; } = [];
    public string ApiVersion { get; set; }
    public string Kind { get; set; }
    public string Key { get; set; }
    public string Type { get; set; }
    public List<Solutions.Core.Abstractions.Models.Dependency> Dependencies { get; set; }
    public List<RuntimeDependency> RuntimeDependencies { get; set; }
    public List<Guid> FolderKeys { get; set; } = [];
}
