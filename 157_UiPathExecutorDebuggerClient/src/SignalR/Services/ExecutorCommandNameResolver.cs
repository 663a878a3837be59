using System;
using System.Collections.Generic;
using UiPath.Executor.Debugger.Client.SignalR.Models;
using UiPath.Robot.Activities.Api;

namespace UiPath.Executor.Debugger.Client.SignalR.Services;

/// <summary>
/// Custom signalr command name resolver for the custom commands used by the executor
/// </summary>
public class ExecutorCommandNameResolver : ISignalrCommandNameResolver
{
    /// <summary>
    /// The name is the enum member's identifier, so renaming a member of ExecutorCommandType
    /// changes the wire name both peers must agree on.
    /// </summary>
    public string PartialCommand => ExecutorCommandType.PartialCommand.ToString();
    public string PeerDisconnectedCommand => ExecutorCommandType.PeerDisconnected.ToString();

    /// <summary>
    /// Returns the names for all the custom commands
    /// </summary>
    /// <remarks>
    /// May include names of commands that are also known by UiPath.OrchestratorSignalrHub.Client.
    /// </remarks>
    /// <returns>list of custom commands</returns>
    public IEnumerable<string> GetCommandNames()
    {
        // Enum.GetValues yields one entry per defined value, so two members sharing a number
        // appear twice, each printed with the same ToString name.
        foreach (ExecutorCommandType command in Enum.GetValues(typeof(ExecutorCommandType)))
        {
            // Deferred iteration means the names are produced only when the caller enumerates.
            yield return command.ToString();
        }
    }

    /// <inheritdoc />
    public int? GetCommandId(string commandName) =>
        Enum.TryParse(commandName, out ExecutorCommandType commandType) ? (int?)commandType : null;

    /// <inheritdoc />
    public string GetCommandName(int? commandId) => commandId is null ? null : ((ExecutorCommandType)commandId.Value).ToString();
}
