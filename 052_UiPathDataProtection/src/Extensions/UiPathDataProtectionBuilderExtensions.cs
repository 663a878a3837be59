/*
 * Binds the "EncryptionSettings" configuration section and registers the data protection provider
 * together with the key provider that the settings select. Per-tenant Key Vault keys are used only
 * when EncryptionKeyPerTenant is true and the provider setting is AzureKeyVault. In every other
 * case the single configured key from ConfigFileKeyProvider is used.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using UiPath.DataProtection.AzureKeyVault;

namespace UiPath.DataProtection.Extensions;

public static class UiPathDataProtectionBuilderExtensions
{
    public const string AzureKeyVaultEncryptionKeyProvider = "AzureKeyVault";

    /// <summary>
    /// Register UiPath IdentityServer data protection services into the container.
    /// </summary>
    /// <param name="services"></param>
    /// <param name="configuration"></param>
    /// <returns></returns>
    public static IServiceCollection AddUiPathDataProtection(
        this IServiceCollection services,
        IConfiguration configuration)
    {
        var section = configuration.GetSection("EncryptionSettings");
        // The settings are read at registration, so the provider choice is fixed for the
        // container's lifetime.
        var settings = section.Get<EncryptionSettings>();

        services.Configure<EncryptionSettings>(section);
        services.AddScoped<IUiPathDataProtectionProvider, UiPathDataProtectionProvider>();

        // Turning on EncryptionKeyPerTenant with any other provider value still uses the
        // config-file key. UiPathDataProtectionProvider then reads per-tenant identifiers that
        // ConfigFileKeyProvider ignores.
        if (settings.EncryptionKeyPerTenant &&
            settings.MultiTenantEncryptionKeyProvider == EncryptionKeyProvider.AzureKeyVault)
        {
            services.AddScoped<IAzureKeyVaultClient, AzureKeyVaultClient>();
            // Because this is scoped, the key cache in AzureKeyVaultKeyProvider lasts only for one
            // scope.
            services.AddScoped<IKeyProvider, AzureKeyVaultKeyProvider>();
        }
        else
        {
            // As a singleton, the config key is decoded once, on first resolution.
            services.AddSingleton<IKeyProvider, ConfigFileKeyProvider>();
        }

        return services;
    }
}
