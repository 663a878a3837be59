/*
 * Starts a job in Orchestrator for a process given by name, on a given number of robots or on all
 * of them. The name is first resolved to a release key, the robot count is turned into a start
 * strategy, and the start request is sent; an empty list of created jobs is treated as failure.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.OrchestratorClient.Utilities;
using UiPath.Orchestrator.Client.Models;
using UiPath.Core.Activities.Orchestrator;
using UiPath.Core.Activities.Utilities;
using UiPath.Core.Activities.Properties;

namespace UiPath.Core.Activities
{
    public class StartJob : BaseOrchestratorClientActivity
    {
        protected override string BaseUriKeyName => "MonitoringSvcUrl";

        #region Properties

        #region Inputs

        [Category("Input")]
        [RequiredArgument]
        public InArgument<string> ProcessName { get; set; }

        [Category("Input")]
        public InArgument<int> NumberOfRobots { get; set; }

        #endregion

        #endregion

        #region Protected Methods

        protected override async Task ExecuteAsync(OrchestratorActivitiesClient orchestratorClient, AsyncCodeActivityContext context, CancellationToken ct)
        {
            var processName = ProcessName.GetIfNotNullOrEmpty(context) ?? throw new ArgumentValueNotSetException(nameof(ProcessName));
            var noRobots = NumberOfRobots.Get(context);
            await StartJobAsync(orchestratorClient, processName, noRobots, ct);
        }

        internal async Task StartJobAsync(OrchestratorActivitiesClient orchestratorClient, string processName, int noOfRobots, CancellationToken ct)
        {
            // The release key is looked up before the robot count is validated, so a negative
            // count still costs one lookup.
            var releaseKey = await orchestratorClient.GetReleaseKeyByName(processName, ct);
            if (noOfRobots < 0)
            {
                throw new ArgumentException(nameof(noOfRobots));
            }
            // Zero means all robots: strategy All with count -1; a count of 3 gives strategy
            // RobotCount with 3.
            var startStrategy = noOfRobots == 0 ? StartProcessDtoStrategy.All : StartProcessDtoStrategy.RobotCount;
            if(startStrategy == StartProcessDtoStrategy.All)
            {
                noOfRobots = -1;
            }
            var startJobParameters = new StartJobParameters(
                new StartProcessDto(releaseKey, startStrategy, null, noOfRobots, StartProcessDtoSource.Manual));

            var createdJob = (await orchestratorClient.Jobs.StartJobsWithHttpMessagesAsync(startJobParameters, null, ct)).Body.Value;
            // No jobs back from the start call raises InvalidOperationException formatted with the
            // text "releaseKey".
            if (!createdJob.Any())
            {
                throw new InvalidOperationException(string.Format(UiPath.Core.Activities.Properties.Resources.InvalidResultFor, nameof(releaseKey)));
            }
        }

        #endregion private
    }
}
