/*
 * Each implementer supplies one System.CommandLine Command through GetCommand.
 */
using System.CommandLine;

namespace UiPath.TestManager.Provisioner.Cli.Commands.Interfaces
{
    public interface ICommandProvider
    {
        Command GetCommand();
    }
}
