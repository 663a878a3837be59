/*
 * Client for an Identity Server. An installation token is obtained from master client credentials,
 * and every other call takes that token together with the server URL. The register-or-update calls
 * cover interactive clients, SAP Solman clients, the Test Manager service-to-service client and an
 * API resource. Calls that accept an optional secret return the resulting client id and secret as
 * a tuple, so a caller can keep the secret it did not supply.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManager.Provisioner.IdentityServer.Api.Dto;

namespace UiPath.TestManager.Provisioner.Cli.Services.Interfaces
{
    public interface IIdentityServerApi
    {
        Task<Client> GetClientByIdAsync(string identityUrl, string identityInstallationToken, string clientId);
        /// <summary>
        /// When oidcClientSecret is left null, the returned Secret is the value to keep.
        /// </summary>
        Task<(string ClientId, string Secret)> RegisterOrUpdateInteractiveClientAsync(string identityUrl, string identityInstallationToken, string testManagerUrl, string oidcClientSecret = null);
        Task RegisterOrUpdateSapSolmanInteractiveClientAsync(string identityUrl, string identityInstallationToken);
        Task RegisterOrUpdateSapSolmanLegacyInteractiveClientAsync(string identityUrl, string identityInstallationToken);
        /// <summary>
        /// When s2sClientSecret is left null, the returned S2SClientSecret is the value to keep.
        /// </summary>
        Task<(string ClientId, string S2SClientSecret)> RegisterOrUpdateTestManagerS2SClientAsync(string identityUrl , string identityInstallationToken, string s2sClientSecret = null);
        Task RegisterApiResourceAsync(string identityUrl, string identityInstallationToken);
        /// <summary>
        /// The returned id, name and secret are the ones given, or the ones generated for those left out.
        /// </summary>
        Task<(string ClientId, string ClientName, string ClientSecret)> RegisterThirdPartyS2SClientAsync(string identityUrl, string identityInstallationToken, List<string> requestedScopes, string requestedClientName = null, string requestedClientId = null, string requestedClientSecret = null);
        /// <summary>
        /// Looks up an API resource by the name given in ressourceName.
        /// </summary>
        Task<ApiResource> GetApiResourceAsync(string identityUrl, string identityInstallationToken, string ressourceName);
        /// <summary>
        /// Exchanges master client credentials for the installation token that the other methods
        /// take as a parameter.
        /// </summary>
        Task<string> GetInstallationTokenAsync(string identityUrl, string masterClientId, string masterClientSecret);
    }
}
