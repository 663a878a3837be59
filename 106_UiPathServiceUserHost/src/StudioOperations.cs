/*
 * Handles Studio's requests to the attended robot through the attended service proxy: robot info,
 * running and stopping jobs, publishing packages, resource URLs, access tokens and process lookup.
 * Most calls first run Prepare, which records the caller for event callbacks, registers its
 * process and starts or refreshes the session. Running jobs are tracked by job id in a
 * cancellation helper, so StopJob can cancel them. Changes to the Orchestrator info are pushed to
 * the registered Studio callbacks.
 */
using UiPath.Models;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.CoreIpc;
using UiPath.NuGet;
using UiPath.Service.Api;
using UiPath.Service.Core;
using UiPath.Service.Core.Utils;
using UiPath.Shared;

namespace UiPath.Service.UserHost
{
    public class StudioOperations : IStudioOperations
    {
        private readonly AttendedServiceProxy _proxy;
        /// <summary>
        /// Maps a job id to the cancellation of its running RunJob call.
        /// </summary>
        private readonly CancellationHelper<Guid> _cancelHelper = new CancellationHelper<Guid>();
        /// <summary>
        /// Studio callbacks collected by Prepare and used for robot-info change events.
        /// </summary>
        private readonly Callbacks<IStudioEvents> _studio = new Callbacks<IStudioEvents>();
        public StudioOperations(AttendedServiceProxy attended)
        {
            _proxy = attended;
            _proxy.OrchestratorInfoChanged += EmitRobotInfoChanged;
        }

        private async Task Prepare(ClientProcessMessage message, CancellationToken ct = default)
        {
            _studio.TryRegister(message, out _);
            _proxy.RegisterClientProcess(message.ClientPid);
            await _proxy.BeginOrUpdateSession(ct);
        }

        public async Task<RobotInfo> GetRobotInfoCore(ClientProcessMessage message, CancellationToken ct)
        {
            try
            {
                await Prepare(message, ct);
            }
            catch (RemoteException ex) when (AttendedServiceProxyUtils.IsNoUserSessionException(ex))
            {
                return new RobotInfo
                {
                    LicenseException = new Error(ex),
                    OrchestratorMandatesLocalLicense = AttendedServiceProxyUtils.IsNoLocalLicenseException(ex),
                    IsOrchestratorCommunityEdition = _proxy.OrchestratorInfo.IsOrchestratorCommunityEdition
                };
            }
            // On success the flags come from the current session and the Orchestrator info.
            return new RobotInfo
            {
                Offline = _proxy.OrchestratorInfo.Offline(),
                OrchestratorMandatesLocalLicense = _proxy.Session.IsExternalLicensed,
                IsOrchestratorCommunityEdition = _proxy.OrchestratorInfo.IsOrchestratorCommunityEdition,
                RobotType = _proxy.Session.RobotType
            };
        }

        public Task<RobotInfo> GetRobotInfo(ClientProcessMessage message) => GetRobotInfoCore(message, default);

        private void EmitRobotInfoChanged(OrchestratorInfo info) => _studio.Invoke(s => s.OnRobotInfoChanged(new RobotInfoChangedArgs
        {
            Offline = info.Offline()
        }));

        /// <summary>
        /// The job model's id is the key that StopJob cancels by.
        /// </summary>
        public Task<RunJobResult> RunJob(RunJobArgs args) => _cancelHelper.Invoke(args.JobModel.Id, async ct =>
        {
            try
            {
                // Preparation goes through WithShortWait with a one-second span before the job
                // starts.
                await Prepare(args, ct).WithShortWait(TimeSpan.FromSeconds(1));
                // Only an explicit false from the session turns off server notification for Studio
                // runs; a null session leaves the job model unchanged.
                if (args.FromStudio && _proxy.Session?.StudioNotifyServer == false)
                {
                    args.JobModel.NotifyServer = false;
                }
                return Result(await AttendedServiceProxyUtils.RunJob(_proxy, args.JobModel, password: args.Password, ct: ct));
            }
            catch (OperationCanceledException ex)
            {
                // Cancellation, whether from StopJob or during preparation, is returned as a
                // canceled result rather than thrown.
                return Result(JobResult.CanceledResult(default, ex));
            }
        });

        public async Task StopJob(Guid jobId)
        {
            // Cancels the token of the RunJob call that has this id.
            _cancelHelper.Cancel(jobId);
        }

        public async Task<bool> PublishPackage(PublishPackageArgs args)
        {
            await Prepare(args);
            await _proxy.PublishPackage(args.FeedUrl, args.PackFilePath, args.TimeoutSeconds);
            return true;
        }

        public async Task<string> GetResourceUrl(GetResourceUrlArgs args, CancellationToken ct)
        {
            await Prepare(args, ct);
            return await _proxy.GetResourceUrl(args.Scope);
        }

        public async Task<string> GetAccessToken(GetAccessTokenArgs args, CancellationToken ct)
        {
            await Prepare(args, ct);
            return await _proxy.GetAccessToken(args.Scope, args.Refresh, ct);
        }

        public async Task<PublishedProcess> GetProcessForCommandLine(GetProcessForCommandLineArgs args)
        {
            await Prepare(args);
            // Forces a fresh process list instead of the cache, then picks the process by package
            // id and folder path.
            var processes = await _proxy.GetProcesses(refreshMode: RefreshMode.ForceUpdate);
            return processes.ById(args.PackageId, args.FolderPath);
        }

        /// <summary>
        /// Goes to the proxy without Prepare, as do the version and persistence-file calls.
        /// </summary>
        public Task<IReadOnlyCollection<NuGetFeed>> GetFeeds() => _proxy.GetFeeds();

        public async Task<string> GetRobotVersion() => AssemblyUtils.DeploymentVersion;

        public Task RemovePersistenceFile(Guid persistenceId) => _proxy.RemovePersistenceFile(persistenceId);

        /// <summary>
        /// An exception is passed on only for faulted jobs; SuspendedId falls back to the default
        /// value when there is no suspended info.
        /// </summary>
        private static RunJobResult Result(JobResult result) => new RunJobResult
        {
            Status = result.Status,
            Exception = result.Status == CompletedStatus.Faulted ? result.Exception : null,
            SuspendedId = result.SuspendedInfo?.InstanceId ?? default,
            SerializedOutput = result.GetSimpleSerializedOutput(),
            FaultedDetails = result.FaultedDetails
        };
    }
}
