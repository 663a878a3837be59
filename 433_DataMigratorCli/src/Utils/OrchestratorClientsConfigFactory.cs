/*
 * Builds the OAuth client definitions for an Orchestrator setup and returns them as an
 * OrchestratorClientsConfig of ClientModel values. The master and S2S clients take their id and
 * secret from environment variables, and the ROPC client takes its secret from one. Where a
 * variable is unset, the id falls back to a new GUID and the secret to a random password of size
 * SecretSize. The PKCE and Swagger clients use fixed ids from WellKnownClientIds and get redirect
 * URIs built from the orchestrator URI and each local machine URI. GetEnv does every environment
 * lookup, and Create is the only entry point.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.IdentityServer.Common;
using static UiPath.IdentityServer.Common.IdentityServerResources;

namespace DataMigrator.Cli.Utils
{
    public static class OrchestratorClientsConfigFactory
    {
        /// <summary>
        /// Variable names read through GetEnv, where a set value overrides the generated fallback;
        /// only the master and S2S ids can be overridden this way, while the other three ids are
        /// fixed.
        /// </summary>
        private static class Envs
        {
            public const string MasterClient_ClientId = "IS_CLIENTS_MasterClient_ClientId";
            public const string MasterClient_ClientSecret = "IS_CLIENTS_MasterClient_ClientSecret";
            public const string OrchestratorS2SClient_ClientId = "IS_CLIENTS_OrchestratorS2SClient_ClientId";
            public const string OrchestratorS2SClient_ClientSecret = "IS_CLIENTS_OrchestratorS2SClient_ClientSecret";
            public const string OrchestratorRopcClient_ClientSecret = "IS_CLIENTS_OrchestratorRopcClient_ClientSecret";
        }

        /// <summary>
        /// Passed to GenerateRandomPassword for each of the three secret fallbacks.
        /// </summary>
        private const int SecretSize = 40;

        /// <summary>
        /// Appended after trailing slashes are trimmed from a base URI, so a base of "orch/" gives
        /// "orch/oidc/login" rather than "orch//oidc/login".
        /// </summary>
        private static readonly string OrchestratorPKCEOpenIdCallbackPath = "/oidc/login";
        private static readonly string OrchestratorSwaggerCallbackPath = "/swagger/oauth2-redirect.html";

        /// <summary>
        /// A null orchestratorUri makes the interpolated RedirectUri just the callback path, such
        /// as "/oidc/login", and leaves PostLogoutUri null; a null localMachineUris yields empty
        /// sequences.
        /// </summary>
        public static OrchestratorClientsConfig Create(string orchestratorUri, IEnumerable<string>? localMachineUris)
        {
            // Each call creates new GUIDs and secrets wherever no variable is set, so the same
            // values are only available again if the returned object is kept; the local redirect
            // lists are deferred Select queries over localMachineUris.
            return new OrchestratorClientsConfig
            {
                MasterClient = new ClientModel
                {
                    ClientName = "IdentityMasterClient",
                    ClientId = GetEnv(Envs.MasterClient_ClientId) ?? Guid.NewGuid().ToString(),
                    ClientSecret = GetEnv(Envs.MasterClient_ClientSecret) ?? PasswordGeneratorService.GenerateRandomPassword(SecretSize)
                },

                OrchestratorS2SClient = new ClientModel
                {
                    ClientName = "Orchestrator.S2S",
                    ClientId = GetEnv(Envs.OrchestratorS2SClient_ClientId) ?? Guid.NewGuid().ToString(),
                    ClientSecret = GetEnv(Envs.OrchestratorS2SClient_ClientSecret) ?? PasswordGeneratorService.GenerateRandomPassword(SecretSize)
                },

                OrchestratorPKCEOpenIdClient = new ClientModel
                {
                    ClientName = "Orchestrator.PKCEOpenId",
                    ClientId = WellKnownClientIds.OrchestratorPKCEOpenId.ToString(),
                    RedirectUri = $"{orchestratorUri?.TrimEnd('/')}{OrchestratorPKCEOpenIdCallbackPath}",
                    PostLogoutUri = orchestratorUri,
                    LocalRedirectUris = localMachineUris?.Select(x => x.TrimEnd('/') + OrchestratorPKCEOpenIdCallbackPath) ?? Enumerable.Empty<string>(),
                    LocalPostLogoutUris = localMachineUris ?? Enumerable.Empty<string>()
                },

                OrchestratorSwaggerClient = new ClientModel
                {
                    ClientName = "Orchestrator.Swagger",
                    ClientId = WellKnownClientIds.OrchestratorSwagger.ToString(),
                    RedirectUri = $"{orchestratorUri?.TrimEnd('/')}{OrchestratorSwaggerCallbackPath}",
                    LocalRedirectUris = localMachineUris?.Select(x => x.TrimEnd('/') + OrchestratorSwaggerCallbackPath) ?? Enumerable.Empty<string>()
                },

                OrchestratorRopcClient = new ClientModel
                {
                    ClientName = "Orchestrator.Ropc",
                    ClientId = WellKnownClientIds.OrchestratorRopc.ToString(),
                    ClientSecret = GetEnv(Envs.OrchestratorRopcClient_ClientSecret) ?? PasswordGeneratorService.GenerateRandomPassword(SecretSize)
                }
            };
        }

        /// <summary>
        /// Treats empty and whitespace-only values as unset, so a variable set to " " still falls
        /// back to a generated id or secret instead of being used.
        /// </summary>
        private static string? GetEnv(string variableName)
        {
            var val = Environment.GetEnvironmentVariable(variableName);

            if (String.IsNullOrWhiteSpace(val))
            {
                return null;
            }

            return val;
        }
    }

    /// <summary>
    /// Properties are marked non-null but hold null until assigned; Create sets all five.
    /// </summary>
    public class OrchestratorClientsConfig
    {
        public ClientModel MasterClient { get; set; } = null!;
        public ClientModel OrchestratorS2SClient { get; set; } = null!;
        public ClientModel OrchestratorPKCEOpenIdClient { get; set; } = null!;
        public ClientModel OrchestratorSwaggerClient { get; set; } = null!;
        public ClientModel OrchestratorRopcClient { get; set; } = null!;
    }

    /// <summary>
    /// The PKCE and Swagger clients never get a ClientSecret from Create, so it stays null there
    /// despite the non-nullable declaration.
    /// </summary>
    public class ClientModel
    {
        public string ClientName { get; set; } = null!;
        public string? ClientId { get; set; } = null;
        public string ClientSecret { get; set; } = null!;
        public string? FrontChannelLogoutUri { get; set; } = null;
        public string? RedirectUri { get; set; } = null;
        public string? PostLogoutUri { get; set; } = null;
        /// <summary>
        /// Defaults to empty sequences so that callers can enumerate them without null checks.
        /// </summary>
        public IEnumerable<string> LocalRedirectUris { get; set; } = Enumerable.Empty<string>();
        public IEnumerable<string> LocalPostLogoutUris { get; set; } = Enumerable.Empty<string>();
    }
}
