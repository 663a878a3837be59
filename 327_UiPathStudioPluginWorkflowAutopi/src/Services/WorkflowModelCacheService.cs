/*
 * Caches a model of each workflow file (its path, its arguments with type definitions, and its
 * outline) in memory and as JSON files under .local/.wfoutlines, keyed by a sanitized form of the
 * workflow path. An entry is used only while its stored UTC last-write time equals the file's
 * current one. Otherwise the model is rebuilt through the workflow info service and overwritten in
 * both places. The in-memory dictionary is filled from the JSON files on first access, and a
 * per-path semaphore keeps concurrent callers from rebuilding the same workflow at once.
 */
using System.Collections.Concurrent;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using UiPath.LanguageModel.Workflow.Utils;
using UiPath.Shared;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.Models;
using UiPath.Studio.Plugin.Workflow.Autopilot.Interfaces;
using UiPath.Studio.Plugin.Workflow.Autopilot.SequenceGeneration.Interfaces;
using UiPath.Studio.Plugin.Workflow.Autopilot.Utils;
using UiPath.Studio.Workflow.Shared.Utilities;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.Services;
public class WorkflowModelCacheService(IWorkflowInfoService workflowInfoService) : IWorkflowModelCacheService
{
    /// <summary>
    /// This is a relative path, so the folder resolves against the process's current directory.
    /// </summary>
    static string _cacheFolderRoot = Path.Combine(".local", ".wfoutlines");

    private static readonly JsonSerializerOptions _serializerOptions = new()
    {
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        WriteIndented = false,
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
    };

    /// <summary>
    /// ExecutionAndPublication runs LoadCache at most once, even when several callers arrive first
    /// at the same time.
    /// </summary>
    private readonly Lazy<ConcurrentDictionary<string, CacheEntry>> _cache =
    new(() => LoadCache(), LazyThreadSafetyMode.ExecutionAndPublication);

    /// <summary>
    /// One semaphore per workflow path, matched case-insensitively, created on demand and never
    /// removed here.
    /// </summary>
    private readonly ConcurrentDictionary<string, SemaphoreSlim> _pathLocks = new(StringComparer.OrdinalIgnoreCase);

    private record CacheEntry(WorkflowModelDto Model, DateTime LastModified);

    public async Task<WorkflowModelDto> GetWorkflowModelsAsync(string workflowPath)
    {
        DateTime currentWorkflowLastModifiedDate = File.GetLastWriteTimeUtc(workflowPath);

        string key = GetCacheKey(workflowPath);

        // In-memory cache hit
        if (_cache.Value.TryGetValue(key, out var entry) && entry.LastModified == currentWorkflowLastModifiedDate)
            return entry.Model;

        // Only misses take the lock, and different workflows use different semaphores, so they can
        // proceed in parallel.
        var gate = _pathLocks.GetOrAdd(workflowPath, _ => new SemaphoreSlim(1, 1));
        await gate.WaitAsync().ConfigureAwait(false);
        try
        {
            // Re-check under the lock to be safe
            currentWorkflowLastModifiedDate = File.GetLastWriteTimeUtc(workflowPath);
            if (_cache.Value.TryGetValue(key, out entry) && entry.LastModified == currentWorkflowLastModifiedDate)
                return entry.Model;

            var model = await ExtractWorkflowModelAsync(workflowPath);

            var newEntry = new CacheEntry(model, currentWorkflowLastModifiedDate);
            // The entry stores the timestamp read before extraction, so a file edited during
            // extraction has a newer time and is rebuilt on the next call.
            _cache.Value[key] = newEntry;

            // This runs under the lock. If writing throws, the exception reaches the caller after
            // the in-memory entry is already updated.
            WriteWorkflowModelCache(workflowPath, newEntry);
            return model;
        }
        finally
        {
            gate.Release();
        }
    }

    private static void WriteWorkflowModelCache(string workflowPath, CacheEntry cacheEntry)
    {
        string outlineJson = JsonSerializer.Serialize(cacheEntry, _serializerOptions);
        var key = Path.ChangeExtension(workflowPath, "json");
        // On Windows, the workflow path Flows\Main.xaml is written to
        // .local\.wfoutlines\Flows_Main.json, because the separator is an invalid file-name
        // character and becomes an underscore.
        string outlineCachePath = Path.Combine(_cacheFolderRoot, MakeValidFileName(key));

        // Since separators in the key were replaced, this creates only the cache folder itself.
        Directory.CreateDirectory(Path.GetDirectoryName(outlineCachePath));

        File.WriteAllText(outlineCachePath, outlineJson);
    }

    private async Task<WorkflowModelDto> ExtractWorkflowModelAsync(string workflowPath)
    {
        // The Select is deferred and runs at the ToList below. An argument whose type resolves
        // gets a type definition, and an empty or whitespace definition is passed as null.
        IEnumerable<ArgumentModelDto> arguments = (await workflowInfoService.GetArguments(workflowPath)).Select(arg =>
        {
            string customTypeRoot = null;
            var argumentType = arg.Type.GetTypeSafe();
            if (argumentType != null)
            {
                var typeDefinition = TypeUtils
                    .GetDefaultTypeDefinitionBuilder()
                    .WithTypes([argumentType])
                    .Build();

                customTypeRoot = string.IsNullOrWhiteSpace(typeDefinition)
                    ? null
                    : typeDefinition;
            }

            return RequestUtils.GetArgumentModel(arg, customTypeRoot);
        });

        // Outline extraction
        return new WorkflowModelDto
        {
            Path = workflowPath,
            Arguments = arguments.ToList(),
            Outline = workflowPath.ExtractWorkflowOutline()
        };
    }

    /// <summary>
    /// A missing folder gives an empty dictionary. AllDirectories also reads JSON files in
    /// subfolders of the cache folder.
    /// </summary>
    private static ConcurrentDictionary<string, CacheEntry> LoadCache()
    {
        var cache = new ConcurrentDictionary<string, CacheEntry>(StringComparer.OrdinalIgnoreCase);
        if (!Directory.Exists(_cacheFolderRoot))
            return cache;

        var files = Directory.EnumerateFiles(_cacheFolderRoot, "*.json", SearchOption.AllDirectories);

        foreach (var f in files)
        {
            try
            {
                var json = File.ReadAllText(f);
                var entry = JsonSerializer.Deserialize<CacheEntry>(json, _serializerOptions);

                if (entry != null)
                    cache[GetCacheKey(f)] = entry;
            }
            catch
            {
                // ignore bad files
            }
        }
        return cache;
    }

    /// <summary>
    /// Maps a workflow path and its cache-file path to the same key by removing the cache folder
    /// prefix, dropping the extension, then sanitizing. For example, Flows\Main.xaml and
    /// .local\.wfoutlines\Flows_Main.json both give Flows_Main.
    /// </summary>
    private static string GetCacheKey(string outlinePath)
    {
        var root = _cacheFolderRoot.EndsWith(Path.DirectorySeparatorChar) ? _cacheFolderRoot : _cacheFolderRoot + Path.DirectorySeparatorChar;
        return MakeValidFileName(Path.ChangeExtension(outlinePath.Replace(root, ""), null));
    }

    /// <summary>
    /// Each invalid file-name character becomes the first character of replacement, so the length
    /// is kept.
    /// </summary>
    public static string MakeValidFileName(string name, string replacement = "_")
    {
        char[] invalidChars = Path.GetInvalidFileNameChars();
        return new string(name
            .Select(c => invalidChars.Contains(c) ? replacement[0] : c)
            .ToArray());
    }
}
