/*
 * Plain option classes for the server's application configuration, with AppSettings as the root.
 * Its nested option objects are created up front, so reading a sub-option such as WebServer or
 * Directory never meets null even when configuration leaves that section out. The classes hold no
 * logic. The initializers below give the default values, and a property without one stays null,
 * false or zero. Signing credentials can be located in three ways: by certificate store, by file
 * or by key vault key name. Each way pairs one signing credential with an array of extra
 * validation keys.
 */
using IdentityServer4.Configuration;
using System.Security.Cryptography.X509Certificates;
using UiPath.IdentityServer.Infrastructure.Data.Entities;

namespace UiPath.IdentityServer.Application.Settings
{
    public class AppSettings
    {
        public LocalizationSettings LocalizationSettings { get; set; } = new LocalizationSettings();
        public string FrontendUrl { get; set; } = string.Empty;
        public bool UseTicketStore { get; set; }
        public string RedirectUriRegexPattern { get; set; }
        /// <summary>
        /// Defaults to true, unlike most flags here, so it stays on unless configuration sets it to
        /// false.
        /// </summary>
        public bool ForceWindowsTemporaryLogin { get; set; } = true;
        public WebServerSettings WebServer { get; set; } = new WebServerSettings();
        public string IdentityServerAddress { get; set; }
        /// <summary>
        /// Has a local HTTPS default, so it is never null when unset, unlike IdentityServerAddress
        /// above.
        /// </summary>
        public string LocationServiceAddress { get; set; } = "https://localhost:44341";

        public bool EnablePII { get; set; } = false;
        public bool HideErrorCodesInUi { get; set; } = false;

        public string DirectoryAdapterPlugins { get; set; }
        public string DirectoryAdapterFolder { get; set; }
        public bool ExternalUserMappingRequiresPartitionId { get; set; }
        public MultiTenantOpenId MultiTenantOpenId { get; set; } = new MultiTenantOpenId();

        public DirectorySettings Directory { get; set; } = new DirectorySettings();

        public bool RestrictBasicAuthentication { get; set; }

        public bool EnableBasicAuthenticationForHostTenant { get; set; }

        public string OrchestratorUrl { get; set; }

        public string FailedLoginRedirectUrl { get; set; }

        /// <summary>
        /// On by default; it must be set to false explicitly to turn it off.
        /// </summary>
        public bool SendEmails { get; set; } = true;

        /// <summary>
        /// Defaults to true, so it must be set to false explicitly to relax it.
        /// </summary>
        public bool Saml2ValidCertificateOnly { get; set; } = true;

        public LoadBalancerSettings LoadBalancerSettings { get; set; } = new LoadBalancerSettings();

        public SigningCredentialSettings SigningCredentialSettings { get; set; } = new SigningCredentialSettings();

        public bool SecureSameSiteNoneCookies { get; set; } = false;

        /// <summary>
        /// Defaults to the host partition type when not configured.
        /// </summary>
        public PartitionType UserMasterPartitionType { get; set; } = PartitionType.Host;

        public int MaximumDiscoveryDocumentCachingTime { get; set; } = 48;

        /// <summary>
        /// No initializer, so this is zero unless configured.
        /// </summary>
        public int RemoteDiscoveryDocumentRetryCount { get; set; }

        public string PortalBaseURL { get; set; }

        public int CookieValidationInterval { get; set; } = 60;

        public int CookieExpireMinutes { get; set; } = 60; // Default authentication cookie expiration

        public int DefaultClockSkewSeconds { get; set; } = 300; // 5 minutes

        /// <summary>
        /// No initializer, so this is zero unless configured.
        /// </summary>
        public int ExternalAuthExpirationInMins { get; set; }

        public ExternalAuditSettings ExternalAuditSettings { get; set; } = new ExternalAuditSettings();

        public DnsResolving DnsResolving { get; set; } = new DnsResolving();
    }

    public class ConfigEncryptionSettings
    {
        public string Thumbprint { get; set; }

        public string EncryptedKey { get; set; }
    }

    public class WebServerSettings
    {
        /// <summary>
        /// HTTPS redirection stays on unless configuration turns it off.
        /// </summary>
        public bool EnableHttpsRedirect { get; set; } = true;
        public string PathBase { get; set; }
    }

    public class ConnectionStrings
    {
        public string DefaultConnection { get; set; }
    }

    public class SigningCredentialSettings
    {
        /// <summary>
        /// Null unless configured, like FileLocation and AzureKeyVaultLocation. Nothing in these
        /// classes requires that exactly one of the three is set.
        /// </summary>
        public SigningCredentialStores
            StoreLocation
        {
            get;
            set;
        }

        public SigningCredentialFiles FileLocation { get; set; }
        public SigningCredentialAzureKeyVaults AzureKeyVaultLocation { get; set; }
    }

    public class SigningCredentialStore
    {
        /// <summary>
        /// Defaults to the machine-wide certificate store rather than the current user's.
        /// </summary>
        public StoreLocation Location { get; set; } = StoreLocation.LocalMachine;

        public string Name { get; set; }

        public NameType NameType { get; set; }
    }

    public class SigningCredentialStores
    {
        /// <summary>
        /// Besides this nested entry, the class repeats Location, Name and NameType at its own
        /// level, with the same machine-store default.
        /// </summary>
        public SigningCredentialStore
            SigningCredential
        {
            get;
            set;
        }

        /// <summary>
        /// Extra certificates, each located in the same way as SigningCredential; null when none
        /// are configured.
        /// </summary>
        public SigningCredentialStore[] ValidationKeys { get; set; }

        public StoreLocation Location { get; set; } = StoreLocation.LocalMachine;

        public string Name { get; set; }

        public NameType NameType { get; set; }
    }

    public class SigningCredentialFile
    {
        public string FilePath { get; set; }

        public string Password { get; set; }
    }

    public class SigningCredentialFiles
    {
        public SigningCredentialFile SigningCredential { get; set; }

        /// <summary>
        /// Extra key files, each with its own path and password; null when none are configured.
        /// </summary>
        public SigningCredentialFile[] ValidationKeys { get; set; }
    }

    public class SigningCredentialAzureKeyVault
    {
        public string KeyName { get; set; }
    }

    public class SigningCredentialAzureKeyVaults
    {
        public SigningCredentialAzureKeyVault
            SigningCredential
        {
            get;
            set;
        }

        public SigningCredentialAzureKeyVault[] ValidationKeys { get; set; }
        /// <summary>
        /// KeyName also appears at this collection level, alongside the KeyName of each entry.
        /// </summary>
        public string KeyName { get; set; }
    }
}
