/*
 * Reads and creates API resources on the identity server. Each call is one REST request sent
 * through the shared IdentityServerRequestHandler, which turns error statuses into exceptions.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using RestSharp;
using UiPath.TestManager.Provisioner.IdentityServer.Api.Dto;

namespace UiPath.TestManager.Provisioner.IdentityServer.Api;

public class ApiResourceService
{
    private readonly IdentityServerRequestHandler _identityServerRequestHandler;

    public ApiResourceService(IdentityServerRequestHandler identityServerRequestHandler)
    {
        _identityServerRequestHandler = identityServerRequestHandler;
    }

    public async Task<List<ApiResource>> GetApiResources(CancellationToken cancellationToken = default)
    {
        // Returns the full list from a single GET, with no paging.
        return await _identityServerRequestHandler.GetResponse<List<ApiResource>>("api/ApiResource", Method.GET, cancellationToken);
    }

    public async Task<ApiResource> GetApiResourceByName(string apiResourceName, CancellationToken cancellationToken = default)
    {
        // The name is inserted as-is as the last path segment, e.g. "tm" becomes
        // "api/ApiResource/tm".
        return await _identityServerRequestHandler.GetResponse<ApiResource>($"api/ApiResource/{apiResourceName}", Method.GET, cancellationToken);
    }

    public async Task<EmptyResponse> CreateApiResource(CreateApiResourceCommand createApiResourceCommand, CancellationToken cancellationToken = default)
    {
        // Posts the command as a JSON body. Success carries no data back.
        return await _identityServerRequestHandler.GetResponse<EmptyResponse>("api/ApiResource", Method.POST, createApiResourceCommand, cancellationToken);
    }
}
