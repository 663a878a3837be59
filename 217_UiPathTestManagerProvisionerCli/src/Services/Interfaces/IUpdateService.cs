/*
 * Updates to the latest version from an app settings path; the connection parameters are optional.
 */
using System.Threading.Tasks;
using UiPath.TestManager.Provisioner.Cli.DTOs;

namespace UiPath.TestManager.Provisioner.Cli.Services.Interfaces;

public interface IUpdateService
{
    Task UpdateToLatest(string appSettingsPath, ConnectionStringParameters parameters = null);
}
