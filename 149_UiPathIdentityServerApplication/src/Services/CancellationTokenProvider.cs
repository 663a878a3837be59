/*
 * Holds an ambient cancellation token for each async flow; Current yields CancellationToken.None
 * until the AsyncLocal value is set.
 */
using System.Threading;

namespace UiPath.IdentityServer.Application.Services
{
    public static class CancellationTokenProvider
    {
        public static readonly AsyncLocal<CancellationToken?> AsyncLocalCancellationToken = new AsyncLocal<CancellationToken?>();

        public static CancellationToken Current => AsyncLocalCancellationToken.Value ?? CancellationToken.None;
    }
}
