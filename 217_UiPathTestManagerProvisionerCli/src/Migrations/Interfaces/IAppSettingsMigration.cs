using System.Threading.Tasks;
using UiPath.TestManager.Provisioner.Cli.DTOs;

namespace UiPath.TestManager.Provisioner.Cli.Migrations.Interfaces;

/// <summary>
/// Used to perfom changes on an AppSettings object and return a boolean wheter or not any changes were done
/// </summary>
public interface IAppSettingsMigration : IMigration
{
    /// <summary>
    /// Returns true only when the settings were changed, so the caller can skip writing the file
    /// when nothing changed.
    /// </summary>
    public Task<bool> MigrateAsync(AppSettings appSettings);
}
