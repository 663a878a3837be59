using System;
using System.Collections.Generic;
using UiPath.Shared;

namespace UiPath.Studio.Platform.Updater.Services.Interfaces;

/// <summary>
/// A caching service that saves and restores package cache records and can save check time
/// </summary>
public interface IPackageCachePersistenceService
{
    /// <summary>
    /// Gets the directory you should use to store package files
    /// </summary>
    /// <param name="targetFramework">The target framework</param>
    /// <returns>Cache directory path</returns>
    string GetCacheDirectory(TargetFramework targetFramework);

    /// <summary>
    /// Gets the latest <see cref="PackageCacheRecord"/>. If the underlying file did not exist before, the result will be empty.
    /// </summary>
    /// <param name="targetFramework">The target framework</param>
    PackageCacheRecord GetCurrentRecord(TargetFramework targetFramework);

    /// <summary>
    /// Gets the last check date
    /// </summary>
    DateTime? GetLastCheckTime();

    /// <summary>
    /// Reset the current record. Will override the contents and clear the timestamps
    /// </summary>
    /// <param name="targetFramework">The target framework</param>
    void Reset(TargetFramework targetFramework);

    /// <summary>
    /// Update underlying record
    /// </summary>
    /// <param name="targetFramework">The target framework</param>
    /// <param name="candidateValues">Dictionary of keys and caching information for each key</param>
    void Update(TargetFramework targetFramework, IReadOnlyDictionary<string, PackageCacheEntry> candidateValues);

    /// <summary>
    /// Save the time for when it was last checked to update cache
    /// </summary>
    void SaveCheckTime();
}
