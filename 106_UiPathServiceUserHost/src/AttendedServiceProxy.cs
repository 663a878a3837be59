#if WINDOWS
extern alias ChildSession;
#endif
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using UiPath.Robot.Core;
using Nito.AsyncEx;
using UiPath.Service.Api;
using UiPath.Service.Core;
using UiPath.Service.Core.Utils;
#if WINDOWS
using ChildSession::UiPath.ChildSession.Client;
#endif
using UiPath.CoreIpc;
using UiPath.Models;
using UiPath.Oidc;
using UiPath.Shared;
using UiPath.Shared.Threading;
using NamedPipeClientBuilder = UiPath.CoreIpc.NamedPipe.NamedPipeClientBuilder<UiPath.Service.Core.IAttendedService, UiPath.Service.Core.IAttendedEvents>;
using SessionIdMap =
   System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<System.Guid,
      UiPath.Service.Core.RunningJobStatus>>;

namespace UiPath.Service.UserHost
{
   /// <summary>
   /// Receives callbacks from the background service over the pipe and forwards them as events; the
   /// client set, job table and session are only touched from the given scheduler.
   /// </summary>
   public class AttendedServiceProxy : IAttendedEvents, IUserModeProxy, ISingleThreadedHostedService
   {
      private readonly IAttendedService _service;
      private readonly TaskScheduler _scheduler;
#if WINDOWS
      private readonly Lazy<IChildSessionClient> _childSessionClient;
#endif
      private readonly Lazy<UserOperations> _userOperations;

      private readonly HashSet<int> _clients = new HashSet<int>();
      private readonly Dictionary<Guid, RunningJobStatus> _jobs = new Dictionary<Guid, RunningJobStatus>();
      private readonly AsyncLock _sessionLock = new AsyncLock();

      public virtual OrchestratorInfo OrchestratorInfo { get; private set; } = new OrchestratorInfo();

      //just for moq
      protected AttendedServiceProxy()
      {
      }

      [System.Diagnostics.CodeAnalysis.SuppressMessage("Reliability", "CA2000:Dispose objects before losing scope", Justification = "<Pending>")]
      public AttendedServiceProxy(TaskScheduler scheduler, IServiceProvider provider)
      {
         _scheduler = scheduler;

         // The pipe must already exist and the proxy may impersonate; BeforeCall runs before each
         // call so a fresh connection re-registers this process first.
         _service = IpcHelpers.CreateProxy<IAttendedService, IAttendedEvents>(
            Api.Communication.RobotServicesPipe(),
            builder => builder.OnConnecting(builder.AllowImpersonation(), Api.Communication.RobotServicesPipeMustExist)
               .BeforeCall(BeforeCall)
               .CallbackInstance(this)
               .TaskScheduler(provider.GetRequiredService<TaskScheduler>()),
             provider);

#if WINDOWS
         _childSessionClient = new Lazy<IChildSessionClient>(() => provider.GetRequiredService<IChildSessionClient>());
#endif
         _userOperations = new Lazy<UserOperations>(() => provider.GetRequiredService<UserOperations>());
      }

      public virtual event Action<OrchestratorInfo> OrchestratorInfoChanged;
      public virtual event Action<RunningJobStatus> JobStatusUpdated;
      public virtual event Action<EndedJobStatus> JobCompleted;
      public virtual event Action EndedCurrentSession;
      public virtual IReadOnlyCollection<RunningJobStatus> Jobs => _jobs.Values;
      public virtual SessionInfo Session { get; private set; }

      public virtual bool HasSession => Session != null;

      async Task ISingleThreadedHostedService.StartAsync(CancellationToken cancellationToken)
      {
         // Waits at most one second for the first connection, so host start-up never blocks on the
         // service; Connect keeps retrying in the background.
         await Connect().WithShortWait(TimeSpan.FromSeconds(1));
         _scheduler.Run(async () =>
         {
            // Every 300 ms, a session with no registered client processes and no running jobs is
            // ended. Session is cleared before the call so the next pass does not end it again.
            while (true)
            {
               if (HasSession && !_clients.Any() && !_jobs.Any())
               {
                  Session = null;
                  _service.EndSession().TraceError();
               }
               await Task.Delay(300);
            }
            // ReSharper disable once FunctionNeverReturns
         }).TraceError();
      }
      Task ISingleThreadedHostedService.StopAsync(CancellationToken cancellationToken) => Task.CompletedTask;

      Task Connect() => _scheduler.Run(async () =>
      {
         // Retries every 3 seconds until the service accepts the connection; failures are only
         // traced.
         while (true)
         {
            try
            {
               await _service.Connect();
               break;
            }
            catch (Exception e)
            {
               Trace.TraceInformation(e.ToString());
               await Task.Delay(3000);
            }
         }
      });

      private async Task BeforeCall(CallInfo callInfo, CancellationToken ct)
      {
         // A new connection means the service may have restarted, so the cached session and job
         // statuses are dropped before registering this process again.
         if (callInfo.NewConnection)
         {
            Session = null;
            _jobs.Clear();
            await _service.RegisterUserService(EnvironmentUtils.CurrentProcessId);
         }
      }

      public virtual void RegisterClientProcess(int clientPid)
      {
         // A pid is registered once, so only one Exited handler is attached per process.
         if (_clients.Contains(clientPid))
         {
            return;
         }
         var process = Process.GetProcessById(clientPid);
         process.EnableRaisingEvents = true;
         // Exited fires on a thread pool thread; the removal is posted back to the scheduler so
         // _clients is never changed off it.
         process.Exited += (_, __) =>
         {
            _scheduler.Run(() =>
            {
               _clients.Remove(clientPid);
               process.Dispose();
            });
         };
         _clients.Add(clientPid);
      }

      public virtual async Task EndSession()
      {
         await _service.EndSession();

         EndedCurrentSession?.Invoke();
      }

      public virtual async Task BeginOrUpdateSession(CancellationToken ct = default)
      {
         // Serialises callers so concurrent begin or update requests cannot interleave their
         // writes to Session.
         using (await _sessionLock.LockAsync())
         {
            try
            {
               Session = await _service.BeginOrUpdateSession(ct: ct);
            }
            catch
            {
               // On any failure the cached session is cleared, so HasSession reports false rather
               // than a stale session.
               Session = null;
               throw;
            }
         }
      }

      public virtual Task<IReadOnlyCollection<PublishedProcess>> GetProcesses(
         RefreshMode refreshMode = RefreshMode.None, CancellationToken ct = default) => _service.GetProcesses(refreshMode, ct: ct);

      public virtual Task<PublishedProcess> GetProcessByKey(string processKey,
         CancellationToken ct = default) => _service.GetProcessByKey(processKey, ct: ct);

      public virtual Task InstallProcess(PublishedProcess process,
         CancellationToken ct = default) =>
        _service.InstallProcess(new Message<PublishedProcess>(process)
         {
            RequestTimeout = Api.Communication.Settings.InstallPackageTimeout
         }, ct);

      public virtual Task StartJob(JobModel jobModel, string password = null) => _service.StartJob(jobModel, password);
      public virtual Task StopJob(Guid jobId) => _service.StopJob(jobId);
      public virtual Task PauseJob(Guid jobId) => _service.PauseJob(jobId);
      public virtual Task ResumeJob(Guid jobId) => _service.ResumeJob(jobId);
      public virtual Task RemovePersistenceFile(Guid persistenceId) => _service.RemovePersistenceFile(persistenceId);
      public virtual Task<IReadOnlyCollection<NuGetFeed>> GetFeeds() => _service.GetFeeds();
      public virtual Task PublishPackage(string feedUrl, string packFilePath, int timeoutSeconds) => _service.PublishPackage(feedUrl, packFilePath, timeoutSeconds);
      public virtual Task<string> GetAccessToken(string scope, bool force = false, CancellationToken ct = default) => _service.GetAccessToken(scope, force, ct: ct);
      public virtual Task<string> GetResourceUrl(string scope) => _service.GetResourceUrl(scope);

      async Task<bool> IAttendedEvents.OrchestratorInfoChanged(OrchestratorInfo info)
      {
         // Subscribers are only notified when the info really changed; repeated identical pushes
         // are ignored.
         if (!info.Equals(OrchestratorInfo))
         {
            OrchestratorInfo = info;
            OrchestratorInfoChanged?.Invoke(info);
         }
         return true;
      }

      async Task IAttendedEvents.JobStatusUpdated(RunningJobStatus status)
      {
         // Inserts or overwrites by job id; JobCompleted removes the entry, which lets the idle
         // loop end the session.
         _jobs[status.JobId] = status;
         JobStatusUpdated?.Invoke(status);
      }

      async Task IAttendedEvents.JobCompleted(EndedJobStatus status)
      {
         _jobs.Remove(status.JobId);
         JobCompleted?.Invoke(status);
      }

      async Task<int> IUserModeProxy.StartProcessInSession(StartProcessParameters processParameters, CancellationToken ct)
      {
         // Child-session starts go to the child session client; everything else starts directly in
         // this user's session.
         if (processParameters.TargetSession == TargetSession.UserChildSession)
         {
#if WINDOWS
            return await _childSessionClient.Value.StartProcessInChildSession(
               new ChildSession::UiPath.Models.StartProcessParameters(processParameters.FileName, processParameters.Arguments, processParameters.TargetSession), ct);
#else
            throw new PlatformNotSupportedException("The child session is Windows only.");
#endif
         }

         var processStartInfo = new ProcessStartInfo(processParameters.FileName, processParameters.Arguments)
         {
            UseShellExecute = false,
         };
         // Only the pid is returned; the Process handle is disposed while the started process
         // keeps running.
         using (var process = Process.Start(processStartInfo))
         {
            return process.Id;
         }
      }

      Task<string> IUserModeProxy.GetAccessToken(bool refresh, CancellationToken ct) =>
         _userOperations.Value.GetAccessToken(refresh, ct);

      Task<SessionState> IUserModeProxy.GetSessionState(CancellationToken ct) =>
         _userOperations.Value.GetSessionState(ct);
   }
}
