/*
 * Queries Orchestrator for jobs matching an optional filter, expanding Release and selecting a
 * fixed set of fields, with one page bounded by Top and Skip. ExecuteAsync reads and clamps the
 * arguments, then GetJobsAsync makes the call and maps each returned job to an OrchestratorJob.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Core.Activities.Orchestrator;
using UiPath.Core.Activities.Utilities;
using OrchestratorJob = UiPath.Models.OrchestratorJob;
using UiPath.Orchestrator.Client.Models;
using UiPath.OrchestratorClient.Utilities;

namespace UiPath.Core.Activities
{
    public class GetJobs : BaseOrchestratorClientActivity<IEnumerable<OrchestratorJob>>
    {
        /// <summary>
        /// Joined with commas into the select clause, giving
        /// "Release,Source,StartTime,EndTime,State,Id".
        /// </summary>
        private static readonly string[] SelectAttributes = { "Release", "Source", "StartTime", "EndTime", "State", "Id" };

        public override string BaseUriKeyName => "MonitoringSvcUrl";

        #region Properties

        #region Inputs

        [Category("Input")]
        public InArgument<string> Filter { get; set; }

        #endregion

        #region Pagination

        [Category("Pagination")]
        public InArgument<int> Top { get; set; }

        [Category("Pagination")]
        public InArgument<int> Skip { get; set; }

        #endregion

        #endregion

        #region Constructors

        public GetJobs() { }

        #endregion

        #region Protected Methods

        protected override async Task<IEnumerable<OrchestratorJob>> ExecuteAsync(OrchestratorActivitiesClient orchestratorClient,
                                                                                 AsyncCodeActivityContext context, CancellationToken ct)
        {
            var filter = Filter.Get(context);
            // Top defaults to 100 and is capped at 100, so a Top of 250 requests 100 jobs while 30
            // requests 30.
            var top = context.GetValueOrDefault(Top, 100);
            if (top > 100)
            {
                top = 100;
            }
            var skip = Skip.Get(context);
            return await GetJobsAsync(orchestratorClient, SelectAttributes, filter, top, skip, ct);
        }

        /// <summary>
        /// top and skip are nullable here, though ExecuteAsync always passes values for both.
        /// </summary>
        internal async Task<IEnumerable<OrchestratorJob>> GetJobsAsync(OrchestratorActivitiesClient orchestratorClient, IEnumerable<string> attributes,
                                                                       string filter, int? top, int? skip, CancellationToken ct)
        {
            var expand = "Release";
            var select = string.Join(",", attributes);
            var response = await orchestratorClient.Jobs.GetJobsWithHttpMessagesAsync(expand, filter, select, null, top, skip, null, null, ct);
            // ToArray materializes the mapped jobs so the result is not a lazy query over the
            // response body.
            return response.Body.Value.Select(job => job.ToOrchestratorJob())
                       .ToArray();
        }

        #endregion private
    }
}
