namespace UiPath.TestManager.Provisioner.Cli.DTOs.Interfaces;

/// <summary>
/// A settings file model that the settings service reads and writes as a whole.
/// </summary>
public interface IAppSettings
{
}
