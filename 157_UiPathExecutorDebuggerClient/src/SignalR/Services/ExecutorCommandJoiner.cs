/*
 * Rebuilds commands that arrived split into pieces. Pieces are cached per correlation id in a list
 * sorted by index. When the number held equals the count the pieces declare, the group is removed
 * from the cache and the pieces are concatenated in index order. Non-partial commands are wrapped
 * unchanged, so TryJoin returns true for them at once.
 */
using System;
using UiPath.Executor.Debugger.Client.SignalR.Models;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace UiPath.Executor.Debugger.Client.SignalR.Services
{
    public class ExecutorCommandJoiner: IExecutorCommandJoiner
    {
        /// <summary>
        /// The concurrent dictionary handles groups being created from several threads; each
        /// group's list is guarded by locking the list itself.
        /// </summary>
        private ConcurrentDictionary<Guid, SortedList<int, PartialExecutorCommand>> _cache = new ();

        public ExecutorCommandJoiner()
        {
        }

        public bool TryJoin(ExecutorCommandType commandType, string json, out ReconstructedExecutorCommand fullCommand)
        {
            if(IsPartialCommand(commandType))
            {
                fullCommand = TryBuildFullCommand(json);
            }
            else
            {
                fullCommand = WrapAsFullCommand(commandType, json);
            }
            return fullCommand != null;
        }

        private ReconstructedExecutorCommand TryBuildFullCommand(string json)
        {
            PartialExecutorCommand partialCommand = JsonConvert.DeserializeObject<PartialExecutorCommand>(json);
            var partialCommands = EnsureCommandListExists(partialCommand.CorrelationId);
            lock(partialCommands)
            {
                // A repeated index makes SortedList.Add throw, so a duplicate piece fails the
                // call.
                partialCommands.Add(partialCommand.Index, partialCommand);
                if(IsComplete(partialCommands))
                {
                    // Example: pieces of Count 3 arriving as 2, 0, 1 complete on the third; they
                    // are joined as 0, 1, 2 and the group is dropped.
                    _cache.TryRemove(partialCommand.CorrelationId, out _);
                    return JoinPartialCommands(partialCommands);
                }
                return null;
            }
        }

        private static bool IsPartialCommand(ExecutorCommandType commandType) => commandType == ExecutorCommandType.PartialCommand;

        /// <summary>
        /// Completeness uses the Count of the lowest-index piece; indexes are not checked to run
        /// from 0 to Count-1.
        /// </summary>
        private bool IsComplete(SortedList<int, PartialExecutorCommand> commands) => commands.Any() && commands.Count == commands.First().Value.Count;

        private ReconstructedExecutorCommand JoinPartialCommands(SortedList<int, PartialExecutorCommand> commands)
        {
            var fullCommand = new ReconstructedExecutorCommand
            {
                ExecutorCommandType = commands.First().Value.ExecutorCommandType,
                FullJson = string.Join(string.Empty, commands.Select(c => c.Value.PartialRawData))
            };
            return fullCommand;
        }

        private SortedList<int, PartialExecutorCommand> EnsureCommandListExists(Guid correlationId) => 
            _cache.GetOrAdd(correlationId, id => new SortedList<int, PartialExecutorCommand>());

        private ReconstructedExecutorCommand WrapAsFullCommand(ExecutorCommandType commandType, string json) =>
            new ReconstructedExecutorCommand
            {
                ExecutorCommandType = commandType,
                FullJson = json
            };
    }
}
