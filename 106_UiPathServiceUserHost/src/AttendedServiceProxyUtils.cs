/*
 * Extension helpers for the attended proxy. They test OrchestratorInfo state and classify a
 * RemoteException by the exception type it wraps. RunJob starts a job and awaits its end through
 * the proxy's JobStatusUpdated and JobCompleted events. It subscribes before starting the job so
 * no event for it is missed. It unsubscribes in finally, whether the job ends, the start fails or
 * the wait throws.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Nito.AsyncEx;
using UiPath.CoreIpc;
using UiPath.Models;
using UiPath.Service.Core;
using UiPath.Service.Orchestrator.Core;
using UiPath.Service.Orchestrator.Interfaces;
using UiPath.Shared;
using UiPath.Shared.Threading;

namespace UiPath.Service.UserHost
{
   internal static class AttendedServiceProxyUtils
   {
      public static bool Offline(this OrchestratorInfo info) => info.State == ConnectionState.Offline;
      public static bool Connected(this OrchestratorInfo info) => info.State == ConnectionState.Connected;

      public static bool IsNoLocalLicenseException(this RemoteException ex) =>
      ex.Is<NoLocalLicenseException>();

      /// <summary>
      /// A missing local license also counts as having no user session, so callers that check this
      /// catch both cases.
      /// </summary>
      public static bool IsNoUserSessionException(this RemoteException ex) =>
         ex.IsNoLocalLicenseException() || ex.Is<NoUserSessionException>();

      public static async Task<JobResult> RunJob(this AttendedServiceProxy proxy, JobModel jobModel,
         Action<RunningJobStatus> onJobStatusUpdated = null, string password = null, CancellationToken ct = default)
      {
         // RunContinuationsAsynchronously keeps the awaiting code from running inline on the
         // thread that raises JobCompleted.
         var resultSource = new TaskCompletionSource<JobResult>(TaskCreationOptions.RunContinuationsAsynchronously);
         var jobReady = new AsyncManualResetEvent();

         proxy.JobCompleted += Proxy_JobCompleted;
         proxy.JobStatusUpdated += Proxy_JobStatusUpdated;

         // Cancellation does not stop the job at once. StopWhenReady first waits for a status
         // update for this job, then asks the service to stop it, and any error is traced.
         using var _ = ct.Register(() => StopWhenReady().TraceError());

         try
         {
            await proxy.StartJob(jobModel, password);

            var result = await resultSource.Task;
            return result;
         }
         finally
         {
            proxy.JobCompleted -= Proxy_JobCompleted;
            proxy.JobStatusUpdated -= Proxy_JobStatusUpdated;
         }

         async Task StopWhenReady()
         {
            await jobReady.WaitAsync();
            await proxy.StopJob(jobModel.Id);
         }

         void Proxy_JobCompleted(EndedJobStatus status)
         {
            if (status.JobId == jobModel.Id)
               resultSource.SetResult(status.Result);
         }

         void Proxy_JobStatusUpdated(RunningJobStatus status)
         {
            if (status.JobId == jobModel.Id)
            {
               onJobStatusUpdated?.Invoke(status);
               jobReady.Set();
            }
         }
      }
   }
}
