/*
 * Persists the package cache for each framework as JSON under <product
 * folder>/Platform/v1/<framework moniker>/cache.json, along with a shared empty check_time file
 * whose last write time records the last update check. Reads, saves and resets are serialized
 * across processes by a named mutex, which is waited on for up to two seconds. Update is the merge
 * entry point: it reads the current record, overlays candidate entries, then saves and fires a
 * telemetry event only when some candidate is new or newer. File and lock failures are traced and
 * swallowed, so callers get an empty record, null or nothing instead of an exception.
 */
using System.Diagnostics;
using System.IO.Abstractions;
using System.Text;
using Newtonsoft.Json;
using NuGet.Versioning;
using UiPath.Shared;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.App.Dispose;
using UiPath.Studio.App.Project;
using UiPath.Studio.Contracts.Configuration;
using UiPath.Studio.Contracts.Wrappers;
using UiPath.Studio.Platform.Updater.Services.Interfaces;

namespace UiPath.Studio.Platform.Updater.Services;

public sealed class PackageCachePersistenceService(
    IFileSystem fileSystem, IPathConstants pathConstants, IMutexFactory mutexFactory, ITelemetryProvider telemetryProvider)
    : IPackageCachePersistenceService
{
    public const string UpdateCacheAnalyticsEvent = "StudioPlatformAutoUpdate";
    internal const string CacheFileName = "cache.json";
    internal const string CacheFolderName = "Platform";
    internal const int DiscAccessTimeoutMs = 2_000;
    /// <summary>
    /// Part of both the cache folder name (v1) and the mutex name, so a different format value uses
    /// separate files and a separate lock.
    /// </summary>
    internal const int DiscFormatVersion = 1;
    internal const string CheckTimestampFileName = "check_time";
    private readonly IFileSystem _fileSystem = fileSystem;
    private readonly IMutexFactory _mutexFactory = mutexFactory;
    private readonly ITelemetryProvider _telemetryProvider = telemetryProvider;
    private readonly IPathConstants _pathConstants = pathConstants;

    public string GetCacheDirectory(TargetFramework targetFramework)
    {
        return Path.Combine(GetCacheVersionDirectory(), targetFramework.Moniker());
    }

    public PackageCacheRecord GetCurrentRecord(TargetFramework targetFramework)
    {
        // Unlike Save and Reset, a read goes ahead even when the lock wait times out, accepting a
        // possibly concurrent write.
        var (waitSuccess, releaseAction) = WaitReadWriteAccess();
        using (releaseAction)
        {
            if (!waitSuccess)
            {
                Trace.TraceError("Read platform cache file, mutex timeout, attempting to read without sync...");
            }

            try
            {
                var (_, cacheFile) = GetCacheFilePath(targetFramework);
                if (_fileSystem.File.Exists(cacheFile))
                {
                    var json = _fileSystem.File.ReadAllText(cacheFile, Encoding.UTF8);
                    return JsonConvert.DeserializeObject<PackageCacheDiskRecord>(json).ToInMemoryRecord();
                }
            }
            catch (Exception ex)
            {
                ex.Trace();
            }

            // Reached when the file is missing or reading or parsing failed; Entries stays null,
            // which Update replaces with an empty dictionary.
            return new PackageCacheRecord();
        }
    }

    public DateTime? GetLastCheckTime()
    {
        try
        {
            var checkFilePath = GetCheckTimestampFilePath();
            if (!_fileSystem.File.Exists(checkFilePath))
            {
                return null;
            }

            // SaveCheckTime writes this file empty; only its last write time carries the check
            // timestamp.
            return _fileSystem.FileInfo.New(checkFilePath).LastWriteTimeUtc;
        }
        catch (Exception ex)
        {
            ex.Trace();
        }

        return null;
    }

    public void Reset(TargetFramework targetFramework)
    {
        try
        {
            var (waitSuccess, releaseAction) = WaitReadWriteAccess();
            using (releaseAction)
            {
                if (!waitSuccess)
                {
                    Trace.TraceError("Could not get write access on platform cache reset");
                    return;
                }

                var (_, cacheFile) = GetCacheFilePath(targetFramework);
                var checkTimestampFile = GetCheckTimestampFilePath();
                // The check_time file is shared by all frameworks, so resetting one framework also
                // clears the last check time for the others.
                foreach (var filePath in (string[])[cacheFile, checkTimestampFile])
                {
                    if (_fileSystem.File.Exists(filePath))
                    {
                        _fileSystem.File.Delete(filePath);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            ex.Trace("Reset platform cache");
        }
    }

    internal void Save(PackageCacheRecord record, TargetFramework targetFramework)
    {
        try
        {
            var (waitSuccess, releaseAction) = WaitReadWriteAccess();
            using (releaseAction)
            {
                if (!waitSuccess)
                {
                    Trace.TraceError("Failed to get write access to platform cache file");
                    return;
                }

                var (cacheDirectory, cacheFile) = GetCacheFilePath(targetFramework);
                _fileSystem.Directory.CreateDirectory(cacheDirectory);
                var discRecord = record.ToDiscRecord();
                var json = JsonConvert.SerializeObject(discRecord, Formatting.Indented);
                _fileSystem.File.WriteAllText(cacheFile, json, Encoding.UTF8);
                // The event carries the framework plus one id-to-version pair per saved entry;
                // with null Entries, only the framework is sent.
                _telemetryProvider.FireEvent(
                    UpdateCacheAnalyticsEvent,
                    [ ("TargetFramework", targetFramework) ,
                        .. discRecord.Entries?.Select(e => new ValueTuple<string, object>(e.PackageId, e.Version)) ?? Enumerable.Empty<(string, object)>()]);
            }
        }
        catch (Exception ex)
        {
            ex.Trace();
        }
    }

    public void SaveCheckTime()
    {
        try
        {
            var checkFilePath = GetCheckTimestampFilePath();
            var dir = _fileSystem.Path.GetDirectoryName(checkFilePath);
            _fileSystem.Directory.CreateDirectory(dir);
            _fileSystem.File.WriteAllText(checkFilePath, string.Empty);
        }
        catch (Exception ex)
        {
            ex.Trace();
        }
    }

    public void Update(TargetFramework targetFramework, IReadOnlyDictionary<string, PackageCacheEntry> candidateValues)
    {
        // The read and the later Save each take and drop the lock separately, so another process
        // can write in between.
        var record = GetCurrentRecord(targetFramework);
        var saveNecessary = false;
        record.Entries ??= [];
        foreach (var candidate in candidateValues)
        {
            saveNecessary |= HasChanges(record, candidate);
            // Every candidate overwrites its entry, even an older one; the flag only decides
            // whether anything is written. Example: stored A 1.2.0 and B 1.0.0, candidates A 1.1.0
            // and B 2.0.0: B makes the save necessary, and the saved file then holds A 1.1.0 too.
            record.Entries[candidate.Key] = candidate.Value;
        }

        if (saveNecessary)
        {
            Save(record, targetFramework);
        }
    }

    private ValueTuple<string, string> GetCacheFilePath(TargetFramework targetFramework)
    {
        var dir = GetCacheDirectory(targetFramework);
        return (dir, Path.Combine(dir, CacheFileName));
    }

    private string GetCacheVersionDirectory()
    {
        return Path.Combine(_pathConstants.ProductFolder, CacheFolderName, @$"v{DiscFormatVersion}");
    }

    private string GetCheckTimestampFilePath()
    {
        return Path.Combine(GetCacheVersionDirectory(), CheckTimestampFileName);
    }

    private static bool HasChanges(PackageCacheRecord record, KeyValuePair<string, PackageCacheEntry> candidate)
    {
        // A null Entries map or an unknown id counts as a change.
        if (record.Entries?.TryGetValue(candidate.Key, out var existingValue) != true)
        {
            return true;
        }

        NuGetVersion existing = null;
        NuGetVersion incoming = null;
        if (existingValue != null)
        {
            NuGetVersion.TryParse(existingValue.Version, out existing);
        }
        if (candidate.Value.Version != null)
        {
            NuGetVersion.TryParse(candidate.Value.Version, out incoming);
        }
        // A missing or unparseable version on either side counts as a change; otherwise only a
        // strictly higher incoming version does, so 1.2.0 over 1.2.0 returns false.
        return incoming == null || existing == null || incoming > existing;
    }

    private (bool waitSuccess, IDisposable releaseAction) WaitReadWriteAccess()
    {
        var createdNew = false;
        try
        {
            var mutexName = FormatMutexName(DiscFormatVersion);
            // Requests initial ownership: when the mutex is newly created, this process already
            // owns it and skips waiting; otherwise it waits up to DiscAccessTimeoutMs.
            var mutex = _mutexFactory.Create(true, mutexName, ref createdNew);
            var synchronizationSucceeded = true;
            if (!createdNew)
            {
                synchronizationSucceeded = mutex.WaitOne(DiscAccessTimeoutMs);
            }

            // The release action disposes the mutex handle; each caller wraps it in using so it
            // runs on every path.
            return (synchronizationSucceeded, new DisposableAction(() => mutex.Dispose()));
        }
        catch (Exception ex)
        {
            ex.Trace();
        }

        // When creation throws, the caller sees a failed wait and a release that does nothing.
        return (false, new DisposableAction(() => { }));
    }

    private static string FormatMutexName(int discFormatVersion)
    {
        return @$"com.uipath.studio.platform.update.v{discFormatVersion}";
    }
}
