/*
 * Reads and writes a per-bundle JSON state file, BundleState.json, inside a directory derived from
 * the workflow state's bundle hash under the project's JIT resource path. Both readers return null
 * for a missing file and for any read or parse failure, so callers cannot tell absence from a
 * broken file. Saving reads the current state and adds non-discarded assemblies whose names are
 * not yet recorded. It then overwrites the file with the merged state and returns it. Existing
 * entries are never replaced or removed by this merge.
 */
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes.Interfaces;
using UiPath.Studio.Workflow.Shared.JitCustomTypes.Utils;
using UiPath.StudioCommon.CustomEntities;

namespace UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes;

public class JitAssemblyBundleStateSerializer : IJitAssemblyBundleStateSerializer
{
    private static readonly string BundleStateEntryName = "BundleState.json";
    /// <summary>
    /// Camel-case naming applies to reading too, and System.Text.Json matches names
    /// case-sensitively by default, so a file with differently cased property names would not bind.
    /// </summary>
    internal static readonly JsonSerializerOptions StateSerializationOptions = new JsonSerializerOptions
    {
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        WriteIndented = true,
    };
    private readonly IFileSystem _fileSystem;

    public JitAssemblyBundleStateSerializer(IFileSystem fileSystem)
    {
        _fileSystem = fileSystem;
    }

    public BundleArchivedState GetBundleStateFromDisk(string projectDirectory, WorkflowState workflowState)
    {
        try
        {
            var fullPath = GetBundleStateFullPath(projectDirectory, workflowState);
            if (!_fileSystem.File.Exists(fullPath))
            {
                return null;
            }

            var json = _fileSystem.File.ReadAllText(fullPath);
            return JsonSerializer.Deserialize<BundleArchivedState>(json, StateSerializationOptions);
        }
        catch
        {
            return null;
        }
    }

    public async ValueTask<BundleArchivedState> GetBundleStateFromDiskAsync(
        string projectDirectory,
        WorkflowState workflowState,
        string bundleStateFullPath = null)
    {
        try
        {
            // The optional path lets SaveBundleStateAsync reuse the path it already computed
            // instead of deriving it again.
            bundleStateFullPath ??= GetBundleStateFullPath(projectDirectory, workflowState);
            if (!_fileSystem.File.Exists(bundleStateFullPath))
            {
                return null;
            }

            using var fileStream = _fileSystem.File.OpenRead(bundleStateFullPath);
            return await JsonSerializer.DeserializeAsync<BundleArchivedState>(fileStream, StateSerializationOptions);
        }
        catch
        {
            return null;
        }
    }

    public async ValueTask<BundleArchivedState> SaveBundleStateAsync(
        string projectDirectory,
        WorkflowState workflowState,
        IEnumerable<CustomTypesAssembly> assemblies)
    {
        var bundleStateFullPath = GetBundleStateFullPath(projectDirectory, workflowState);
        // A missing or unreadable file yields null here, so the merge starts from an empty state
        // and the save overwrites the old file with only the current assemblies.
        var bundleArchiveState = await GetBundleStateFromDiskAsync(projectDirectory, workflowState, bundleStateFullPath);
        var bundleState = GetBundleArchivedState(assemblies, bundleArchiveState);
        
        // Create truncates any existing file; unlike the readers, failures while writing are not
        // caught and reach the caller.
        using var fileStream = _fileSystem.File.Create(bundleStateFullPath);
        await JsonSerializer.SerializeAsync(fileStream, bundleState, StateSerializationOptions);
        fileStream.Dispose();
        return bundleState;
    }

    private string GetBundleStateFullPath(string projectDirectory, WorkflowState workflowState)
    {
        // The bundle directory name is derived from the bundle hash, so each distinct hash gets
        // its own state file.
        var bundleDirectory = JitAssemblyUtils.GetJitResourcePath(projectDirectory, JitAssemblyUtils.GetDirectoryName(workflowState.BundleHash));
        return _fileSystem.Path.Combine(bundleDirectory, BundleStateEntryName);
    }

    private static BundleArchivedState GetBundleArchivedState(
        IEnumerable<CustomTypesAssembly> assemblies,
        BundleArchivedState bundleArchivedState = null)
    {
        // ToDictionary throws ArgumentException if two non-discarded assemblies share an
        // AssemblyName.
        var currentAssemblyStates = assemblies.Where(x => !x.IsDiscarded).ToDictionary(
            x => x.AssemblyName,
            x => new AssemblyState
            {
                Key = x.Key,
                Namespace = x.Namespace,
                ProviderName = x.ProviderName,
            });

        // The passed-in state object is mutated and returned, not copied.
        bundleArchivedState ??= new BundleArchivedState { AssemblyStates = new Dictionary<string, AssemblyState>() };
        foreach (var assemblyPair in currentAssemblyStates)
        {
            // Existing entries win: if the file already holds "A" with key k1 and the current list
            // has "A" with key k2, k1 is kept.
            if (!bundleArchivedState.AssemblyStates.ContainsKey(assemblyPair.Key))
            {
                bundleArchivedState.AssemblyStates.Add(assemblyPair.Key, assemblyPair.Value);
            }
        }

        return bundleArchivedState;
    }
}
