using System.Threading.Tasks;
using UiPath.TestManager.Provisioner.Cli.DTOs;

namespace UiPath.TestManager.Provisioner.Cli.Migrations.Interfaces;

/// <summary>
/// Used to perform custom actions on an AppSettings object, after the fluentmigration database migration were done and the AppSettings object was plugged with its data
/// </summary>
public interface IInitialConfigurationMigration : IMigration
{
    /// <summary>
    /// Runs after the database migrations, on settings already filled with their data.
    /// </summary>
    public Task Migrate(AppSettings appSettings, ConfigurationData configurationData);
}
