namespace UiPath.ResourceBuilder.ExternalProviders;

/// <summary>
/// Values cross this interface unencrypted in both directions, so they should not be logged.
/// </summary>
public interface ISecretsProvider
{
    /// <summary>
    ///     Create or update secretId in the secret store
    /// </summary>
    Task UpsertSecretAsync(string secretId, string unencryptedValue, CancellationToken cancellationToken);

    /// <summary>
    ///     Delete secretId from the secret store
    /// </summary>
    Task DeleteSecretAsync(string secretId, CancellationToken cancellationToken);
    
    /// <summary>
    /// Get the decrypted value of a secret from the secret store
    /// </summary>
    Task<string> GetSecretAsync(string secretId, CancellationToken cancellationToken);
}
