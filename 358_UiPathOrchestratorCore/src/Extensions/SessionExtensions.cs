using System.Threading;
using Abp.Runtime.Session;
using UiPath.Orchestrator.Application.Interfaces;
using UiPath.Orchestrator.Core.Providers;

namespace UiPath.Orchestrator.Core.Extensions
{
    public static class SessionExtensions
    {
        /// <summary>
        /// The folder the session has selected; none for a session that doesn't carry folders.
        /// </summary>
        public static long? GetOrganizationUnitId(this IAbpSession session) => (session as IUiSession)?.OrganizationUnitId;

        /// <summary>
        /// The given token, or the current request's when none was given.
        /// </summary>
        public static CancellationToken CurrentIfDefault(this CancellationToken token) =>
            token == default ? UiCancellationTokenProvider.Current : token;
    }
}
