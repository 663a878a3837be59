/*
 * Fetches a Studio Web project build and the assemblies its dependencies need. Setup stores the
 * service URLs and the culture, and SetProjectDetails stores the project and build; both must run
 * before any download. DownloadAssembliesAsync posts the dependency list to the type cache, which
 * answers with assemblies and per-culture resources. Each one is taken from a local cache under
 * LocalApplicationData when present, or else downloaded and copied into that cache. It is then
 * placed in a fresh folder inside the project, and the file paths are returned.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UiPath.Executor.Debugger.Client.Models;
using UiPath.Executor.Debugger.Client.SignalR.Models;
using UiPath.Executor.Debugger.Client.Utils;
using UiPath.RemoteDebugging.Agent.Models;

namespace UiPath.RemoteDebugging.Agent.SignalR;

public class StudioWebDownloadService : IStudioWebDownloadService
{
    private const string _enTwoLetterISOCultureName = "en";
    private readonly IStudioWebHttpClient _httpClient;
    private readonly IFileSystem _fileSystem;
    /// <summary>
    /// Local folder of assemblies that were already downloaded, reused by later calls so a cached
    /// file is copied instead of fetched again.
    /// </summary>
    private readonly string _cacheRoot;

    private string? _backendUrl;
    private string? _typeCacheUrl;
    private string? _culture;

    private string? _buildVersion;
    private string? _projectId;
    /// <summary>
    /// For backend B, project P and build V this gives B/api/Build/P/Version/V?deleteBuild=true.
    /// </summary>
    private string _projectDownloadUrl => $"{_backendUrl}/api/Build/{_projectId}/Version/{_buildVersion}?deleteBuild=true";
    private string _assembliesUrl => _typeCacheUrl + "/api/Assemblies";

    internal StudioWebDownloadService(IStudioWebHttpClient httpClient, IFileSystem fileSystem)
    {
        _httpClient = httpClient;
        _fileSystem = fileSystem;
        _cacheRoot = CrossPlatformPath.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "UiPath.RemoteAgent.AssembliesCache");
    }

    public StudioWebDownloadService(IStudioWebHttpClient httpClient)
    : this(httpClient, new FileSystem())
    {
    }

    /// <summary>
    /// A null, empty or whitespace culture falls back to English, which later means no resource
    /// assemblies are requested.
    /// </summary>
    public void Setup(StudioWebOptions studioWebOptions, string culture)
    {
        _backendUrl = studioWebOptions.BackendUrl;
        _typeCacheUrl = studioWebOptions.TypeCacheUrl;
        if (!string.IsNullOrWhiteSpace(culture))
        {
            _culture = culture;
        }
        else
        {
            _culture = _enTwoLetterISOCultureName;
        }
    }

    public void SetProjectDetails(ProjectStorage? projectStorage)
    {
        _projectId = projectStorage?.ProjectId;
        _buildVersion = projectStorage?.BuildVersion;
    }

    public async Task<Stream> GetProjectBuildAsync(CancellationToken cancellationToken)
    {
        // On failure the response body goes into the localized error message; it is read with
        // CancellationToken.None so the detail is still read when the caller's token is cancelled.
        var response = await _httpClient.GetAsync(_projectDownloadUrl, cancellationToken);
        if (!response.IsSuccessStatusCode)
        {
            var failedToGetErrorTemplate = LocalizationResources.strings.Agent_StudioWeb_FailedToGetBuildTemplate;
            var detail = await response.Content.ReadAsStringAsync(CancellationToken.None);
            throw new HttpRequestException(string.Format(failedToGetErrorTemplate, detail));
        }

        // The response stream is returned as it is, and the caller reads and disposes it.
        return await response.Content.ReadAsStreamAsync(cancellationToken);
    }

    public async Task<IReadOnlyCollection<string>> DownloadAssembliesAsync(
    string projectFolder,
    IReadOnlyCollection<ProjectDependency> dependencies,
    CancellationToken cancellationToken)
    {
        // The dependencies are sent as camel-case JSON, and the answer is read with the same
        // naming so its properties map onto ResolvedDependencies.
        var content = CreateJsonContent(dependencies);
        var typeCacheResponse = await _httpClient.PostAsync(_assembliesUrl, content, cancellationToken);
        if (!typeCacheResponse.IsSuccessStatusCode)
        {
            var failedToGetErrorTemplate = LocalizationResources.strings.Agent_StudioWeb_FailedToGetAssembliesTemplate;
            var detail = await typeCacheResponse.Content.ReadAsStringAsync(CancellationToken.None);
            throw new HttpRequestException(string.Format(failedToGetErrorTemplate, detail));
        }

        var resolvedDependenciesJson = await typeCacheResponse.Content.ReadAsStringAsync(cancellationToken);
        cancellationToken.ThrowIfCancellationRequested();

        var resolvedDependencies = DeserializeCamelCaseJson<ResolvedDependencies>(resolvedDependenciesJson);

        var assembliesToBeDownloaded = new List<AssemblyModel>();
        if (resolvedDependencies?.Assemblies?.Count > 0)
        {
            assembliesToBeDownloaded.AddRange(resolvedDependencies.Assemblies);
        }

        // Resource assemblies are only added for a culture other than "en". With culture fr they
        // come from the fr entry, and if the answer has resources but none for fr, the whole call
        // throws.
        if (resolvedDependencies?.Resources?.Count > 0 && _culture != _enTwoLetterISOCultureName)
        {
            if (resolvedDependencies.Resources.TryGetValue(_culture, out var resources))
            {
                assembliesToBeDownloaded.AddRange(resources);
            }
            else
            {
                throw new ArgumentOutOfRangeException(string.Format(LocalizationResources.strings.RemoteDebugging_CouldNotFindResourcesForTheGivenCulture, _culture));
            }
        }

        return await CopyTypeCacheAssembliesToProjectAsync(projectFolder, assembliesToBeDownloaded, cancellationToken);
    }

    private static HttpContent CreateJsonContent<T>(T content)
    {
        return new StringContent(
        JsonConvert.SerializeObject(content, CreateCamelCaseSerializerSettings()),
        Encoding.UTF8,
        "application/json");
    }

    private static T DeserializeCamelCaseJson<T>(string json) where T : new()
    {
        return JsonConvert.DeserializeObject<T>(json, CreateCamelCaseSerializerSettings());
    }

    /// <summary>
    /// New settings are created for each call, with camel-case property names in both directions,
    /// so ProjectId becomes projectId.
    /// </summary>
    private static JsonSerializerSettings CreateCamelCaseSerializerSettings()
    {
        return new JsonSerializerSettings
        {
            ContractResolver = new DefaultContractResolver
            {
                NamingStrategy = new CamelCaseNamingStrategy(),
            },
        };
    }

    private async Task<IReadOnlyCollection<string>> CopyTypeCacheAssembliesToProjectAsync(
    string projectFolder,
    IReadOnlyCollection<AssemblyModel> assemblies,
    CancellationToken cancellationToken)
    {
        // Each call gets its own folder named by a new Guid, so separate calls write to separate
        // folders.
        var dependencyDirectoryPath = CrossPlatformPath.Combine(projectFolder, Guid.NewGuid().ToString());
        if (_fileSystem.Directory.Exists(dependencyDirectoryPath))
        {
            _fileSystem.Directory.Delete(dependencyDirectoryPath, true);
        }

        _fileSystem.Directory.CreateDirectory(dependencyDirectoryPath);
        var paths = new List<string>(assemblies.Count);

        const int MaxAssemblies = 10;
        // At most ten assemblies are looked up, copied or downloaded at the same time; the others
        // wait on the semaphore.
        var semaphore = new SemaphoreSlim(MaxAssemblies);
        try
        {
            // Blocks until every task ends. A failing assembly makes WaitAll throw an
            // AggregateException once all tasks are done, and cancelling the token makes it throw
            // OperationCanceledException.
            Task.WaitAll(assemblies.Select(async d =>
            {
                await semaphore.WaitAsync();
                try
                {
                    // CacheDirectory must be set first, because both cache copy methods build
                    // their paths from it.
                    d.CacheDirectory = GetCacheDirectoryPath(d);
                    if (!TryCopyAssemblyFromCache(d, dependencyDirectoryPath, out var path))
                    {
                        path = await DownloadAssemblyAsync(d, dependencyDirectoryPath, cancellationToken);
                        // A failed copy into the cache is only traced, so the downloaded file is
                        // still used.
                        TryCopyAssemblyToCache(d, path);
                    }

                    // Several tasks add paths at once, so the list is changed under a lock, and
                    // the paths end up in completion order rather than input order.
                    lock (paths)
                    {
                        paths.Add(path);
                    }
                }
                catch (Exception e)
                {
                    System.Diagnostics.Trace.TraceInformation($"Failed to download \"{d.Name}\": {e}");
                    // The exception is rethrown after tracing so the failure reaches WaitAll and
                    // ends the whole call.
                    throw;
                }
                finally
                {
                    // Released in finally, so a failed assembly still frees its slot for the tasks
                    // that are waiting.
                    semaphore.Release();
                }
            }).ToArray(), cancellationToken);

            return paths;
        }
        finally
        {
            semaphore?.Dispose();
        }
    }

    private string GetCacheDirectoryPath(AssemblyModel assembly)
    {
        // The cache folder mirrors the assembly's location, rebased from the type cache URL onto
        // the cache root. It is created if absent so that later copies into it can succeed.
        var pathInCacheRoot = CrossPlatformPath.RebasePath(assembly.Location, _typeCacheUrl!, _cacheRoot!);
        if (!_fileSystem.Directory.Exists(pathInCacheRoot))
        {
            _fileSystem.Directory.CreateDirectory(pathInCacheRoot);
        }

        return pathInCacheRoot;
    }

    private bool TryCopyAssemblyFromCache(AssemblyModel assembly, string dependencyDirectoryPath, out string? path)
    {
        path = null;
        try
        {
            var pathInCache = CrossPlatformPath.Combine(assembly.CacheDirectory!, assembly.Name!);
            if (!_fileSystem.File.Exists(pathInCache))
            {
                return false;
            }

            path = CrossPlatformPath.Combine(dependencyDirectoryPath, assembly.Name!);
            // A file that already exists in the project folder is kept and counted as a success.
            if (!_fileSystem.File.Exists(path))
            {
                _fileSystem.File.Copy(pathInCache, path);
            }

            return true;
        }
        catch (Exception e)
        {
            // Any error, such as an I/O failure, becomes false, so the caller downloads the
            // assembly instead.
            System.Diagnostics.Trace.WriteLine($"Failed to copy assembly \"{assembly.Name}\" from cache: {e}");
            path = null;
        }

        return false;
    }

    private async Task<string> DownloadAssemblyAsync(
    AssemblyModel assembly,
    string destinationDirectory,
    CancellationToken cancellationToken)
    {
        // The assembly's Location is used directly as the download URI.
        var assemblyResponse = await _httpClient.GetAsync(assembly.Location!, cancellationToken);
        cancellationToken.ThrowIfCancellationRequested();
        if (!assemblyResponse.IsSuccessStatusCode)
        {
            var failedToGetErrorTemplate = LocalizationResources.strings.Agent_StudioWeb_FailedToGetAssembliesTemplate;
            var detail = await assemblyResponse.Content.ReadAsStringAsync(CancellationToken.None);
            throw new HttpRequestException(string.Format(failedToGetErrorTemplate, detail));
        }

        var assemblyPath = CrossPlatformPath.Combine(destinationDirectory, assembly.Name!);

        try
        {
            using (var file = _fileSystem.File.OpenWrite(assemblyPath))
            using (var content = await assemblyResponse.Content.ReadAsStreamAsync(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();
                await content.CopyToAsync(file, cancellationToken);
                cancellationToken.ThrowIfCancellationRequested();
            }
        }
        catch (Exception e)
        {
            System.Diagnostics.Trace.WriteLine($"Failed to download \"{assembly.Name}\". {e}");
            throw;
        }

        return assemblyPath;
    }

    private void TryCopyAssemblyToCache(AssemblyModel assembly, string assemblyPath)
    {
        try
        {
            var pathInCache = CrossPlatformPath.Combine(assembly.CacheDirectory!, assembly.Name!);
            // An assembly already in the cache is left as it is, so only the first download of a
            // given name and location fills that slot.
            if (!_fileSystem.File.Exists(pathInCache))
            {
                _fileSystem.File.Copy(assemblyPath, pathInCache);
            }
        }
        catch (Exception e)
        {
            System.Diagnostics.Trace.WriteLine($"Failed to copy assembly \"{assembly.Name}\" from cache: {e}");
        }
    }
}
