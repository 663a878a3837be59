/*
 * Declares two layers of execution-trail handling: an internal proxy that works from an execution
 * state context and returns tasks, and a public service that stores ActivityExecutionTrail entries
 * keyed by workflow path. The service can add and remove trails for one path, clear all of them,
 * and read them back for one path or for every path.
 */
using System.Collections.Concurrent;
using System.Threading.Tasks;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Debugger.Execution.Models;
using UiPath.Studio.Plugin.Workflow.Debugger.Navigation.Models;
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Execution.Services
{
    internal interface IExecutionTrailProxy
    {
        /// <summary>
        /// Adds the execution trail for the specified context into the ExecutionTrailService.
        /// </summary>
        /// <param name="context">The state of the current execution. </param>
        Task<ActivityExecutionTrail> AddExecutionTrail(IExecutionStateContext context);

        Task Clear();

        Task UpdateExecutionState(IExecutionStateContext context);
    }

    public interface IExecutionTrailService
    {
        void AddExecutionTrail(ActivityExecutionTrail executionTrail);

        void RemoveExecutionTrail(string workflowPath);

        void Clear();

        System.Collections.Generic.IEnumerable<ActivityExecutionTrail> GetExecutionTrail(string workflowPath);

        /// <summary>
        /// Trails are grouped per string key in HashSets, so within one key a trail appears at most
        /// once under the set's equality rules.
        /// </summary>
        System.Collections.Generic.Dictionary<string, System.Collections.Generic.HashSet<ActivityExecutionTrail>> GetExecutionTrails();

        /// <summary>
        /// Has the same shape as ICoverableActivityReader.GetCoverableActivityIds, but returns a
        /// List rather than a lazy IEnumerable.
        /// </summary>
        System.Collections.Generic.List<string> GetCoverableActivityIds(string workflowPath);
    }
}
