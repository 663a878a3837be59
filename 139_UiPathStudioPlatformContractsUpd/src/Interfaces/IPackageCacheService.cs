/*
 * Declares package lookup extended with an asynchronous, cancellable refresh from available feeds,
 * optionally limited to one target framework, plus reading and saving a nullable check time.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Studio.Platform.Contracts.Updater.Models;

namespace UiPath.Studio.Platform.Contracts.Updater.Interfaces
{
    public interface IPackageCacheService : IPackageInfoService
    {
        Task UpdateCacheFromAvailableFeeds(CancellationToken ct, TargetFramework? targetFramework = null);
        DateTime? GetLastCheckTime();
        void SaveCheckTime();
    }
}
