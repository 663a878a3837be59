/*
 * Installs from configuration data, using the app settings file at the given path.
 */
using System.Threading.Tasks;
using UiPath.TestManager.Provisioner.Cli.DTOs;

namespace UiPath.TestManager.Provisioner.Cli.Services.Interfaces;

public interface IInstallService
{
    Task Install(ConfigurationData configurationData, string appSettingsPath);
}
