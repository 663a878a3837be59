/*
 * Lists, reads, creates and updates identity server clients. Each method sends one REST call
 * through the shared IdentityServerRequestHandler. Create and update send the full client settings
 * from the command as the JSON body.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using RestSharp;
using UiPath.TestManager.Provisioner.IdentityServer.Api.Dto;

namespace UiPath.TestManager.Provisioner.IdentityServer.Api;

public class ClientService
{
    private readonly IdentityServerRequestHandler _identityServerRequestHandler;

    public ClientService(IdentityServerRequestHandler identityServerRequestHandler)
    {
        _identityServerRequestHandler = identityServerRequestHandler;
    }

    public async Task<List<Client>> GetClients(CancellationToken cancellationToken = default)
    {
        // Returns the full list from a single GET, with no paging.
        return await _identityServerRequestHandler.GetResponse<List<Client>>("api/Client", Method.GET, cancellationToken);
    }

    public async Task<Client> GetClientByClientId(string clientId, CancellationToken cancellationToken = default)
    {
        // The client id is placed directly into the path, e.g. "abc" becomes "api/Client/abc".
        return await _identityServerRequestHandler.GetResponse<Client>($"api/Client/{clientId}", Method.GET, cancellationToken);
    }

    public async Task<EmptyResponse> CreateClient(CreateClientCommand createClientCommand, CancellationToken cancellationToken = default)
    {
        // Success on 200, 201 or 204 returns an empty object. Other statuses throw.
        return await _identityServerRequestHandler.GetResponse<EmptyResponse>("api/Client", Method.POST, createClientCommand, cancellationToken);
    }

    public async Task<EmptyResponse> UpdateClient(UpdateClientCommand updateClientCommand, CancellationToken cancellationToken = default)
    {
        // The target client comes from the command's own ClientId. The whole command, ClientId
        // included, is sent as the PUT body.
        return await _identityServerRequestHandler.GetResponse<EmptyResponse>($"api/Client/{updateClientCommand.ClientId}", Method.PUT, updateClientCommand, cancellationToken);
    }
}
