/*
 * Reads and writes a per-project workflow state as camel-case JSON in a file named
 * JitCustomTypes.json under the versioned JIT resource path. Both readers return null when the
 * file is absent or when any step throws, including malformed JSON, so callers treat null as no
 * state. The writer replaces the file on each call and lets its exceptions propagate to the
 * caller.
 */
using System;
using System.IO.Abstractions;
using System.Text.Json;
using System.Threading.Tasks;
using UiPath.StudioCommon.CustomEntities;
using Task = System.Threading.Tasks.Task;
using UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes.Interfaces;
using UiPath.Studio.Workflow.Shared.JitCustomTypes.Utils;

namespace UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes;

internal class JitAssemblyWorkflowStateSerializer : IJitAssemblyWorkflowStateSerializer
{
    private static readonly string WorkflowStateFileName = "JitCustomTypes.json";

    private readonly IFileSystem _fileSystem;

    /// <summary>
    /// Shared options keep reads and writes on the same camel-case property names; System.Text.Json
    /// matches names case-sensitively by default, so differently cased names would not bind.
    /// </summary>
    private static readonly JsonSerializerOptions StateSerializationOptions = new()
    {
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase
    };

    public JitAssemblyWorkflowStateSerializer(IFileSystem fileSystem)
    {
        _fileSystem = fileSystem;
    }

    public WorkflowState? GetWorkflowStateFromDisk(string projectDirectory)
    {
        try
        {
            var workflowStateFilePath = JitAssemblyUtils.GetJitResourceVersionedPath(projectDirectory, WorkflowStateFileName);

            if (!_fileSystem.File.Exists(workflowStateFilePath)) return null;

            var contents = _fileSystem.File.ReadAllText(workflowStateFilePath);

            return JsonSerializer.Deserialize<WorkflowState>(contents, StateSerializationOptions);
        }
        catch
        {
            return null;
        }
    }

    public async ValueTask<WorkflowState?> GetWorkflowStateFromDiskAsync(string projectDirectory)
    {
        try
        {
            var workflowStateFilePath = JitAssemblyUtils.GetJitResourceVersionedPath(projectDirectory, WorkflowStateFileName);

            if (!_fileSystem.File.Exists(workflowStateFilePath)) return null;
            
            using var fileStream = _fileSystem.File.OpenRead(workflowStateFilePath);
            // Deserializes straight from the stream instead of reading the whole text first; the
            // using declaration closes the stream when the method returns.
            return await JsonSerializer.DeserializeAsync<WorkflowState>(fileStream, StateSerializationOptions);
        }
        catch
        {
            return null;
        }
    }

    public async ValueTask SaveWorkflowStateAsync(string projectDirectory, WorkflowState workflowState)
    {
        var workflowStateFilePath = JitAssemblyUtils.GetJitResourceVersionedPath(projectDirectory, WorkflowStateFileName);
        // File.Create truncates an existing file, so a shorter new state leaves no trailing bytes
        // from the previous one.
        using var fileStream = _fileSystem.File.Create(workflowStateFilePath);
        await JsonSerializer.SerializeAsync(fileStream, workflowState, StateSerializationOptions);
        fileStream.Dispose();
    }
}
