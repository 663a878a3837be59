using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using UiPath.DataProtection.AzureKeyVault;

namespace UiPath.DataProtection.Extensions
{
    /// <summary>
    /// Extension methods for <see cref="IServiceCollection"/>.
    /// </summary>
    public static class UiPathDataProtectionBuilderExtensions
    {
        public const string AzureKeyVaultEncryptionKeyProvider = "AzureKeyVault";

        /// <summary>
        /// Adds data protection to the application.
        /// </summary>
        /// <param name="services">The service collection.</param>
        /// <param name="configuration">The application configuration.</param>
        /// <returns>Returns the service collection that it was called on.</returns>
        public static IServiceCollection AddUiPathDataProtection(this IServiceCollection services,
            IConfiguration configuration)
        {
            // Get the encryption settings
            var encryptionSettingsSection = configuration.GetSection("EncryptionSettings");
            // Bound eagerly to choose the key provider at registration; a missing section gives
            // null and the next check throws.
            var encryptionSettings = encryptionSettingsSection.Get<EncryptionSettings>();
            services.Configure<EncryptionSettings>(encryptionSettingsSection);

            // Scoped because it depends on the scoped database context.
            services.AddScoped<IUiPathDataProtectionProvider, UiPathDataProtectionProvider>();

            if (encryptionSettings.EncryptionKeyPerTenant &&
                encryptionSettings.MultiTenantEncryptionKeyProvider ==
                EncryptionKeyProvider.AzureKeyVault)
            {
                //encryption key per tenant and multi tenant encryption key provider is azure key vault
                services.AddScoped<IAzureKeyVaultClient, AzureKeyVaultClient>();
                // Scoped like the vault client, so its key cache lasts only one scope.
                services.AddScoped<IKeyProvider, AzureKeyVaultKeyProvider>();
            }
            else
            {
                // A singleton is enough because the settings key is read once and never changes.
                services.AddSingleton<IKeyProvider, ConfigFileKeyProvider>();
            }

            return services;
        }
    }
}
