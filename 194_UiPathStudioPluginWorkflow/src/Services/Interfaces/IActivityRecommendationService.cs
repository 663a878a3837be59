/*
 * Internal contract that asks for activity recommendations at an activity location within a
 * designer owner, cancellable by token.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.Contracts.Search;
using UiPath.Studio.Plugin.Workflow.Toolbox;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;
using UiPath.Studio.Plugin.Workflow.Shared.Search;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces
{
    interface IActivityRecommendationService
    {
        /// <summary>
        /// The result pairs a sequence of strings with a single string in one Tuple, read as Item1
        /// and Item2.
        /// </summary>
        Task<Tuple<IEnumerable<string>, string>> GetRecommendation(ActivityLocation activityLocation, IDesignerOwner designerOwner, CancellationToken ct);
    }
}
