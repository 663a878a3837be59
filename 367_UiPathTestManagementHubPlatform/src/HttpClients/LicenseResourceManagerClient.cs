using System;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Platform.Abstractions.Clients;
using UiPath.TestManagementHub.Platform.Abstractions.DTOs.LicenseResourceManager;
using UiPath.TestManagementHub.WebApiCommon;

namespace UiPath.TestManagementHub.Platform.HttpClients;

/// <summary>
/// Reads an account's user-licensing status from the license resource manager; its address is
/// the configured ResourceManagerUrl with the account id in its placeholder.
/// </summary>
public class LicenseResourceManagerClient : BaseTypedClient<LicenseResourceManagerClient>, ILicenseResourceManagerClient
{
    public static readonly string Name = nameof(LicenseResourceManagerClient);

    private readonly PlatformConfiguration _platformConfig;

    public LicenseResourceManagerClient(HttpClient httpClient, ILogger<LicenseResourceManagerClient> logger,
        IOperationContextAccessor operationContextAccessor, IOptions<PlatformConfiguration> platformConfig)
        : base(httpClient, logger, operationContextAccessor)
    {
        _platformConfig = platformConfig.Value;
    }

    public Task<UserLicensingStatusDto> GetUserLicensingStatusAsync(Guid accountId) =>
        GetAsync<UserLicensingStatusDto>(string.Format(_platformConfig.ResourceManagerUrl, accountId));
}
