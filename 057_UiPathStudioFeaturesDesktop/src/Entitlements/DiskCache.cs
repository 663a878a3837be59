/*
 * Persists a per-executable list of entitlement names as a JSON array and serves them back as
 * in-memory candidate values. Load fills a concurrent set from the file. GetValue reports whether
 * a name is still in that set, and MarkAsConsumed removes it. Update rewrites the file from
 * freshly resolved values but never changes the in-memory set. Both Load and Update trace and
 * swallow every exception.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using System.Text;
using System.Text.Json;
using UiPath.Shared;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Configuration;
using UiPath.Studio.Contracts.Entitlements;
using UiPath.Studio.Contracts.Features;

namespace UiPath.Studio.Features.Desktop.Entitlements;

internal sealed class DiskCache : IDiskCache
{
    private readonly IFileSystem _fileSystem;
    private readonly IPathConstants _pathConstants;
    private readonly string _cacheFilePath;

    public DiskCache(
        IProcessService processService,
        IFileSystem fileSystem,
        IPathConstants pathConstants)
    {
        _fileSystem = fileSystem;
        _pathConstants = pathConstants;

        var currentMainModule = _fileSystem.Path.GetFileNameWithoutExtension(processService.GetCurrentProcess().MainModuleFileName!);
        // The main module's file name picks the cache file, so each executable keeps its own
        // cache: a main module "App.exe" maps to "App.cache.json" inside the entitlements folder.
        _cacheFilePath = _fileSystem.Path.Combine(pathConstants.EntitlementsStorageFolder, $"{currentMainModule}.cache.json");
    }

    /// <summary>
    /// After removal, GetValue returns false for this name until the next Load puts it back.
    /// </summary>
    public void MarkAsConsumed(string entitlement) =>
        _candidateValuesFromDiskCache.TryRemove(entitlement, out _);

    /// <summary>
    /// Only the keys matter, so this works as a thread-safe set; the bool is always true.
    /// </summary>
    private readonly ConcurrentDictionary<string, bool> _candidateValuesFromDiskCache = new();

    public bool GetValue(string entitlement) => _candidateValuesFromDiskCache.ContainsKey(entitlement);

    public void Load()
    {
        try
        {
            if (!_fileSystem.File.Exists(_cacheFilePath))
            {
                return;
            }

            var cachedEntitlements = JsonSerializer.Deserialize<string[]>(_fileSystem.File.ReadAllText(_cacheFilePath, Encoding.UTF8));

            if (cachedEntitlements == null)
            {
                System.Diagnostics.Trace.TraceError("Failed to deserialize entitlements cache");
                return;
            }

            // Clearing happens only after a successful read, so a missing, unreadable or null file
            // leaves the earlier set untouched.
            _candidateValuesFromDiskCache.Clear();

            foreach (var entitlement in cachedEntitlements)
            {
                // Duplicate names in the file collapse to one key.
                _candidateValuesFromDiskCache[entitlement] = true;
            }
        }
        catch (Exception ex)
        {
            ex.Trace("Load entitlements cache");
        }
    }

    public void Update(IEnumerable<EntitlementDefinition> entitlementsToCache, Func<EntitlementDefinition, PartialFeatureValue<bool>> getEntitlementValue)
    {
        try
        {
            var trustedEntitlements = entitlementsToCache
                .Select(t => (Definition: t, Value: getEntitlementValue(t)))
                .Where(t => t.Value is { Value: true, State: FeatureResolveState.Trusted })
                .Select(t => t.Definition)
                .ToArray();

            var cachedEntitlements = trustedEntitlements.Select(s => s.Name);
            var serializedEntitlements = JsonSerializer.Serialize(cachedEntitlements, new JsonSerializerOptions { WriteIndented = true });
            // The folder may not exist yet. WriteAllText replaces the whole file, so an empty
            // result writes "[]".
            _fileSystem.Directory.CreateDirectory(_pathConstants.EntitlementsStorageFolder);
            _fileSystem.File.WriteAllText(_cacheFilePath, serializedEntitlements, Encoding.UTF8);
        }
        catch (Exception ex)
        {
            ex.Trace("Save entitlement cache");
        }
    }
}
