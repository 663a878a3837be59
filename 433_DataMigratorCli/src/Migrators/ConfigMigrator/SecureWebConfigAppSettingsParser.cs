/*
 * Reuses SettingsParser unchanged, only pointing its section search at elements named
 * secureAppSettings, in any case.
 */
using DataMigrator.Cli.Migrators.WebConfigMigrator;
using Serilog;

namespace DataMigrator.Cli.Migrators.ConfigMigrator;

public class SecureWebConfigAppSettingsParser : SettingsParser
{
    protected override string Section => "secureAppSettings";

    public SecureWebConfigAppSettingsParser(ILogger logger)
        : base(logger)
    {
    }
}
