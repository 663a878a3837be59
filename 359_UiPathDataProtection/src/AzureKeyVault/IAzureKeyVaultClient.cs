using System.Threading;
using System.Threading.Tasks;

namespace UiPath.DataProtection.AzureKeyVault
{
    /// <summary>
    /// Directly interacts with the Azure Key Vault instance configured in the appsettings.
    /// </summary>
    public interface IAzureKeyVaultClient
    {
        /// <summary>
        /// Gets a KeyVault secret by id. If the secret is not found, it returns null.
        /// </summary>
        /// <param name="secretIdentifier">Secret id. Can be the full SecretIdentifier or just the secret name</param>
        /// <returns>The Key Vault secret found or null</returns>
        Task<string> GetKeyVaultSecret(string secretIdentifier,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Sets a KeyVault secret
        /// </summary>
        /// <param name="secretName">Name of the secret</param>
        /// <param name="secretValue">Secret value</param>
        /// <returns>The secret identifier of the new secret value saved</returns>
        Task<string> SetKeyVaultSecret(string secretName, string secretValue,
            CancellationToken cancellationToken = default);
    }
}
