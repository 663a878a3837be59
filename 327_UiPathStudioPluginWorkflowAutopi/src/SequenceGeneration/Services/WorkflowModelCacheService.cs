/*
 * Serves each workflow file's model, its argument list and outline tree, and rebuilds a model only
 * when the file's UTC last-write time differs from the cached entry's. An in-memory dictionary is
 * filled once, on first use, from JSON files under the cache folder. Each rebuilt model is written
 * back there as JSON. Keys for cache files and for workflow paths come from the same function, so
 * both map to one entry. The timestamp check runs without a lock first, and a per-path semaphore
 * lets only one caller rebuild a given path at a time.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using UiPath.LanguageModel.Workflow.Utils;
using UiPath.Shared;
using UiPath.Studio.Plugin.Workflow.Autopilot.SequenceGeneration.Interfaces;
using UiPath.Studio.Plugin.Workflow.Autopilot.SequenceGeneration.Models;
using UiPath.Studio.Plugin.Workflow.Autopilot.Utils;
using UiPath.Studio.Workflow.Shared.Utilities;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.SequenceGeneration.Services;

/// <summary>
/// A thread-safe, cache service for retrieving and processing the serializable representation of workflow.
/// It caches the results by workflow path and last modified timestamp to avoid redundant processing.
/// </summary>
internal class WorkflowModelCacheService : IWorkflowModelCacheService
{
    private readonly IWorkflowInfoService _workflowInfoService;

    /// <summary>
    /// The root path where the workflow model cache file is stored.
    /// </summary>
    private static string _cacheFolderRoot = Path.Combine(".local", ".wfoutlines");

    /// <summary>
    /// Cache keyed by normalized outline path (e.g. "Workflows_sub_Main" without extension).
    /// </summary>
    private readonly Lazy<System.Collections.Concurrent.ConcurrentDictionary<string, CacheEntry>> _cache = new(LoadCache, LazyThreadSafetyMode.ExecutionAndPublication);

    /// <summary>
    /// One gate per workflow path
    /// </summary>
    private readonly System.Collections.Concurrent.ConcurrentDictionary<string, SemaphoreSlim> _pathLocks = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// The cache entry for a workflow, containing the model and last modified timestamp.
    /// </summary>
    private record CacheEntry(WorkflowModelDto Model, DateTime LastModified);

    public WorkflowModelCacheService(IWorkflowInfoService workflowInfoService)
    {
        _workflowInfoService = workflowInfoService;
    }

    /// <inheritdoc />
    public async Task<WorkflowModelDto> GetWorkflowModelsAsync(string workflowPath)
    {
        // A matching timestamp returns the cached model without taking any lock.
        var lastModified = File.GetLastWriteTimeUtc(workflowPath);
        var key = GetCacheKey(workflowPath);

        if (_cache.Value.TryGetValue(key, out var cached))
        {
            if (cached.LastModified == lastModified)
            {
                return cached.Model;
            }
        }

        // Gates are keyed by the path string as passed, ignoring case, and are kept for reuse once
        // created.
        var gate = _pathLocks.GetOrAdd(workflowPath, _ => new SemaphoreSlim(1, 1));
        await gate.WaitAsync().ConfigureAwait(false);
        try
        {
            // The timestamp and cache are checked again inside the gate, because another caller
            // may have rebuilt the entry while this one waited.
            lastModified = File.GetLastWriteTimeUtc(workflowPath);
            if (_cache.Value.TryGetValue(key, out cached))
            {
                if (cached.LastModified == lastModified)
                {
                    return cached.Model;
                }
            }

            // The entry keeps the timestamp read before extraction, so a file changed during
            // extraction is treated as stale on the next call.
            var model = await ExtractWorkflowModelAsync(workflowPath);
            var entry = new CacheEntry(model, lastModified);
            _cache.Value[key] = entry;
            // If writing fails, the exception reaches the caller after the in-memory entry is
            // already updated, and the finally block still releases the gate.
            WriteWorkflowModelCache(workflowPath, entry);
            return model;
        }
        finally
        {
            gate.Release();
        }
    }

    private static void WriteWorkflowModelCache(string workflowPath, CacheEntry cacheEntry)
    {
        var json = JsonSerializer.Serialize(cacheEntry, _serializerOptions);
        // Mirrors the workflow's path, taken relative to the working directory, under the cache
        // root. For example, Workflows/Main.xaml becomes .local/.wfoutlines/Workflows/Main.json,
        // which LoadCache keys back to Workflows_sub_Main.
        var cacheFile = Path.Combine(_cacheFolderRoot, Path.ChangeExtension(Path.GetRelativePath(Directory.GetCurrentDirectory(), workflowPath), ".json"));
        Directory.CreateDirectory(Path.GetDirectoryName(cacheFile!)!);
        File.WriteAllText(cacheFile, json);
    }

    /// <summary>
    /// Extracts the serializable representation from a workflow file.
    /// </summary>
    private async Task<WorkflowModelDto> ExtractWorkflowModelAsync(string workflowPath)
    {
        var allArgs = await _workflowInfoService.GetArguments(workflowPath);
        var argModels = allArgs.Select(arg =>
        {
            // An unresolvable type gets no definition, and a blank or whitespace definition is
            // also passed on as null.
            var definition = TypeExtensions.GetTypeSafe(arg.Type) is { } type
                        ? TypeUtils.GetDefaultTypeDefinitionBuilder().WithTypes([type]).Build()
                        : null;
            var typeDefinition = string.IsNullOrWhiteSpace(
                        definition)
                ? null
                : definition;
            return RequestUtils.GetArgumentModel(arg, typeDefinition);
        });

        // The Select above is lazy and only runs here through ToList. The outline is read to a
        // depth of 10.
        return new WorkflowModelDto
        {
            Path = workflowPath,
            Arguments = argModels.ToList(),
            Outline = WorkflowReaderExtensions.ExtractWorkflowOutline(workflowPath, depth: 10)
        };
    }

    /// <summary>
    /// Runs only on the first access of _cache.Value. A missing folder yields an empty dictionary.
    /// </summary>
    private static System.Collections.Concurrent.ConcurrentDictionary<string, CacheEntry> LoadCache()
    {
        var dict = new System.Collections.Concurrent.ConcurrentDictionary<string, CacheEntry>(StringComparer.OrdinalIgnoreCase);

        if (!Directory.Exists(_cacheFolderRoot))
        {
            return dict;
        }

        foreach (var file in Directory.EnumerateFiles(_cacheFolderRoot, "*.json", SearchOption.AllDirectories))
        {
            // Unreadable or malformed files are skipped, so one bad entry does not stop the rest
            // from loading.
            try
            {
                var json = File.ReadAllText(file);
                var entry = JsonSerializer.Deserialize<CacheEntry>(json, _serializerOptions);
                if (entry != null)
                {
                    dict[GetCacheKey(file)] = entry;
                }
            }
            catch
            {
                // Ignore malformed cache entries.
            }
        }

        return dict;
    }

    private static string GetCacheKey(string outlinePath)
    {
        // Derive a relative, extension-less key based on the cache root.
        var basePath = Path.GetFullPath(_cacheFolderRoot);
        var fullPath = Path.GetFullPath(outlinePath);

        string relative;
        // Cache files under the root are keyed relative to it, and other paths relative to the
        // working directory, so a workflow and its cache file give the same key.
        if (fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
        {
            relative = fullPath[basePath.Length..]
                .TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        }
        else
        {
            // Fallback: use the path relative to the working directory if it is outside the cache root.
            relative = Path.GetRelativePath(Directory.GetCurrentDirectory(), fullPath);
        }

        // Both separator kinds become _sub_, so keys are flat strings, and lookups ignore case.
        return Path.ChangeExtension(relative, null)!.Replace("\\", "_sub_").Replace("/", "_sub_");
    }

    /// <summary>
    /// These options apply both when writing cache files and when reading them back.
    /// </summary>
    private static readonly JsonSerializerOptions _serializerOptions = new()
    {
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        WriteIndented = false,
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
    };
}
