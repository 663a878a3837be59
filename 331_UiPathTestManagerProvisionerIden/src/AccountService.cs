/*
 * Wraps the identity server's account calls: a credential login and a profile read. Both go
 * through the shared IdentityServerRequestHandler, which sends the request and turns failures into
 * exceptions.
 */
using System.Threading;
using System.Threading.Tasks;
using RestSharp;
using UiPath.TestManager.Provisioner.IdentityServer.Api.Dto;

namespace UiPath.TestManager.Provisioner.IdentityServer.Api;

public class AccountService
{
    private readonly IdentityServerRequestHandler _identityServerRequestHandler;

    public AccountService(IdentityServerRequestHandler identityServerRequestHandler)
    {
        _identityServerRequestHandler = identityServerRequestHandler;
    }
        
    public async Task<EmptyResponse> Login(string usernameOrEmail, string password, string tenant,
            CancellationToken cancellationToken = default)
    {
        // The tenant value fills both Tenant and PartitionName. RememberLogin is never set, so it
        // stays false.
        var body = new LoginInput
        {
            Tenant = tenant,
            UsernameOrEmail = usernameOrEmail,
            Password = password,
            PartitionName = tenant,
        };
        // Success returns an empty object. Any status other than 200, 201 or 204 throws instead.
        return await _identityServerRequestHandler.GetResponse<EmptyResponse>("api/Account/Login", Method.POST, body, cancellationToken);
    }
        
    public async Task<UserProfile> GetProfile(CancellationToken cancellationToken = default)
    {
        return await _identityServerRequestHandler.GetResponse<UserProfile>("api/Account/Profile", Method.GET, cancellationToken);
    }
}
