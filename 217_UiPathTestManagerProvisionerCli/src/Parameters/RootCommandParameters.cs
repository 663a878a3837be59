/*
 * Base class holding the Lang integer, which the command parameter classes inherit.
 */
namespace UiPath.TestManager.Provisioner.Cli.Parameters;

public class RootCommandParameters
{
    public int Lang { get; set; }
}
