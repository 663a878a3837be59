/*
 * Turns a process name into a release Key through a filtered Releases query, and maps Orchestrator
 * job DTOs to the library's OrchestratorJob. Job state goes through a private switch that falls
 * back to Pending for a missing or unlisted state.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Rest;
using UiPath.Core.Activities.Properties;
using UiPath.Models;
using UiPath.Orchestrator.Client;
using UiPath.Orchestrator.Client.Models;

namespace UiPath.OrchestratorClient.Utilities
{
    public static class JobExtensionMethods
    {
        public static async Task<string> GetReleaseKeyByName(
            this UiPathWebApi orchestratorClient, string processName, CancellationToken ct)
        {
            if (string.IsNullOrWhiteSpace(processName))
                throw new ArgumentException(nameof(processName));
            
            // The filter doubles single quotes to escape the OData literal, and only Key and Name
            // are selected, since only these two are read.
            var response = await orchestratorClient.Releases.GetReleasesWithHttpMessagesAsync(null, $"Name eq '{processName.Replace("'", "''")}'", "Key,Name", null, null, null, null, null, ct);
            // First throws InvalidOperationException when no release name matches, ignoring case.
            // As a result, the null check below catches only a matched release that has no Key.
            var link = response.Body.Value.First(r => string.Equals(r.Name, processName, StringComparison.OrdinalIgnoreCase))?.Key;
            if (link == null)
                throw new ArgumentException(string.Format(Resources.InvalidResultFor, nameof(processName)));

            return link;
        }

        /// <summary>
        /// Process, package and environment names come out null when Release is null. A job without
        /// a State is reported as Pending.
        /// </summary>
        public static OrchestratorJob ToOrchestratorJob(this JobDto jobDto)
        {
            return new OrchestratorJob
            {
                ProcessName = jobDto.Release?.Name,
                PackageName = jobDto.Release?.ProcessKey,
                EnvironmentName = jobDto.Release?.EnvironmentName,
                StartTime = jobDto.StartTime,
                EndTime = jobDto.EndTime,
                State = jobDto.State.HasValue ? jobDto.State.Value.ToOrchestratorJobStatus() : JobState.Pending,
                Source = jobDto.Source,
                Id = jobDto.Id
            };
        }

        private static JobState ToOrchestratorJobStatus(this JobDtoState status)
        {
            switch (status)
            {
                case JobDtoState.Faulted:
                    return JobState.Faulted;
                case JobDtoState.Pending:
                    return JobState.Pending;
                case JobDtoState.Running:
                    return JobState.Running;
                case JobDtoState.Stopped:
                    return JobState.Stopped;
                case JobDtoState.Stopping:
                    return JobState.Stopping;
                case JobDtoState.Successful:
                    return JobState.Successful;
                case JobDtoState.Terminating:
                    return JobState.Terminating;
                // Any state without a case above is reported as Pending, the same as a missing
                // state.
                default:
                    return JobState.Pending;
            }
        }
    }
}
