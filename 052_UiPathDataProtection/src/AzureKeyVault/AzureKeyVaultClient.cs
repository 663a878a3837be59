/*
 * Reads and writes Azure Key Vault secrets, signing in to Azure AD with a client certificate. The
 * constructor captures the vault address, client id, certificate thumbprint and store location
 * from EncryptionSettings. Each get or set call builds a new KeyVaultClient whose token callback,
 * GetAccessTokenAsync, finds the certificate through FindCertificateByThumbprint and uses it to
 * obtain a token. Any exception during a get or set, cancellation included, is rethrown as a
 * DataProtectionException tagged KeyRetrieveError or KeyStoreError, with the original exception
 * kept as the inner exception.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Azure.KeyVault;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.Clients.ActiveDirectory;
using UiPath.DataProtection.Extensions;
using UiPath.Platform.Logging.Abstractions;

namespace UiPath.DataProtection.AzureKeyVault;

[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
public class AzureKeyVaultClient : IAzureKeyVaultClient
{
    private readonly string _vaultBaseUrl;
    private readonly string _azureADClientId;
    private readonly string _certificateThumbprint;
    private readonly StoreLocation _certificateStoreLocation;
    private readonly IUiPathLogger<AzureKeyVaultClient> _logger;

    /// <summary>
    /// Initializes a new instance of the <see cref="AzureKeyVaultClient"/> class.
    /// </summary>
    /// <param name="options"></param>
    /// <param name="logger"></param>
    public AzureKeyVaultClient(IOptions<EncryptionSettings> options, IUiPathLogger<AzureKeyVaultClient> logger)
    {
        // Settings are read once here, so this instance keeps the vault and certificate values it
        // was created with.
        var settings = options.Value;

        _vaultBaseUrl = settings.AzureKeyVaultAddress;
        _azureADClientId = settings.AzureKeyVaultClientId;
        _certificateThumbprint = settings.AzureKeyVaultCertificateThumbprint;
        _certificateStoreLocation = settings.AzureKeyVaultCertificateStoreLocation;
        _logger = logger;
    }

    /// <summary>
    /// The argument is a full secret identifier, such as the one SetKeyVaultSecret returns, not a
    /// bare secret name. A null secret yields null, which AzureKeyVaultKeyProvider treats as a
    /// missing key.
    /// </summary>
    public async Task<string> GetKeyVaultSecret(string secretIdentifier, CancellationToken cancellationToken)
    {
        try
        {
            _logger.LogDebug("Get key vault secret with id {secretIdentifier}", secretIdentifier.AsNotPii());
            // The library calls GetAccessTokenAsync with the authority and resource taken from the
            // vault's authentication challenge, so no authority is configured here.
            KeyVaultClient kvClient 
                = new KeyVaultClient(GetAccessTokenAsync);

            var secret = await kvClient.GetSecretAsync(secretIdentifier, cancellationToken);
            return secret?.Value;
        }
        catch (Exception ex)
        {
            throw new DataProtectionException(IdentityServer.Resources.Server.Resource.KeyRetrieveError, ex, DataProtectionError.KeyRetrieveError);
        }
    }

    /// <summary>
    /// The secret is written under the configured vault address. The returned full identifier,
    /// which includes the version, is the handle callers store and later pass to GetKeyVaultSecret.
    /// </summary>
    public async Task<string> SetKeyVaultSecret(string secretName, string secretValue, CancellationToken cancellationToken)
    {
        try
        {
            _logger.LogInformation("Setting secret with id: {secretName}", secretName.AsNotPii());
            KeyVaultClient kvClient 
                = new KeyVaultClient(GetAccessTokenAsync);

            var secret = await kvClient.SetSecretAsync(_vaultBaseUrl, secretName, secretValue, cancellationToken: cancellationToken);
            return secret?.SecretIdentifier.Identifier;
        }
        catch (Exception ex)
        {
            throw new DataProtectionException(IdentityServer.Resources.Server.Resource.KeyStoreError, ex, DataProtectionError.KeyStoreError);
        }
    }

    /// <summary>
    /// The certificate is looked up again for every token request. TokenCache.DefaultShared lets
    /// token requests made by different client instances reuse cached tokens.
    /// </summary>
    private async Task<string> GetAccessTokenAsync(string authority, string resource, string scope)
    {
        _logger.LogDebug("Getting Azure Key Vault access token.");

        var certificate = FindCertificateByThumbprint(_certificateThumbprint);
        var assertionCert = new ClientAssertionCertificate(_azureADClientId, certificate);
        var context = new AuthenticationContext(authority, TokenCache.DefaultShared);
        var authenticationResult = await context.AcquireTokenAsync(resource, assertionCert);

        _logger.LogDebug("Got access token, expires on {expirationTime}", authenticationResult.ExpiresOn.AsNotPii());
        return authenticationResult.AccessToken;
    }

    /// <summary>
    /// Returns the first certificate in the current-user or local-machine personal store whose
    /// thumbprint matches, or null when none match.
    /// </summary>
    private X509Certificate2 FindCertificateByThumbprint(string findValue)
    {
        var store = new X509Store(StoreName.My, _certificateStoreLocation);

        try
        {
            _logger.LogDebug("Searching for keyvault certificate with thumbprint [{thumbprint}] in {location}",
                findValue.AsNotPii(), _certificateStoreLocation.AsNotPii());

            store.Open(OpenFlags.ReadOnly);
            // With validOnly set to false, expired or untrusted certificates still match.
            var certCollection = store.Certificates.Find(X509FindType.FindByThumbprint, findValue, false);
            var firstCert = certCollection.Count == 0 ? null : certCollection[0];

            _logger.LogDebug("Found {count} matching certificates, taking the first one.", certCollection.Count.AsNotPii());
            return firstCert;
        }

        finally
        {
            // Runs whether the search succeeds or throws, so the store handle is released.
            store.Close();
        }
    }
}
