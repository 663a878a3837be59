/*
 * Parameters holding the single Value string for the value command.
 */
namespace UiPath.TestManager.Provisioner.Cli.Parameters;

public class ObfuscatorValueCommandParameters : RootCommandParameters
{
    public string Value { get; set; }
}
