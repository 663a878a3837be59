/*
 * Reports, for each package key, the newest available version and whether that exact version is
 * gone from the feed. It makes one bulk update query for all keys. Per-key existence and
 * latest-version calls are made only when the bulk result does not already show that the key is
 * the latest.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Orchestrator.Packages
{
    public static class PackageClientExtensions
    {
        public static async Task<List<PackageStatus>> GetStatusesAsync(this IPackageClient client, List<PackageKey> packageKeys, CancellationToken token)
        {
            // A null key list returns an empty list without calling the client.
            if (packageKeys == null)
            {
                return new List<PackageStatus>();
            }

            var latestKeys = new List<PackageStatus>();

            var latestVersions = await client.GetUpdatesAsync(packageKeys, token);

            foreach (var packageKey in packageKeys)
            {
                // A key that already has a status is skipped, so duplicate keys get one entry.
                // Each check scans the result list.
                if (latestKeys.Any(x => x.CurrentKey == packageKey))
                    continue;

                var latestKey = latestVersions.FirstOrDefault(lv => lv.Id == packageKey.Id);

                // If the update query names this exact version as the latest, the version exists,
                // and the ExistsAsync round trip is skipped.
                if (latestKey != null && packageKey.Version == latestKey.Version)
                {
                    latestKeys.Add(new PackageStatus { CurrentKey = packageKey, LatestKey = latestKey, IsDeleted = false });
                    continue;
                }

                if (await client.ExistsAsync(packageKey, token))
                {
                    latestKeys.Add(new PackageStatus { CurrentKey = packageKey, LatestKey = latestKey, IsDeleted = false });
                    continue;
                }

                // The key no longer exists. If no version of the package id is left either, the
                // key is left out of the result entirely.
                latestKey = await client.GetLatestAsync(packageKey.Id, token);

                if (latestKey is not null)
                {
                    latestKeys.Add(new PackageStatus { CurrentKey = packageKey, LatestKey = latestKey, IsDeleted = true });
                }
            }

            return latestKeys;
        }
    }
}
