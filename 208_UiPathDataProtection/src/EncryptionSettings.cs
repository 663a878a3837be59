using System.Security.Cryptography.X509Certificates;

namespace UiPath.DataProtection
{
    /// <summary>
    /// Settings that choose where tenant encryption keys come from. Only the defaults are set here:
    /// a shared key from the config file, with certificates looked up in the CurrentUser store, so
    /// an unset property keeps the shared-key mode.
    /// </summary>
    public class EncryptionSettings
    {
        /// <summary>
        /// Indicates whether each tenant is encrypted in its own encryption key (true) or all tenants are encrypted using the same key (false, default)
        /// </summary>
        public bool EncryptionKeyPerTenant { get; set; }

        /// <summary>
        /// When each tenant is not encrypted with its own encryption key, this is the shared symmetric encryption key between the tenants. The key is deployed encrypted in the config file.
        /// </summary>
        public string EncryptionKey { get; set; }

        /// <summary>
        /// When each tenant is encrypted per its own encryption key, this is the address of the KeyVault.
        /// </summary>
        public string AzureKeyVaultAddress { get; set; }

        /// <summary>
        /// When each tenant is encrypted per its own encryption key, this is the thumbprint of certificate on the machine store for authenticating to the AKV. Certificate is deployed manually in the machine store. Optional.
        /// </summary>
        public string AzureKeyVaultCertificateThumbprint { get; set; }

        /// <summary>
        /// The StoreLocation where to pick the certificate with the AzureKeyVaultCertificateThumbprint from. Default=CurrentUser.
        /// </summary>
        public StoreLocation AzureKeyVaultCertificateStoreLocation { get; set; } = StoreLocation.CurrentUser;

        /// <summary>
        /// Identifies if the encryption key to be used to encrypt tenants data is (1) stored in Azure Key Vault or (2) in the config file. Optional. Default is ConfigFileKey.
        /// </summary>
        public EncryptionKeyProvider MultiTenantEncryptionKeyProvider { get; set; } = EncryptionKeyProvider.ConfigFileKey;

        /// <summary>
        /// The GUID identifies the application requesting the access key. Optional.
        /// </summary>
        public string AzureKeyVaultClientId { get; set; }
    }

    /// <summary>
    /// The first member is AzureKeyVault, so it is the enum's zero value; an unset field of this
    /// type reads as AzureKeyVault, while the settings property defaults to ConfigFileKey instead.
    /// </summary>
    public enum EncryptionKeyProvider
    {
        /// <summary>
        /// Encryption keys are saved in and retrieved from the Azure Key Vault
        /// </summary>
        AzureKeyVault,

        /// <summary>
        /// Encryption keys are saved in and retrieved from the config file
        /// </summary>
        ConfigFileKey
    }
}
