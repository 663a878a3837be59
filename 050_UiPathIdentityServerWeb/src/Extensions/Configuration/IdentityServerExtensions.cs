/*
 * Registers IdentityServer4 in the service container and sets up how it signs tokens.
 * AddAndConfigureIdentityServer sets the UI routes, the events, extra discovery entries and the
 * cache time. It then adds the Entity Framework stores, the custom stores and validators, and a
 * signing credential. After that it registers an extra key endpoint and swaps in the custom user
 * session and client secret validator. AddSigningCredential takes the first certificate source
 * that is set: a certificate store, then files, then Azure Key Vault values read through
 * IConfiguration. Each source adds one signing certificate and may add validation keys.
 * GetPublicOrigin strips the path base from the configured address.
 */
using IdentityServer4.Configuration;
using IdentityServer4.EntityFramework.Options;
using IdentityServer4.EntityFramework.StandIn;
using IdentityServer4.Extensions;
using Microsoft.AspNetCore.Identity;
using Microsoft.Azure.KeyVault;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using UiPath.IdentityServer.Application.Settings;
using UiPath.IdentityServer.Infrastructure.Data;
using UiPath.IdentityServer.MultiTenant;
using UiPath.IdentityServer.Web.Services.Extensions;
using UiPath.IdentityServer.Web.Services.IdentityServer;

namespace UiPath.IdentityServer.Web.Extensions.Configuration
{
    internal static class IdentityServerExtensions
    {
        internal static IServiceCollection AddAndConfigureIdentityServer(this IServiceCollection services,
            AppSettings appSettings, IConfiguration configuration)
        {
            services
                .AddIdentityServer(options =>
                {
                    // IdentityServer sends users to these relative UI routes for login, logout and
                    // errors, passing the return address in the "returnUrl" query parameter.
                    options.Authentication.RequireCspFrameSrcForSignout = true;
                    options.UserInteraction.LoginReturnUrlParameter = "returnUrl";
                    options.UserInteraction.LoginUrl = "~/ui/account/login";
                    options.UserInteraction.LogoutUrl = "~/ui/account/logout";
                    options.UserInteraction.ErrorUrl = "~/ui/error/error";
                    options.AccessTokenJwtType = "JWT";

                    // All four event categories are raised, so every event reaches whatever event
                    // sink is registered.
                    options.Events.RaiseErrorEvents = true;
                    options.Events.RaiseInformationEvents = true;
                    options.Events.RaiseFailureEvents = true;
                    options.Events.RaiseSuccessEvents = true;

                    // These pairs are added to the discovery document, so clients can find the
                    // management APIs there.
                    options.Discovery.CustomEntries.Add("tenantEndpoint", "~/api/Tenant");
                    options.Discovery.CustomEntries.Add("settingEndpoint", "~/api/Setting");
                    options.Discovery.CustomEntries.Add("identityResourceEndpoint", "~/api/IdentityResource");
                    options.Discovery.CustomEntries.Add("externalIdentityProviderEndpoint", "~/api/ExternalIdentityProvider");
                    options.Discovery.CustomEntries.Add("userEndpoint", "~/api/User");
                    options.Discovery.CustomEntries.Add("clientEndpoint", "~/api/Client");
                    options.Discovery.CustomEntries.Add("apiResource", "~/api/ApiResource");
                    options.Discovery.CustomEntries.Add("messageTemplateEndpoint", "~/api/MessageTemplate");
                    options.Discovery.CustomEntries.Add("robotPropertiesControllerEndpoint", "~/api/RobotProperties");

                    // The setting is in hours and the option takes whole seconds; for example, 24
                    // gives 86400 and 0.5 gives 1800, and any fraction of a second is cut off by
                    // the int cast.
                    options.Discovery.ResponseCacheInterval = (int)TimeSpan.FromHours(appSettings.MaximumDiscoveryDocumentCachingTime).TotalSeconds;
                    options.PublicOrigin = GetPublicOrigin(appSettings); // it's needed because of path base; doesn't work otherwise
                })
                .AddConfigurationStore<IdentityServerConfigurationDbContext>(options =>
                {
                    // The configuration store and the operational store both put their tables in
                    // the "identity" schema.
                    options.DefaultSchema = "identity";
                })
                .AddOperationalStore(options =>
                {
                    options.DefaultSchema = "identity";
                })
                // The package's own stores map with an AutoMapper that runs on no served version here.
                .AddClientStore<ClientStore>()
                .AddResourceStore<ResourceStore>()
                .AddPersistedGrantStore<PersistedGrantStore>()
                .AddAspNetIdentity<Infrastructure.Data.Entities.ApplicationUser>()
                .AddSigningCredential(appSettings.SigningCredentialSettings, configuration)
                .AddExtensionGrantValidator<Services.IdentityServer.AccessTokenExtensionGrant>()
                .AddRedirectUriValidator<WildcardRedirectUriValidator>()
                .AddProfileService<ProfileService>()
                .AddCustomTokenRequestValidator<UiPathCustomTokenRequestValidator>()
                .AddResourceOwnerValidator<ResourceOwnerPasswordValidator>();

            // These are internal IdentityServer4 types, so they are found by name through
            // reflection. If either name does not resolve, the extra endpoint is skipped with no
            // error.
            Type discoveryKeyEndpointType = Type.GetType("IdentityServer4.Endpoints.DiscoveryKeyEndpoint, IdentityServer4");
            Type protocolRoutePaths = Type.GetType("IdentityServer4.Constants+ProtocolRoutePaths, IdentityServer4");
            if (discoveryKeyEndpointType != null && protocolRoutePaths != null)
            {
                // Adds a second route to the same key endpoint type: "/" plus the DiscoveryWebKeys
                // route value plus ".json". If that field's value is null, the path becomes
                // "/.json".
                services.AddSingleton(new IdentityServer4.Hosting.Endpoint("jwks.json", $"/{protocolRoutePaths.GetField("DiscoveryWebKeys").GetValue(null)?.ToString()}.json", discoveryKeyEndpointType));
            }

            // This must run after AddIdentityServer, which has already registered its own
            // implementations of these interfaces.
            services.ReplaceRegistration<IdentityServer4.Services.IUserSession, UiPathUserSession>(ServiceLifetime.Scoped);
            services.ReplaceRegistration<IdentityServer4.Validation.IClientSecretValidator, UiPathClientSecretValidator>(ServiceLifetime.Transient);

            services.Configure<IdentityOptions>(options =>
            {
                // ASP.NET Core Identity then refuses to create or update a user whose email
                // another user already has.
                options.User.RequireUniqueEmail = true;
            });

            return services;
        }

        /// <summary>
        /// Only the first non-null location is used, in the order store, file, Azure Key Vault; any
        /// later locations are ignored even if they are set. If none is set, startup fails with
        /// InvalidOperationException.
        /// </summary>
        public static IIdentityServerBuilder AddSigningCredential(this IIdentityServerBuilder builder, SigningCredentialSettings settings, IConfiguration configuration)
        {
            if (settings.StoreLocation != null)
            {
                SignWithStoreCertificate(builder, settings.StoreLocation);
            }
            else if (settings.FileLocation != null)
            {
                SignWithFileCertificate(builder, settings);
            }
            else if (settings.AzureKeyVaultLocation != null)
            {
                SignWithAzureCertificate(builder, settings.AzureKeyVaultLocation, configuration);
            }
            else
            {
                throw new InvalidOperationException("Signing credentails settings is invalid.");
            }

            return builder;
        }

        /// <summary>
        /// Reads base64-encoded certificates through IConfiguration, not from a vault client. They
        /// load with a null password and the machine key set. A missing or empty signing value
        /// throws Exception, a missing validation value throws ArgumentException, and bad base64
        /// throws FormatException from Convert.
        /// </summary>
        private static void SignWithAzureCertificate(IIdentityServerBuilder builder, SigningCredentialAzureKeyVaults keyVaultLocation, IConfiguration configuration)
        {
            // Key must be exported from AKV without password.
            var settings = keyVaultLocation.SigningCredential;
            // A nested SigningCredential's KeyName takes priority over the location's own KeyName.
            var keyName = settings == null ? keyVaultLocation.KeyName : settings.KeyName;

            var base64Key = configuration[keyName];
            if (base64Key.IsNullOrEmpty())
            {
                throw new Exception("Failed to retrieve the signing certificate from Azure Key Vault.");
            }

            X509Certificate2 signingKey = new X509Certificate2(Convert.FromBase64String(base64Key), (string)null, X509KeyStorageFlags.MachineKeySet);
            builder.AddSigningCredential(signingKey);

            var validationKeys = keyVaultLocation.ValidationKeys;
            if (validationKeys != null)
            {
                foreach (var validationKey in validationKeys)
                {
                    base64Key = configuration[validationKey.KeyName];

                    if (base64Key.IsNullOrEmpty())
                    {
                        throw new ArgumentException("Failed to retrieve the signing certificate from Azure Key Vault.");
                    }

                    signingKey = new X509Certificate2(Convert.FromBase64String(base64Key), (string)null, X509KeyStorageFlags.MachineKeySet);
                    builder.AddValidationKey(signingKey);
                }
            }
        }

        /// <summary>
        /// SigningCredential is required, but ValidationKeys may be null. Each certificate is
        /// loaded from its file path and password, so a bad path or password fails in the
        /// X509Certificate2 constructor.
        /// </summary>
        private static void SignWithFileCertificate(IIdentityServerBuilder builder, SigningCredentialSettings settings)
        {
            var signingCredential = settings.FileLocation.SigningCredential;
            if (signingCredential == null)
            {
                throw new ArgumentException("Signing credential is missing.");
            }

            var signingKey = new X509Certificate2(signingCredential.FilePath, signingCredential.Password);
            builder.AddSigningCredential(signingKey);

            var validationKeys = settings.FileLocation.ValidationKeys;
            if (validationKeys != null)
            {
                foreach (var validationKey in validationKeys)
                {
                    signingKey = new X509Certificate2(validationKey.FilePath, validationKey.Password);
                    builder.AddValidationKey(signingKey);
                }
            }
        }

        /// <summary>
        /// If there is no nested SigningCredential, the location's own Name, Location and NameType
        /// select the certificate, and ValidationKeys are not read at all. Validation keys are
        /// added only when the nested credential is set.
        /// </summary>
        private static void SignWithStoreCertificate(IIdentityServerBuilder builder, SigningCredentialStores storeLocation)
        {
            var settings = storeLocation.SigningCredential;
            if (settings == null)
            {
                builder.AddSigningCredential(storeLocation.Name, storeLocation.Location, storeLocation.NameType);
            }
            else
            {
                builder.AddSigningCredential(settings.Name, settings.Location, settings.NameType);
                var validationKeys = storeLocation.ValidationKeys;
                if (validationKeys != null)
                {
                    foreach (var validationKey in validationKeys)
                    {
                        builder.AddValidationKey(validationKey.Name, validationKey.Location, validationKey.NameType);
                    }
                }
            }
        }

        private static string GetPublicOrigin(AppSettings appSettings)
        {
            var publicOrigin = appSettings.IdentityServerAddress;
            var pathBase = appSettings.WebServer.PathBase ?? "/identity";
            var lastIndexOfPathBase = publicOrigin.LastIndexOf(pathBase);
            if (lastIndexOfPathBase > 0)
            {
                publicOrigin = publicOrigin.Remove(lastIndexOfPathBase);
            }

            return publicOrigin;
        }
    }
}
