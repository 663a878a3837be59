/*
 * Collects the string keys of web configuration settings as constants. Comments group them into
 * encryption, Azure Key Vault, directory, load-balancer, authentication and identity server
 * settings. Every value is lower case, and most use a dotted prefix for their group.
 */
namespace DataMigrator.Cli.Migrators.WebConfigMigrator;

public static class WebConfigConstants
{
    //EncryptionSettings
    public const string EncryptionKey = "encryptionkey";
    /// <summary>
    /// EncryptionKey and EncryptionSettings carry no dotted prefix, unlike most keys below.
    /// </summary>
    public const string EncryptionSettings = "encryptionsettings";

    //Azure
    public const string AzureKeyVaultClientId = "azure.keyvault.clientid";
    public const string AzureKeyVaultCertificateThumbprint = "azure.keyvault.certificatethumbprint";
    public const string AzureKeyVaultVaultAddress = "azure.keyvault.vaultaddress";
    /// <summary>
    /// Unlike the other Azure keys, this one lacks the azure.keyvault prefix.
    /// </summary>
    public const string AzureKeyVaultCertificateStoreLocation = "certificatesstorelocation";

    //Encryption
    public const string EncryptionKeyPerTenantEnabled = "encryptionkeypertenant.enabled";
    public const string EncryptionKeyPerTenantKeyProvider = "encryptionkeypertenant.keyprovider";
    /// <summary>
    /// Has no dot, unlike the encryptionkeypertenant keys beside it.
    /// </summary>
    public const string AzureEncyptionKeyProvider = "azurekeyvault";

    //Directory Connection
    public const string ActiveDirectorySearchResultsTimeLimitSeconds = "activedirectory.searchresultstimelimitseconds";
    public const string ActiveDirectoryUserNativeDomainResolver = "activedirectory.usenativedomainresolver";
    public const string ActiveDirectorySearchResultsSizeLimit = "activedirectory.searchresultssizelimit";
    public const string ActiveDirectorySearchInputMinimumLength = "activedirectory.searchinputminimumlength";

    //Identity and Load-balancer setup
    public const string UseRedis = "loadbalancer.useredis";
    public const string RedisConnectionString = "loadbalancer.redis.connectionstring";

    //Authentication Settings
    public const string RestrictBasicAuth = "auth.restrictbasicauthentication";
    /// <summary>
    /// The constant name speaks of a host bypass, while the key names enabling basic authentication
    /// for the host tenant.
    /// </summary>
    public const string HostCanBypassRestrictedBasicAuth = "auth.enablebasicauthenticationforhosttenant";

    //Windows Authentication
    public const string WindowsAuthEnabled = "windowsauth.enabled";
    public const string WindowsAuthGroupMembershipFetchStrategy = "windowsauth.groupmembershipfetchstrategy";
    public const string WindowAutoLogin = "windowsauth.autologin.enabled";
    public const string WindowsAuthDomain = "windowsauth.domain";
    public const string WindowsAuthAuthorizationGroupsCacheExpireHours = "windowsauth.authorizationgroupscacheexpirehours";

    //AzureAd Authentication
    public const string AzureAdAuthEnabled = "externalauth.azuread.enabled";
    /// <summary>
    /// The constant says ClientId while the key ends in applicationid.
    /// </summary>
    public const string AzureAdAuthClientId = "externalauth.azuread.applicationid";

    //GoogleOpenId Authentication
    public const string GoogleOpenIdAuthEnabled = "externalauth.google.enabled";
    public const string GoogleOpenIdAuthClientId = "externalauth.google.clientid";
    public const string GoogleOpenIdAuthClientSecret = "externalauth.google.clientsecret";

    // Saml2 Authentication
    public const string Saml2AuthEnabled = "externalauth.saml2.enabled";
    /// <summary>
    /// These two Saml2 keys sit directly under externalauth with no saml2 segment, unlike
    /// Saml2AuthEnabled.
    /// </summary>
    public const string Saml2UserIdentifierClaim = "externalauth.useridentifierclaim";
    public const string Saml2UserMappingStrategy = "externalauth.usermappingstrategy";

    // Identity Server
    public const string RobotClientId = "auth.oauth.sharedrobotoauthclientid";
    /// <summary>
    /// The minutes unit appears only in the constant name, not in the key; the
    /// CookieValidateInterval key names no unit.
    /// </summary>
    public const string CookieExpireMinutes = "auth.cookie.expire";
    public const string CookieValidateInterval = "auth.cookie.validateinterval";
}
