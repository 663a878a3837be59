/*
 * Settings for data-protection keys. By default, per-tenant keys are off, the multi-tenant key
 * source is the config-file key, and the Key Vault certificate store location is CurrentUser. The
 * address, thumbprint, client ID and single key stay null until configured.
 */
using System.Security.Cryptography.X509Certificates;

namespace UiPath.DataProtection;

public class EncryptionSettings
{
    public bool EncryptionKeyPerTenant { get; set; } = false;

    public EncryptionKeyProvider MultiTenantEncryptionKeyProvider { get; set; } = EncryptionKeyProvider.ConfigFileKey;

    public string? EncryptionKey { get; set; }

    public string? AzureKeyVaultAddress { get; set; }

    public string? AzureKeyVaultCertificateThumbprint { get; set; }

    public StoreLocation AzureKeyVaultCertificateStoreLocation { get; set; } = StoreLocation.CurrentUser;

    public string? AzureKeyVaultClientId { get; set; }
}
