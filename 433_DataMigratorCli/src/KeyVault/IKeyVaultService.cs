/*
 * Async contract that reads and creates secrets by identifier; both calls return strings and take
 * optional cancellation.
 */
namespace DataMigrator.Cli.KeyVault;

public interface IKeyVaultService
{
    public Task<string> GetSecretAsync(string secretIdentifier, CancellationToken cancellationToken = default);
    
    public Task<string> CreateSecretAsync(string secretIdentifier, string value, CancellationToken cancellationToken = default);
}
