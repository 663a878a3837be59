/*
 * Registers the `IConfigCryptoProvider` service. If the signing-credential section is absent, it
 * registers a pass-through provider. Otherwise it binds the signing and encryption options
 * sections and registers the certificate-backed provider.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace UiPath.ConfigCrypto.Provider;

public static class ConfigCryptoExtension
{
    public static IServiceCollection AddConfigCrypto(this IServiceCollection services, IConfiguration configuration, string signingSettingsKey = "AppSettings:SigningCredentialSettings")
    {
		var signingSection = configuration.GetSection(signingSettingsKey);

        // `Exists()` is false when the section has neither a value nor children, so an empty
        // section also gets the pass-through.
        if (!signingSection.Exists())
        {
			services.AddSingleton<IConfigCryptoProvider, NullConfigCryptoProvider>();
			return services;
		}

        services.Configure<SigningCredentialSettings>(signingSection);
        services.Configure<ConfigEncryptionSettings>(configuration.GetSection("ConfigEncryptionSettings"));
        // A singleton keeps one instance, so the key made by `SymmetricEncrypt` is the same one
        // `ChangeConfiguration` writes out.
        services.AddSingleton<IConfigCryptoProvider, ConfigCryptoProvider>();

        return services;
    }
}
