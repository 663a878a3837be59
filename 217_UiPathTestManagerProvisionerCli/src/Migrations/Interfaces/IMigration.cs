namespace UiPath.TestManager.Provisioner.Cli.Migrations.Interfaces;

/// <summary>
/// A step that changes a settings file on install or update.
/// </summary>
public interface IMigration
{
}
