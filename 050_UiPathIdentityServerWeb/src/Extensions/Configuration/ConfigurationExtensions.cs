/*
 * Startup registration helpers cover MVC with a global antiforgery filter, security-stamp and
 * cookie settings, a distributed cache chosen from load-balancer settings, and an optional
 * cache-backed ticket store for the external cookie. They also handle database migration, seeding
 * and Azure Key Vault configuration. The cache must be registered before AddTicketStore, because
 * that method builds a provider from the registrations present when it is called. MigrateDatabase
 * reports whether the database existed before migrating, and SeedDatabaseAsync uses that flag to
 * decide whether to seed, so the two must run in that order.
 */
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.SpaServices.StaticFiles;
using Microsoft.Extensions.Caching.SqlServer;
using Microsoft.Extensions.Caching.StackExchangeRedis;
using Microsoft.Azure.KeyVault.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.Azure.KeyVault;
using Microsoft.AspNetCore.Authentication.Cookies;
using UiPath.IdentityServer.Application.Settings;
using UiPath.IdentityServer.Infrastructure.Data;
using UiPath.IdentityServer.Web.Application.Authentication;
using UiPath.IdentityServer.Web.Extensions.Authentication;
using UiPath.IdentityServer.Web.Services.Extensions;
using UiPath.IdentityServer.Web.Temp;
using IdentityServer4.EntityFramework.DbContexts;
using Microsoft.Extensions.Configuration.AzureKeyVault;
using UiPath.IdentityServer.MultiTenant.Identity;
using System.Threading.Tasks;
using System.Linq;
using System;
using UiPath.IdentityServer.Web.Security.Antiforgery;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Configuration;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Authentication;

namespace UiPath.IdentityServer.Web.Extensions.Configuration
{
    /// <summary>
    /// This is an extension class for services registration in IServiceCollection
    /// </summary>
    internal static class ConfigurationExtensions
    {
        internal static IServiceCollection AddAndConfigureMvc(this IServiceCollection services)
        {
            services.AddControllersWithViews(options =>
            {
                // Because it is added as a global filter, antiforgery validation runs for every
                // controller and view action.
                options.Filters.Add(new UiPathValidateAntiForgeryTokenAttribute());
            })
                .AddNewtonsoftJson()
                .AddJsonOptions(options =>
                {
                    // System.Text.Json writes enums as camel-case strings, so a member named
                    // PendingApproval becomes "pendingApproval".
                    options.JsonSerializerOptions.Converters.Add(new JsonStringEnumConverter(System.Text.Json.JsonNamingPolicy.CamelCase));
                })
                .SetCompatibilityVersion(Microsoft.AspNetCore.Mvc.CompatibilityVersion.Version_3_0);

            services.AddSpaStaticFiles(configuration => configuration.RootPath = "wwwroot");

            return services;
        }

        internal static IServiceCollection AddCustomCookieValidation(
            this IServiceCollection services, AppSettings settings)
        {
            services.Configure<SecurityStampValidatorOptions>(options =>
            {
                // The setting is in seconds. A value of 300 means the security stamp in the cookie
                // is checked again at most every five minutes.
                options.ValidationInterval = TimeSpan.FromSeconds(settings.CookieValidationInterval);
            });

            services.ReplaceRegistration<ISecurityStampValidator, CustomSecurityStampValidator>(ServiceLifetime.Scoped);

            services.ConfigureApplicationCookie(options =>
            {
                // The events type is resolved from the request services, so
                // TenantCookieAuthenticationEvents must be registered in the container. The expiry
                // setting is in minutes, so a value of 60 keeps the cookie for one hour.
                options.EventsType = typeof(TenantCookieAuthenticationEvents);
                options.ExpireTimeSpan = TimeSpan.FromMinutes(settings.CookieExpireMinutes);
            });

            return services;
        }

        /// <summary>
        /// Configures Caching from appsettings
        /// </summary>
        /// <param name="services"></param>
        /// <param name="settings"></param>
        /// <param name="dbConnection"></param>
        public static IServiceCollection AddCaching(this IServiceCollection services, AppSettings settings, string dbConnection)
        {
            LoadBalancerSettings loadBalancer = settings.LoadBalancerSettings;
            // SQL Server wins when both flags are set. A missing LoadBalancerSettings, or both
            // flags false, falls through to the in-process memory cache, which instances do not
            // share.
            if (loadBalancer?.UseSQLServerCache ?? false)
            {
                services.AddDistributedSqlServerCache(options =>
                {
                    options.ConnectionString = dbConnection;
                    // Entries live in the identity.CISCache table, which must already exist in the
                    // database the connection string points to.
                    options.SchemaName = "identity";
                    options.TableName = "CISCache";
                });
            }
            else if(loadBalancer?.UseRedis ?? false)
            {
                services.AddStackExchangeRedisCache(options =>
                {
                    // The two strings are joined as they are. For example, "cache:6379" and
                    // ",ssl=true" give "cache:6379,ssl=true", so the additional string must start
                    // with its own comma.
                    options.Configuration = loadBalancer.RedisConnectionString + loadBalancer.AdditionalRedisConfigString;
                });
            }
            else
                services.AddDistributedMemoryCache();
            return services;
        }

        public static IServiceCollection AddTicketStore(this IServiceCollection services, AppSettings settings)
        {
            if (settings.UseTicketStore)
            {
                services.AddSingleton<ITicketStore, DistributedCacheTicketStore>();
                // The provider is built from the registrations present at this moment, so
                // IDistributedCache and logging must already be registered. The instance resolved
                // here, not one from the application's final container, becomes the external
                // cookie's session store.
                var serviceProvider = services.BuildServiceProvider();
                var ticketStore = serviceProvider.GetService<ITicketStore>();
                services.ConfigureExternalCookie(options =>
                {
                    // With a session store set, the external cookie holds only the store key, and
                    // the ticket itself lives in the cache.
                    options.SessionStore = ticketStore;
                });
            }

            return services;
        }

        /// <summary>
        /// Performs migration at a startup
        /// </summary>
        /// <param name="serviceProvider"></param>
        /// <returns></returns>
        public static bool MigrateDatabase(this IServiceProvider serviceProvider)
        {
            var logger = serviceProvider.GetRequiredService<ILogger<Startup>>();
            var applicationDbContext = serviceProvider.GetRequiredService<ApplicationDbContext>();
            var configurationDbContext = serviceProvider.GetRequiredService<IdentityServerConfigurationDbContext>();
            var persistedGrantDbContext = serviceProvider.GetRequiredService<PersistedGrantDbContext>();

            // Existence is checked before migrating because Migrate creates a missing database,
            // after which this check would always return true.
            bool dbExists = applicationDbContext.Database.GetService<IRelationalDatabaseCreator>().Exists();

            logger.LogDebug($"Database already exists: {dbExists}.");

            logger.LogDebug("Migrating applicationDbContext...");
            // The three contexts are migrated one after another. An exception from any of them
            // stops the remaining migrations and propagates to the caller.
            applicationDbContext.Database.Migrate();

            logger.LogDebug("Migrating configurationDbContext...");
            configurationDbContext.Database.Migrate();

            logger.LogDebug("Migrating persistedGrantDbContext...");
            persistedGrantDbContext.Database.Migrate();

            logger.LogDebug("Migrations are done.");

            return dbExists;
        }

        /// <summary>
        /// Seeds database with default predefined data
        /// </summary>
        /// <param name="serviceProvider"></param>
        internal static async Task SeedDatabaseAsync(this IServiceProvider serviceProvider, bool dbExists)
        {
            var logger = serviceProvider.GetRequiredService<ILogger<Startup>>();

            // Seeding only follows the run that created the database. An existing database is left
            // unchanged even if it holds no data.
            if (dbExists)
            {
                logger.LogDebug("Database already exists, so no need to seed it again.");
                return;
            }

            var seeder = serviceProvider.GetRequiredService<ISeedDataService>();

            logger.LogDebug("Seeding database...");
            await seeder.SeedAllAsync();
        }

        /// <summary>
        /// Configure <see cref="IConfigurationBuilder"/> to use Azure Key Vault with a <see cref="IKeyVaultSecretManager"/>
        /// </summary>
        /// <param name="config">Configuration builder</param>
        /// <param name="prefix">Prefix to filter keyvault items that starts with this prefix</param>
        public static void UseAzureKeyVault(this IConfigurationBuilder config, string prefix)
        {
            // The vault address and client credentials come only from these environment variables,
            // not from the configuration being built.
            var keyVaultUrl = Environment.GetEnvironmentVariable("AzureKeyVaultURL");
            var clientIdKey = Environment.GetEnvironmentVariable("AzureKeyVaultClientId");
            var clientSecretKey = Environment.GetEnvironmentVariable("AzureKeyVaultClientSecret");

            config.AddAzureKeyVault(keyVaultUrl, clientIdKey, clientSecretKey, new MappingSecretManager(prefix));
        }

        private class MappingSecretManager : IKeyVaultSecretManager
        {
            private readonly string prefix;

            public MappingSecretManager(string prefix)
            {
                // The dash is added here, so a prefix of "Web" loads only secrets whose names
                // start with "Web-".
                this.prefix = prefix + "-";
            }

            public bool Load(SecretItem secret)
            {
                // The comparison against the dashed prefix is culture-aware and case-sensitive.
                return secret.Identifier.Name.StartsWith(this.prefix, StringComparison.InvariantCulture);
            }

            public string GetKey(SecretBundle secret)
            {
                // The prefix is stripped and each double dash becomes the configuration section
                // separator, so "Web-ConnectionStrings--Default" becomes
                // "ConnectionStrings:Default".
                return secret.SecretIdentifier.Name.Substring(this.prefix.Length).Replace("--", ":");
            }
        }
    }
}
