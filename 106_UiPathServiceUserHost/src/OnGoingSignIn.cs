/*
 * Holds one sign-in in progress: its result task, a browser semaphore starting at zero, and a Done
 * token that is cancelled on dispose and stays cancelled afterwards.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Oidc;

namespace UiPath.Service.UserHost
{
   internal class OnGoingSignIn : IDisposable
   {
      private CancellationTokenSource _done = new CancellationTokenSource();
      public Task<UserInfo> Task { get; set; }
      public CancellationToken Done => _done?.Token ?? new CancellationToken(true);
      public SemaphoreSlim OpenBrowser { get; } = new SemaphoreSlim(0);

      public void Dispose()
      {
         _done?.Cancel();
         _done?.Dispose();
         _done = null;
      }

   }
}
