/*
 * Collects configuration key and section names shared across the migrator as string constants.
 */
namespace DataMigrator.Cli.Migrators.WebConfigMigrator;

/// <summary>
/// Every member is a compile-time constant except RemovedAppSettings, which, being an array, must
/// be a static readonly field.
/// </summary>
public static class AppSettingsConstants
{
    public const string EncryptionKey = "EncryptionKey";
    public const string AzureKeyVaultAddress = "AzureKeyVaultAddress";
    public const string AzureKeyVaultCertificateThumbprint = "AzureKeyVaultCertificateThumbprint";
    public const string AzureKeyVaultCertificateStoreLocation = "AzureKeyVaultCertificateStoreLocation";
    public const string AzureKeyVaultClientId = "AzureKeyVaultClientId";
    public const string EncryptionKeyPerTenant = "EncryptionKeyPerTenant";
    public const string MultiTenantEncryptionKeyProvider = "MultiTenantEncryptionKeyProvider";
    public const string EncryptionSettingsRegion = "EncryptionSettings";
    public const string AppSettingsRegion = "AppSettings";
    public const string LoadBalancerSettings = "LoadBalancerSettings";
    public const string RedisSettings = "RedisSettings";
    public const string UseRedisStoreCache = "UseRedisStoreCache";
    public const string UseRedisStoreClientCache = "UseRedisStoreClientCache";
    public const string RedisConnectionString = "RedisConnectionString";
    public const string UseSQLServerCache = "UseSQLServerCache";
    public const string IdentityFeatureFlagsRegion = "IdentityFeatureFlags";
    public const string UseRedisStoreGroupCache = "UseRedisStoreGroupCache";
    public const string UseRedisStorePartitionCache = "UseRedisStorePartitionCache";
    public const string CookieExpireMinutes = "CookieExpireMinutes";
    public const string CookieValidateInterval = "CookieValidationInterval";
    public const string PartitionSettingDefaults = "PartitionSettingDefaults";
    public const string OrchestratorUrl = "OrchestratorUrl";
    public const string DatabaseProtectionSettings = "DatabaseProtectionSettings";
    /// <summary>
    /// Holds the same text as the literal key name that WebConfigMigrator passes to
    /// SeederHelper.AddHostDirectoryConnectionAsync. That call uses its own literal, so changing
    /// this constant does not change it.
    /// </summary>
    public const string DatabaseEncryptionKey2021 = "EncryptionKey2021";
    /// <summary>
    /// These names match, without the "Auth." prefix, the host settings that WebConfigMigrator
    /// writes from auth.enablebasicauthenticationforhosttenant and
    /// auth.restrictbasicauthentication.
    /// </summary>
    public static readonly string[] RemovedAppSettings = new[] { "RestrictBasicAuthentication", "EnableBasicAuthenticationForHostTenant" };
}
