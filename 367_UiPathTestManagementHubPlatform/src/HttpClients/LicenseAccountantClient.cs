using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Platform.Abstractions.Clients;
using UiPath.TestManagementHub.Platform.Abstractions.DTOs.LicenseAccountant;
using UiPath.TestManagementHub.WebApiCommon;

namespace UiPath.TestManagementHub.Platform.HttpClients;

/// <summary>
/// Starts and ends a user's licensed session at the license accountant; its address is the
/// configured AccountantUrl with the account id in its placeholder, followed by the session id.
/// </summary>
public class LicenseAccountantClient : BaseTypedClient<LicenseAccountantClient>, ILicenseAccountantClient
{
    public static readonly string Name = nameof(LicenseAccountantClient);

    private readonly PlatformConfiguration _platformConfig;

    public LicenseAccountantClient(HttpClient httpClient, ILogger<LicenseAccountantClient> logger,
        IOperationContextAccessor operationContextAccessor, IOptions<PlatformConfiguration> platformConfig)
        : base(httpClient, logger, operationContextAccessor)
    {
        _platformConfig = platformConfig.Value;
    }

    public Task<UserLicenseResponseDto> StartUserSessionAsync(Guid accountId, Guid sessionId, IEnumerable<string> licenseUnits) =>
        PostAsync<UserLicenseResponseDto>(SessionUrl(accountId, sessionId),
            new RequestedLicenseUnitsDto { LicenseUnits = licenseUnits?.ToList() });

    public async Task EndUserSessionAsync(Guid accountId, Guid sessionId) =>
        await DeleteAsync(SessionUrl(accountId, sessionId));

    private string SessionUrl(Guid accountId, Guid sessionId) =>
        $"{string.Format(_platformConfig.AccountantUrl, accountId).TrimEnd('/')}/{sessionId}";
}
