/*
 * Keeps a JSON file in the product folder that maps web project and solution identifiers to local
 * folder paths. Every call reads the whole file again, so no map is held between calls. The
 * setters and the remover share one read-modify-write step that rewrites the entire file. Lookups
 * hide entries whose folder no longer exists on disk and return null for them. Read and write
 * failures are traced and become an empty map or a false result instead of being thrown.
 */
using System;
using System.IO.Abstractions;
using Newtonsoft.Json;
using UiPath.Studio.WebProjects.Models;
using UiPath.Shared;
using UiPath.Shared.Configuration;
using UiPath.Shared.Extensions;

namespace UiPath.Studio.WebProjects.Services;

public sealed class WebResourcesMapProvider : IWebResourcesMapProvider
{
    private const string WebResourcesMapFileName = "webResourcesMap.json";
    private static readonly JsonSerializerSettings _jsonSettings = new() { NullValueHandling = NullValueHandling.Ignore, Formatting = Formatting.Indented };

    private readonly string _webMapFilePath;
    private readonly IFileSystem _fileSystem;

    public WebResourcesMapProvider(IFileSystem fileSystem)
    {
        _fileSystem = fileSystem;
        _webMapFilePath = _fileSystem.Path.Combine(UserConfiguration.ProductFolder,
            WebResourcesMapFileName);
    }

    public string GetProjectPath(string webProjectId)
    {
        var webResourcesMap = GetWebResourcesMap();
        // A recorded path is returned only while its directory still exists; otherwise the caller
        // gets null, the same as for an unknown identifier.
        return webResourcesMap.ProjectPathsMap.TryGetValue(webProjectId, out var projectPath) && _fileSystem.Directory.Exists(projectPath) ? projectPath : null;
    }

    public string GetSolutionPath(string webSolutionId)
    {
        var webResourcesMap = GetWebResourcesMap();
        return webResourcesMap.SolutionPathsMap.TryGetValue(webSolutionId, out var solutionPath) && _fileSystem.Directory.Exists(solutionPath) ? solutionPath : null;
    }

    public bool SetProjectPath(string webProjectId, string projectPath)
    {
        return ApplyChanges(m => m.ProjectPathsMap[webProjectId] = projectPath);
    }

    public bool RemoveProjectPath(string projectPath)
    {
        // The match is on the path rather than the identifier, so the predicate targets entries
        // whose value equals projectPath, whatever identifiers they are stored under.
        return ApplyChanges(m => m.ProjectPathsMap.RemoveAll(kv => kv.Value == projectPath));
    }

    public bool SetSolutionPath(string webSolutionId, string solutionPath)
    {
        return ApplyChanges(m => m.SolutionPathsMap[webSolutionId] = solutionPath);
    }

    /// <summary>
    /// An exception thrown by updateMap itself is also caught, so a failed edit returns false and
    /// the file is not written.
    /// </summary>
    private bool ApplyChanges(Action<WebResourcesMap> updateMap)
    {
        try
        {
            var webResourcesMap = GetWebResourcesMap();
            updateMap(webResourcesMap);

            _fileSystem.File.WriteAllText(_webMapFilePath, JsonConvert.SerializeObject(webResourcesMap, _jsonSettings));
            return true;
        }
        catch (Exception e)
        {
            e.Trace();
            return false;
        }
    }

    private WebResourcesMap GetWebResourcesMap()
    {
        var defaultMap = new WebResourcesMap();
        try
        {
            if (!_fileSystem.File.Exists(_webMapFilePath))
            {
                return defaultMap;
            }

            // A file whose contents deserialize to null still yields an empty map.
            return JsonConvert.DeserializeObject<WebResourcesMap>(_fileSystem.File.ReadAllText(_webMapFilePath), _jsonSettings) ?? new WebResourcesMap();
        }
        catch (Exception e)
        {
            e.Trace();
            return defaultMap;
        }
    }
}
