/*
 * Keeps a JSON map from project and solution ids to folder paths in LocalRepository.json under the
 * user's product folder. Lookups read the file on every call and return a path only when that
 * directory still exists, otherwise null; an unreadable file is treated as an empty map. Updates
 * read the whole map, change it in memory and rewrite the file through ApplyChanges, which reports
 * failure as false instead of throwing.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.IO.Abstractions;
using UiPath.Shared;
using UiPath.Shared.Extensions;
using UiPath.Studio.Contracts.Interfaces;
using UiPath.Studio.Core.Project;
namespace UiPath.Studio.Core.Project;

public sealed class ProjectRepository(IFileSystem fileSystem) : IProjectRepository
{
    private const string ResourcesMapFileName = "LocalRepository.json";
    /// <summary>
    /// Null values are left out of the file and the output is indented.
    /// </summary>
    private static readonly JsonSerializerSettings _jsonSettings = new() { NullValueHandling = NullValueHandling.Ignore, Formatting = Formatting.Indented };
    private readonly string _resourcesMapFilePath = fileSystem.Path.Combine(UiPath.Shared.Configuration.UserConfiguration.ProductFolder, ResourcesMapFileName);
    private readonly IFileSystem _fileSystem = fileSystem;
    public string GetProjectPath(string projectId)
    {
        // An entry whose folder was deleted yields null but stays in the map.
        if (GeResourcesMap().ProjectPathsMap.TryGetValue(projectId, out var projectPath) && _fileSystem.Directory.Exists(projectPath.Path))
        {
            return projectPath.Path;
        }
        return null;
    }
    public string GetProjectJsonPath(string projectId)
    {
        var projectPath = GetProjectPath(projectId);
        if (!string.IsNullOrEmpty(projectPath))
        {
            // project.json is appended only when a folder was found; otherwise the null or empty
            // result passes through.
            projectPath = Path.Combine(projectPath, "project.json");
        }
        return projectPath;
    }
    public string GetSolutionPath(string solutionId)
    {
        if (GeResourcesMap().SolutionPathsMap.TryGetValue(solutionId, out var solutionPath) && _fileSystem.Directory.Exists(solutionPath.Path))
        {
            return solutionPath.Path;
        }
        return null;
    }
    /// <summary>
    /// A path to the project.json file is stored as its folder, so "Proj/project.json" becomes
    /// "Proj". An empty result throws, ApplyChanges catches it and returns false, and the file is
    /// not written.
    /// </summary>
    public bool SetProjectPath(string projectId, string projectPath) => ApplyChanges(m =>
        {
            if (!m.ProjectPathsMap.ContainsKey(projectId))
            {
                m.ProjectPathsMap[projectId] = new ProjectMetadata();
            }
            var normalizedProjectPath = NormalizeProjectPath(projectPath);
            if (string.IsNullOrEmpty(normalizedProjectPath))
            {
                throw new ArgumentException(nameof(projectPath));
            }
            m.ProjectPathsMap[projectId].Path = normalizedProjectPath;
        });
    public bool SetSolutionPath(string solutionId, string solutionPath) => ApplyChanges(m =>
        {
            if (!m.SolutionPathsMap.ContainsKey(solutionId))
            {
                m.SolutionPathsMap[solutionId] = new SolutionMetadata();
            }
            // Solution paths are stored as given, without normalization or an empty check.
            m.SolutionPathsMap[solutionId].Path = solutionPath;
        });
    public bool RemoveProjectPath(string projectPath) => ApplyChanges(m =>
        {
            // Entries whose stored path matches exactly are removed; when none match, the file is
            // still rewritten and true is returned.
            m.ProjectPathsMap.RemoveAll(kv => kv.Value.Path == projectPath);
        });
    private bool ApplyChanges(Action<ProjectResourcesMap> updateMap)
    {
        try
        {
            // A failure in reading, updating, serializing or writing is traced and turns into
            // false, leaving the file as it was if the write never started.
            var resourcesMap = ReadResourcesMap();
            updateMap(resourcesMap);
            _fileSystem.File.WriteAllText(_resourcesMapFilePath, JsonConvert.SerializeObject(resourcesMap, _jsonSettings));
            return true;
        }
        catch (Exception e)
        {
            e.Trace();
            return false;
        }
    }
    private ProjectResourcesMap ReadResourcesMap()
    {
        if (!_fileSystem.File.Exists(_resourcesMapFilePath))
        {
            return new ProjectResourcesMap();
        }
        // File content that deserializes to null, such as the literal null, also yields an empty
        // map.
        return JsonConvert.DeserializeObject<ProjectResourcesMap>(_fileSystem.File.ReadAllText(_resourcesMapFilePath), _jsonSettings) ?? new ProjectResourcesMap();
    }
    private string NormalizeProjectPath(string projectPath)
    {
        if (projectPath.EndsWith("project.json"))
        {
            return Path.GetDirectoryName(projectPath);
        }
        return projectPath;
    }
    private ProjectResourcesMap GeResourcesMap()
    {
        try
        {
            // A corrupt file makes every lookup behave as if no ids were registered.
            return ReadResourcesMap();
        }
        catch (Exception e)
        {
            e.Trace();
            return new ProjectResourcesMap();
        }
    }
}
