namespace UiPath.Orchestrator.DataProtection.AzureKeyVault.Common;

/// <summary>
/// The key vault that held the tenants' encryption keys.
/// </summary>
public class AzureKeyVaultOptions
{
    public string AzureKeyVaultVaultAddress { get; set; }
}
