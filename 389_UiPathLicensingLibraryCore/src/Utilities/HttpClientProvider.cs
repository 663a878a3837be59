/*
 * Creates a new HttpClient on every call. Its handler uses an explicit proxy when the settings say
 * so, and otherwise no explicit proxy. Credentials come from the settings when they have them, and
 * otherwise from the process default credentials. The caller owns the client and disposes it.
 */
using System.Net;
using System.Net.Http;
using UiPath.Licensing.Library.Core.Models;

namespace UiPath.Licensing.Library.Core.Utilities;

internal class HttpClientProvider : IHttpClientProvider
{
    public HttpClient Client(ProxySettings proxySettings = null)
    {
        // Staying null when the settings are not explicit leaves the handler with no explicit
        // proxy, and DefaultProxyCredentials below still receives the chosen credentials.
        IWebProxy proxy = null;
        var netCredentials = CredentialCache.DefaultCredentials;
        if (proxySettings != null && proxySettings.HasCredentials())
        {
            netCredentials = new NetworkCredential(
                proxySettings.Username,
                proxySettings.Password);
        }

        if (proxySettings != null && proxySettings.IsExplicit())
        {
            proxy = new WebProxy
            {
                Address = new System.Uri(proxySettings.Url + ":" + proxySettings.Port),
                UseDefaultCredentials = false,
                BypassProxyOnLocal = false,
                BypassList = new string[0],
                Credentials = netCredentials
            };
        }

        return new HttpClient(new HttpClientHandler
        {
            Proxy = proxy,
            DefaultProxyCredentials = netCredentials
        });
    }
}
