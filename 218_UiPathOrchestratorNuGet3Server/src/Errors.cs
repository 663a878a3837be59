using System;
using System.Globalization;
using System.Net;

using NuGet.Versioning;

using UiPath.Orchestrator.NuGet3.Protocol;
using UiPath.Orchestrator.Packages;

namespace UiPath.Orchestrator.NuGet3.Server
{
    /// <summary>
    /// The protocol errors of a feed, each with the HTTP status that answers it.
    /// </summary>
    internal static class Errors
    {
        public static NuGetProtocolException PackageNotFound(FeedInfo feed, string packageId, NuGetVersion version = null)
            => new NuGetProtocolException(HttpStatusCode.NotFound, version == null
                ? Format("Package {0} was not found in feed {1}", packageId, feed.Name)
                : Format("Package {0} {1} was not found in feed {2}", packageId, version.ToNormalizedString(), feed.Name));

        public static NuGetProtocolException PackageAlreadyExists(FeedInfo feed, string packageId, NuGetVersion version)
            => new NuGetProtocolException(HttpStatusCode.Conflict,
                Format("Package {0} {1} already exists in feed {2}", packageId, version.ToNormalizedString(), feed.Name));

        public static NuGetProtocolException InvalidPackage(FeedInfo feed, Exception innerException)
            => new NuGetProtocolException(HttpStatusCode.BadRequest,
                Format("The package is not valid for feed {0}: {1}", feed.Name, innerException.Message), innerException);

        public static NuGetProtocolException Unauthorized(FeedInfo feed, string permission)
            => new NuGetProtocolException(HttpStatusCode.Unauthorized,
                Format("{0} permission on feed {1} is required", permission, feed.Name));

        private static string Format(string format, params object[] args) => string.Format(CultureInfo.InvariantCulture, format, args);
    }
}
