/*
 * Reuses SettingsParser unchanged, with its section search aimed at elements named appSettings, in
 * any case.
 */
using DataMigrator.Cli.Migrators.WebConfigMigrator;
using Serilog;

namespace DataMigrator.Cli.Migrators.ConfigMigrator;

public class WebConfigAppSettingsParser : SettingsParser
{
    protected override string Section => "appSettings";

    public WebConfigAppSettingsParser(ILogger logger)
        : base(logger)
    {
    }
}
