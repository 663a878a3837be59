/*
 * Stops a given Orchestrator job by its Id using a soft stop or a kill. ExecuteAsync requires the
 * Job argument, and StopJobAsync checks that the job has an Id, maps Strategy to stop parameters
 * and sends the stop request for that Id.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Core.Activities.Orchestrator;
using UiPath.Core.Activities.Properties;
using UiPath.Core.Activities.Utilities;
using UiPath.Orchestrator.Client.Models;
using UiPath.OrchestratorClient.Utilities;
using OrchestratorJob = UiPath.Models.OrchestratorJob;


namespace UiPath.Core.Activities
{
    // Part 452 (same assembly) has a UiPath.Core.Resources namespace, which would hide this class.
    using Resources = UiPath.Core.Activities.Properties.Resources;
    public class StopJob : BaseOrchestratorClientActivity
    {
        /// <summary>
        /// Overrides BaseUriKeyName with "MonitoringSvcUrl", the same key GetJobs and StartJob use.
        /// </summary>
        protected override string BaseUriKeyName => "MonitoringSvcUrl";

        #region Properties

        [Category("Input")]
        [RequiredArgument]
        public InArgument<OrchestratorJob> Job { get; set; }

        [Category("Input")]
        public StopStrategy Strategy { get; set; }

        #endregion

        protected override async Task ExecuteAsync(OrchestratorActivitiesClient orchestratorClient, AsyncCodeActivityContext context, CancellationToken ct)
        {
            // An unset Job fails before any request with ArgumentValueNotSetException.
            var job = Job.GetIfNotNullOrEmpty(context) ?? throw new ArgumentValueNotSetException(nameof(Job));
            await StopJobAsync(orchestratorClient, job, Strategy, ct);
        }

        internal async Task StopJobAsync(OrchestratorActivitiesClient orchestratorClient, OrchestratorJob job, StopStrategy strategy, CancellationToken ct)
        {
            // A job without an Id cannot be addressed, so it is refused like a missing job, with
            // ArgumentNullException.
            if (job == null || job.Id == null)
            {
                throw new ArgumentNullException(
                    string.Format(Resources.EmptyRequiredArgumentErrorMessage, nameof(Job)));
            }
            var id = (long)job.Id;
            StopJobParameters stopJobParameters = ToStopJobParameters(strategy);
            await orchestratorClient.Jobs.StopJobByIdWithHttpMessagesAsync(id, stopJobParameters, null, ct);
        }

        /// <summary>
        /// Maps Stop to "SoftStop" and Kill to "Kill"; any other value yields parameters built with
        /// no strategy argument.
        /// </summary>
        private static StopJobParameters ToStopJobParameters(StopStrategy method)
        {
            StopJobParameters stopJobParameters;
            switch (method)
            {
                case StopStrategy.Stop:
                    stopJobParameters = new StopJobParameters("SoftStop");
                    break;
                case StopStrategy.Kill:
                    stopJobParameters = new StopJobParameters("Kill");
                    break;
                default:
                    stopJobParameters = new StopJobParameters();
                    break;
            }
            return stopJobParameters;
        }
    }
}
