/*
 * Fills the encryption-key migration options from the "appSettings" configuration section, falling
 * back to fixed defaults for any key that is absent.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;

namespace UiPath.Orchestrator.DataProtection.AzureKeyVault.Common;

public class ConfigureEncKeysMigrationOptions : IConfigureOptions<EncryptionKeysMigrationOptions>
{
    private readonly IConfiguration _appSettings;
    public ConfigureEncKeysMigrationOptions(IConfiguration configuration)
    {
        // Keys are read relative to this section, so the dots in names such as
        // "EncryptionKeyPerTenant.ReadBatch.Size" are literal parts of the key, not nested
        // sections, which use ':'.
        _appSettings = configuration.GetSection("appSettings");
    }

    public void Configure(EncryptionKeysMigrationOptions options)
    {
        // GetValue returns the default only when the key is missing.
        options.ReadBatchSize = _appSettings.GetValue("EncryptionKeyPerTenant.ReadBatch.Size", defaultValue: 4900);
        options.UpdateBatchSize = _appSettings.GetValue("EncryptionKeyPerTenant.UpdateBatch.Size", defaultValue: 500);
        options.AKVThrottleLimit = _appSettings.GetValue("EncryptionKeyPerTenant.AkvThrottle.Limit", defaultValue: 1000);
    }
}
