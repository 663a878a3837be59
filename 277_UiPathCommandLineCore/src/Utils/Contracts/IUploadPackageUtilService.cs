/*
 * Post-upload waiting: one method waits for background tasks tied to a correlation id, and the
 * other reports whether a package version reached the feed, with pollUptill defaulting to 120 and
 * pollInterval to 10.
 */
using UiPath.CommandLine.Core.Models;

namespace UiPath.CommandLine.Core.Utils.Contracts;
public interface IUploadPackageUtilService
{
    Task WaitForBackgroundTasksToBeDone(Guid correlationId);
    Task<bool> WaitForItemAvailabilityInFeed(string packageId,
                                             PackageType packageType,
                                             string packageVersion,
                                             int pollUptill = 120,
                                             int pollInterval = 10);
}
