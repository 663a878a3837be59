/*
 * Builds a ready HostedSecureStoreClient for a store host. It checks the URL scheme against the
 * HTTPS setting, then decodes the host secret from Base64 into a signing key. It creates a JWT
 * from that key and attaches it as bearer credentials to a proxy API client pointed at the host
 * URL. It then runs the client's initialization, so the store data is cached before the client is
 * returned.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Microsoft.Rest;
using UiPath.Orchestrator.Core.Model.CredentialStore;
using UiPath.Orchestrator.Core.Services.CredentialStoreHosts;
using UiPath.Orchestrator.Core.Settings;
using UiPath.Orchestrator.Core.Extensions;
using UiPath.Orchestrator.Extensibility.SecureStores;
using UiPath.OrchestratorCredentialsProxy.Web.Client.Current;


namespace UiPath.Orchestrator.Core.Services.CredentialStoreHosts;

internal class HostedSecureStoreClientFactory : IHostedSecureStoreClientFactory
{
    private readonly CredentialsProxyOptions _credentialsProxyOptions;

    public HostedSecureStoreClientFactory(IOptions<CredentialsProxyOptions> credentialsProxyOptions)
    {
        _credentialsProxyOptions = credentialsProxyOptions.Value;
    }

    public async Task<IHostedSecureStoreClient?> CreateClient(UiCredentialStoreHost storeHost, UiCredentialStore? credentialStore = null)
    {
        // new Uri throws for a relative or malformed Url before any other check runs.
        var url = new Uri(storeHost.Url);

        if (url.Scheme != Uri.UriSchemeHttps && _credentialsProxyOptions.EnforceHttps)
        {
            throw new InvalidOperationException("CredentialsProxy requires HTTPS.");
        }

        // Invalid or null Base64 becomes null instead of an exception, so both cases end in the
        // InvalidOperationException below.
        var key = SafeConvertFromBase64(storeHost.Secret);

        if (key is null)
        {
            throw new InvalidOperationException("Key can not be null.");
        }

        var tokenFactory = new TokenFactory(key, _credentialsProxyOptions.Issuer, _credentialsProxyOptions.Audience, _credentialsProxyOptions.ValidTime);
        // The token is created once, here, so its lifetime starts now and lasts ValidTime for
        // every call made through this client.
        var handler = new TokenCredentials(tokenFactory.CreateToken());
        var webApi = new CredentialsProxyWebApi(url, handler);

        // credentialStore may be null, and then initialization leaves the client without store
        // info.
        var storeClient = new HostedSecureStoreClient(credentialStore, webApi);

        await storeClient.InitializeClientsSecureStoreData();

        return storeClient;
    }

    private static byte[]? SafeConvertFromBase64(string someString)
    {
        try
        {
            return Convert.FromBase64String(someString);
        }
        catch
        {
            return null;
        }
    }

}
