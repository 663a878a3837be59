// Stand-in for the robot's activities API: the contract by which a package names its own SignalR
// commands to the robot's hub client, which registers a handler for each name.
using System.Collections.Generic;

namespace UiPath.Robot.Activities.Api
{
    public interface ISignalrCommandNameResolver
    {
        /// <summary>The name of the command that carries one chunk of a larger command.</summary>
        string PartialCommand { get; }

        /// <summary>The name of the command that tells that the other side has left.</summary>
        string PeerDisconnectedCommand { get; }

        IEnumerable<string> GetCommandNames();

        /// <summary>The id of the named command, or null when the name is not one of these commands.</summary>
        int? GetCommandId(string commandName);

        /// <summary>The name of the command with this id; null for a null id.</summary>
        string GetCommandName(int? commandId);
    }
}
