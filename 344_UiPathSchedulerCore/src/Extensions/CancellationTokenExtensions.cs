using System;
using System.Threading;

namespace UiPath.Scheduler.Core.Extensions
{
    public static class CancellationTokenExtensions
    {
        /// <summary>
        /// A source cancelled by the token or after the timeout, whichever comes first; an infinite
        /// timeout leaves only the token.
        /// </summary>
        public static CancellationTokenSource CreateTokenSource(this CancellationToken ct, TimeSpan timeout)
        {
            var cts = CancellationTokenSource.CreateLinkedTokenSource(ct);
            if (timeout != Timeout.InfiniteTimeSpan)
            {
                cts.CancelAfter(timeout);
            }
            return cts;
        }
    }
}
