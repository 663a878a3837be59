namespace UiPath.Orchestrator.DataProtection.AzureKeyVault.Common;

/// <summary>
/// Batch sizes and vault throttle of the tenant encryption keys migration, filled from appSettings
/// by ConfigureEncKeysMigrationOptions.
/// </summary>
public class EncryptionKeysMigrationOptions
{
    public int ReadBatchSize { get; set; }
    public int UpdateBatchSize { get; set; }
    public int AKVThrottleLimit { get; set; }
}
