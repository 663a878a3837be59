/*
 * Asks the identity server to generate an anti-forgery token through the shared request handler.
 */
using System.Threading;
using System.Threading.Tasks;
using RestSharp;
using UiPath.TestManager.Provisioner.IdentityServer.Api.Dto;

namespace UiPath.TestManager.Provisioner.IdentityServer.Api;

public class AntiForgeryService
{
    private readonly IdentityServerRequestHandler _identityServerRequestHandler;

    public AntiForgeryService(IdentityServerRequestHandler identityServerRequestHandler)
    {
        _identityServerRequestHandler = identityServerRequestHandler;
    }
       
    public async Task<EmptyResponse> Generate(CancellationToken cancellationToken = default)
    {
        // Sends a GET with no body. The result carries no data, so success shows only as the
        // absence of an exception.
        return await _identityServerRequestHandler.GetResponse<EmptyResponse>("api/AntiForgery/generate", Method.GET, cancellationToken);
    }
}
