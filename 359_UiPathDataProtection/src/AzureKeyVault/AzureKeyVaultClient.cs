/*
 * Reads and writes string secrets in Azure Key Vault, signing in with a client certificate found
 * by thumbprint in the local certificate store. The constructor copies the vault address, client
 * id, thumbprint and store location from the settings once. Each get or set call builds a new
 * KeyVaultClient whose token callback, GetAccessTokenAsync, finds the certificate, wraps it in a
 * client assertion and asks the authority named by the vault for a token. Any exception raised
 * during a call is rethrown as a DataProtectionException with a retrieve or store error type, and
 * the original is kept as the inner exception.
 */
using Microsoft.Azure.KeyVault;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.Clients.ActiveDirectory;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using UiPath.IdentityServer.Resources.Server;

namespace UiPath.DataProtection.AzureKeyVault
{
    /// <summary>
    /// Directly interacts with the Azure Key Vault instance configured in the appsettings.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class AzureKeyVaultClient : IAzureKeyVaultClient
    {
        /// <summary>
        /// Used only by SetKeyVaultSecret; GetKeyVaultSecret hands its identifier straight to the
        /// library.
        /// </summary>
        private readonly string _vaultBaseUrl;
        private readonly string _azureADClientId;
        private readonly string _certificateThumbprint;
        /// <summary>
        /// Picks which store the certificate is searched in, such as current user or local machine;
        /// the store name is always My.
        /// </summary>
        private readonly StoreLocation _certificateStoreLocation;
        private readonly ILogger<AzureKeyVaultClient> _logger;

        public AzureKeyVaultClient(IOptions<EncryptionSettings> options, ILogger<AzureKeyVaultClient> logger)
        {
            var settings = options.Value;
            _vaultBaseUrl = settings.AzureKeyVaultAddress;
            _azureADClientId = settings.AzureKeyVaultClientId;
            _certificateThumbprint = settings.AzureKeyVaultCertificateThumbprint;
            _certificateStoreLocation = settings.AzureKeyVaultCertificateStoreLocation;
            _logger = logger;
        }

        /// <summary>
        /// Gets a KeyVault secret by id. If the secret is not found, it returns null.
        /// </summary>
        /// <param name="secretIdentifier">Secret id. Can be the full SecretIdentifier or just the secret name</param>
        /// <returns>The Key Vault secret found or null</returns>
        public async Task<string> GetKeyVaultSecret(string secretIdentifier,
            CancellationToken cancellationToken)
        {
            try
            {
                _logger.LogDebug("Get key vault secret with id {secretIdentifier}", secretIdentifier);
                // The callback is a method group bound to this instance, so the library gets
                // tokens with this instance's certificate settings whenever the vault asks for
                // authentication.
                var keyVaultClient = new KeyVaultClient(GetAccessTokenAsync);

                var secretBundle = await keyVaultClient.GetSecretAsync(secretIdentifier,
                    cancellationToken);

                // The null-conditional turns a null bundle into a null result instead of an
                // exception.
                return secretBundle?.Value;
            }
            catch (Exception e)
            {
                // Every exception type is caught here, cancellation included, so callers see only
                // DataProtectionException with KeyRetrieveError and must read the inner exception
                // for the cause.
                throw new DataProtectionException(Resource.KeyRetrieveError, e,
                    DataProtectionError.KeyRetrieveError);
            }
        }

        /// <summary>
        /// Sets a KeyVault secret
        /// </summary>
        /// <param name="secretName">Name of the secret</param>
        /// <param name="secretValue">Secret value</param>
        /// <returns>The secret identifier of the new secret value saved</returns>
        public async Task<string> SetKeyVaultSecret(string secretName, string secretValue,
            CancellationToken cancellationToken)
        {
            try
            {
                _logger.LogInformation("Setting secret with id: {secretName}", secretName);
                var keyVaultClient = new KeyVaultClient(GetAccessTokenAsync);
                // The three nulls leave tags, content type and secret attributes unset. Writing to
                // a name that already exists adds a new version of that secret.
                var secretBundle = await keyVaultClient.SetSecretAsync(_vaultBaseUrl, secretName,
                    secretValue, null, null, null, cancellationToken);
                // The identifier is the full secret URL including its version, so passing it to
                // GetKeyVaultSecret later reads exactly this value.
                return secretBundle?.SecretIdentifier.Identifier;
            }
            catch (Exception e)
            {
                throw new DataProtectionException(Resource.KeyStoreError, e,
                    DataProtectionError.KeyStoreError);
            }
        }

        /// <summary>
        /// The parameters follow the library's callback shape: authority and resource come from the
        /// vault's authentication challenge, and scope is not used.
        /// </summary>
        private async Task<string> GetAccessTokenAsync(string authority, string resource, string scope)
        {
            _logger.LogDebug("Getting Azure Key Vault access token.");

            // Get a certificate for authentication
            var certificate = FindCertificateByThumbprint(_certificateThumbprint);
            // Pairs the configured client id with the certificate, so the token request is proved
            // with a certificate-signed assertion rather than a client secret.
            var assertionCert = new ClientAssertionCertificate(_azureADClientId, certificate);
            
            // Get access token for connecting to azure key vault
            var authenticationContext = new AuthenticationContext(authority, TokenCache.DefaultShared);
            // The shared default token cache lets later calls reuse a token that has not yet
            // expired instead of requesting a new one.
            var result = await authenticationContext.AcquireTokenAsync(resource, assertionCert);

            _logger.LogDebug("Got access token, expires on {expirationTime}", result.ExpiresOn);

            // Return the token to the token provider
            return result.AccessToken;
        }

        private X509Certificate2 FindCertificateByThumbprint(string findValue)
        {
            X509Store store = new X509Store(StoreName.My, _certificateStoreLocation);
            try
            {
                _logger.LogDebug($"Searching for keyvault certificate with thumbprint [{{thumbprint}}] in {{location}}",
                    findValue, _certificateStoreLocation);
                
                store.Open(OpenFlags.ReadOnly);
                var certCollection = store.Certificates;

                // Passing false for validOnly means expired or untrusted certificates still match;
                // only the thumbprint is compared.
                X509Certificate2Collection currentCerts = certCollection.Find(X509FindType.FindByThumbprint, findValue, false);
                
                // With no match the result is null; with several, the first in the collection is
                // taken.
                X509Certificate2 certificate = currentCerts.Count == 0 ? null : currentCerts[0];
                _logger.LogDebug("Found {count} matching certificates, taking the first one.", currentCerts.Count);

                return certificate;
            }
            finally
            {
                // Closing in finally releases the store even if Open or Find throws.
                store.Close();
            }
        }
    }
}
