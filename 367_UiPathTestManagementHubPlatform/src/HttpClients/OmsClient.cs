using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Platform.Abstractions.Clients;
using UiPath.TestManagementHub.Platform.Abstractions.DTOs.Oms;
using UiPath.TestManagementHub.WebApiCommon;

namespace UiPath.TestManagementHub.Platform.HttpClients;

/// <summary>
/// Typed HTTP client that posts the organization-management status to the callback URL supplied
/// by the caller.
/// </summary>
public class OmsClient : BaseTypedClient<OmsClient>, IOmsClient
{
    public static readonly string Name = nameof(OmsClient);

    public OmsClient(HttpClient httpClient, ILogger<OmsClient> logger, IOperationContextAccessor operationContextAccessor)
        : base(httpClient, logger, operationContextAccessor)
    {
    }

    public async Task ExecuteCallbackAsync(string callbackUrl, OmsRequestDto omsRequestDto) =>
        await PostAsync(callbackUrl, omsRequestDto);
}
