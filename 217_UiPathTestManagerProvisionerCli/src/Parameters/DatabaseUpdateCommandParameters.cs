/*
 * Database command parameters plus an optional target Version, which is null when none is given.
 */
namespace UiPath.TestManager.Provisioner.Cli.Parameters;

public class DatabaseUpdateCommandParameters : DatabaseCommandParameters
{
    public long? Version { get; set; }
}
