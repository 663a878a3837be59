/*
 * Contract for Key Vault secret access that AzureKeyVaultKeyProvider depends on;
 * AzureKeyVaultClient implements it.
 */
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.DataProtection.AzureKeyVault;

public interface IAzureKeyVaultClient
{
    Task<string> GetKeyVaultSecret(string secretIdentifier, CancellationToken cancellationToken = default);
    /// <summary>
    /// Returns the identifier that GetKeyVaultSecret later accepts.
    /// </summary>
    Task<string> SetKeyVaultSecret(string secretName, string secretValue, CancellationToken cancellationToken = default);
}
