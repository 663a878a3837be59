/*
 * Fetches Studio Web project data and the assemblies a project depends on. Setup must be called
 * first to fix the culture, the master job id and the base URLs. SetProjectDetails must come
 * before the project downloads, because their URLs are composed from these mutable fields on each
 * access. DownloadAssembliesAsync posts the dependency list to the type-cache service and gathers
 * the resolved assemblies plus resources for the culture. It copies each into a new folder under
 * the project, from a local disk cache when present, else downloading it and seeding the cache.
 * Failed HTTP responses throw HttpRequestException carrying the server's response text.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.Extensions.Logging;

using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

using System.IO.Abstractions;
using UiPath.Executor.Debugger.Client.Models;
using UiPath.Executor.Debugger.Client.SignalR.Models;
using UiPath.Executor.Debugger.Client.Utils;
using UiPath.RemoteDebugging.Agent.LocalizationResources;
using UiPath.RemoteDebugging.Agent.Models;
using SignalrOptions = UiPath.Executor.Debugger.Client.SignalR.Models.SignalrDebugOptions;
using UiPath.RemoteAgent.Models;

namespace UiPath.RemoteAgent.Services;

public class StudioWebDownloadService : IStudioWebDownloadService
{
    private const string _enTwoLetterISOCultureName = "en";

    private readonly IStudioWebHttpClient _httpClient;
    private readonly IFileSystem _fileSystem;

    /// <summary>
    /// Cache root under the user's local application data folder; it outlives a single job, so
    /// later requests for the same assembly can be served from disk.
    /// </summary>
    private readonly string _cacheRoot;

    private string _backendUrl;
    private string _typeCacheUrl;
    private string _culture;
    private string _buildVersion;
    private string _projectId;

    /// <summary>
    /// With project id P and build version 7 the path is
    /// {backend}/api/Build/P/Version/7?deleteBuild=true; null fields interpolate as empty segments.
    /// </summary>
    private string ProjectDownloadUrl => $"{_backendUrl}/api/Build/{_projectId}/Version/{_buildVersion}?deleteBuild=true";
    private string ProjectArchiveDownloadUrl => _backendUrl + "/api/Project/" + _projectId + "/Archive";

    private string AssembliesUrl => _typeCacheUrl + "/api/Assemblies";

    internal StudioWebDownloadService(IStudioWebHttpClient httpClient, IFileSystem fileSystem)
    {
        _httpClient = httpClient;
        _fileSystem = fileSystem;

        _cacheRoot = CrossPlatformPath.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "UiPath.RemoteAgent.AssembliesCache");
    }

    public StudioWebDownloadService(IStudioWebHttpClient httpClient) : this(httpClient, new FileSystem()) { }

    public void Setup(SignalrOptions options, IStudioWebOptions studioWebOptions)
    {
        // A null, empty or whitespace culture falls back to "en", which later means no resource
        // assemblies are added.
        _culture = !string.IsNullOrWhiteSpace(options.Culture) ? options.Culture : _enTwoLetterISOCultureName;

        _httpClient.SetMasterJobId(options.MasterJobId);

        // Without Studio Web options the base URLs keep their previous values, null on a fresh
        // instance.
        if (studioWebOptions != null)
        {
            _backendUrl = studioWebOptions.BackendUrl;
            _typeCacheUrl = studioWebOptions.TypeCacheUrl;
        }
    }

    /// <summary>
    /// A null storage clears both the project id and the build version.
    /// </summary>
    public void SetProjectDetails(ProjectStorage projectStorage)
    {
        _projectId = projectStorage?.ProjectId;
        _buildVersion = projectStorage?.BuildVersion;
    }

    public async Task<Stream> GetProjectBuildAsync(CancellationToken cancellationToken)
    {
        var response = await _httpClient.GetAsync(ProjectDownloadUrl, cancellationToken);
        if (!response.IsSuccessStatusCode)
        {
            var error = strings.Agent_StudioWeb_FailedToGetBuildTemplate;
            // The error body is read with CancellationToken.None, so cancellation does not stop
            // the failure text from reaching the exception.
            var responseContent = await response.Content.ReadAsStringAsync(CancellationToken.None);
            throw new HttpRequestException(string.Format(error, responseContent));
        }
        return await response.Content.ReadAsStreamAsync(cancellationToken);
    }

    public async Task<Stream> GetProjectArchiveAsync(CancellationToken cancellationToken)
    {
        var response = await _httpClient.GetAsync(ProjectArchiveDownloadUrl, cancellationToken);
        if (!response.IsSuccessStatusCode)
        {
            var error = strings.Agent_StudioWeb_FailedToGetProject;
            var responseContent = await response.Content.ReadAsStringAsync(CancellationToken.None);
            throw new HttpRequestException(string.Format(error, responseContent));
        }
        return await response.Content.ReadAsStreamAsync(cancellationToken);
    }

    public async Task<IReadOnlyCollection<string>> DownloadAssembliesAsync(
        string projectFolder,
        IReadOnlyCollection<ProjectDependency> dependencies,
        CancellationToken cancellationToken)
    {
        // Dependencies are sent as camel-case JSON, and the reply is parsed with the same naming
        // settings.
        var requestContents = CreateJsonContent(dependencies);
        var response = await _httpClient.PostAsync(AssembliesUrl, requestContents, cancellationToken);
        if (!response.IsSuccessStatusCode)
        {
            var error = strings.Agent_StudioWeb_FailedToGetAssembliesTemplate;
            var responseContent = await response.Content.ReadAsStringAsync(CancellationToken.None);
            throw new HttpRequestException(string.Format(error, responseContent));
        }

        var responseText = await response.Content.ReadAsStringAsync(cancellationToken);
        // Checks cancellation again after the body read, before any parsing or file work starts.
        cancellationToken.ThrowIfCancellationRequested();

        var resolvedDependencies = DeserializeCamelCaseJson<ResolvedDependencies>(responseText);

        var assemblies = new List<AssemblyModel>();

        // A null reply or missing lists give no assemblies rather than an error; the target folder
        // is still created below.
        if (resolvedDependencies?.Assemblies?.Count > 0)
            assemblies.AddRange(resolvedDependencies.Assemblies);

        // For culture "de" the "de" entry of the resources is added; if the reply's resources lack
        // "de", ArgumentOutOfRangeException is thrown and nothing is copied.
        if (resolvedDependencies?.Resources?.Count > 0 && _culture != _enTwoLetterISOCultureName)
        {
            if (resolvedDependencies.Resources.TryGetValue(_culture, out var resources))
                assemblies.AddRange(resources);
            else
                throw new ArgumentOutOfRangeException(
                    string.Format(strings.RemoteDebugging_CouldNotFindResourcesForTheGivenCulture, _culture));
        }

        return await CopyTypeCacheAssembliesToProjectAsync(projectFolder, assemblies, cancellationToken);
    }

    /// <summary>
    /// Serialization and deserialization share one camel-case naming setup, built fresh on each
    /// call.
    /// </summary>
    private static HttpContent CreateJsonContent<T>(T content) =>
        new StringContent(
            JsonConvert.SerializeObject(content, CreateCamelCaseSerializerSettings()),
            Encoding.UTF8,
            "application/json");

    private static T DeserializeCamelCaseJson<T>(string json) where T : new() =>
        JsonConvert.DeserializeObject<T>(json, CreateCamelCaseSerializerSettings());

    private static JsonSerializerSettings CreateCamelCaseSerializerSettings() =>
        new()
        {
            ContractResolver = new DefaultContractResolver
            {
                NamingStrategy = new CamelCaseNamingStrategy()
            }
        };

    private async Task<IReadOnlyCollection<string>> CopyTypeCacheAssembliesToProjectAsync(
        string projectFolder,
        IReadOnlyCollection<AssemblyModel> assemblies,
        CancellationToken cancellationToken)
    {
        // Each call gets its own GUID-named folder inside the project, so separate downloads do
        // not share a destination.
        var dependencyDirectoryPath = CrossPlatformPath.Combine(projectFolder, Guid.NewGuid().ToString());
        if (_fileSystem.Directory.Exists(dependencyDirectoryPath))
        {
            _fileSystem.Directory.Delete(dependencyDirectoryPath, recursive: true);
        }
        _fileSystem.Directory.CreateDirectory(dependencyDirectoryPath);

        var paths = new List<string>(assemblies.Count);
        // At most ten assemblies are processed at once.
        var semaphore = new SemaphoreSlim(10);
        try
        {
            // Blocks until every task finishes; a failed task surfaces as an AggregateException,
            // and cancelling the token ends the wait with OperationCanceledException.
            Task.WaitAll(
                assemblies.Select(async d =>
                {
                    await semaphore.WaitAsync();
                    try
                    {
                        // The cache directory is stored on the model so both cache helpers build
                        // the same cached file path.
                        d.CacheDirectory = GetCacheDirectoryPath(d);

                        // A cache miss or failed cache copy falls back to downloading, and the
                        // downloaded file then seeds the cache; a failed cache write does not fail
                        // the assembly.
                        if (!TryCopyAssemblyFromCache(d, dependencyDirectoryPath, out var assemblyPath))
                        {
                            assemblyPath = await DownloadAssemblyAsync(d, dependencyDirectoryPath, cancellationToken);

                            TryCopyAssemblyToCache(d, assemblyPath);
                        }

                        // Tasks run concurrently, so additions to the shared list are locked; the
                        // list follows completion order, not input order.
                        lock (paths)
                        {
                            paths.Add(assemblyPath);
                        }
                    }
                    catch (Exception e)
                    {
                        // Traces and rethrows, so one failed assembly fails the whole call.
                        Trace.TraceInformation($"Failed to download \"{d.Name}\": {e}");
                        throw;
                    }
                    finally
                    {
                        semaphore.Release();
                    }
                }).ToArray(),
                cancellationToken);

            return paths;
        }
        finally
        {
            semaphore?.Dispose();
        }
    }

    /// <summary>
    /// RebasePath is given the assembly's location, the type-cache base URL and the cache root; the
    /// resulting folder is created when absent, so callers can copy into it directly.
    /// </summary>
    private string GetCacheDirectoryPath(AssemblyModel assembly)
    {
        var directory = CrossPlatformPath.RebasePath(assembly.Location, _typeCacheUrl, _cacheRoot);

        if (!_fileSystem.Directory.Exists(directory))
        {
            _fileSystem.Directory.CreateDirectory(directory);
        }

        return directory;
    }

    /// <summary>
    /// Returns true when the cached file exists and either the project copy already exists or
    /// copying it succeeds; any exception is traced and reported as false with a null path.
    /// </summary>
    private bool TryCopyAssemblyFromCache(AssemblyModel assembly, string dependencyDirectoryPath, out string path)
    {
        path = null;
        try
        {
            var cachedAssemblyModulePath = CrossPlatformPath.Combine(assembly.CacheDirectory, assembly.Name);

            if (!_fileSystem.File.Exists(cachedAssemblyModulePath))
            {
                return false;
            }

            path = CrossPlatformPath.Combine(dependencyDirectoryPath, assembly.Name);
            if (!_fileSystem.File.Exists(path))
            {
                _fileSystem.File.Copy(cachedAssemblyModulePath, path);
            }

            return true;
        }
        catch (Exception e)
        {
            Trace.WriteLine($"Failed to copy assembly \"{assembly.Name}\" from cache: {e}");
            path = null;
        }

        return false;
    }

    private async Task<string> DownloadAssemblyAsync(AssemblyModel assembly, string destinationDirectory, CancellationToken cancellationToken)
    {
        // A non-success status throws; otherwise the response body is written to the file as it is.
        var response = await _httpClient.GetAsync(assembly.Location, cancellationToken);
        response.EnsureSuccessStatusCode();
        cancellationToken.ThrowIfCancellationRequested();
        var assemblyPath = CrossPlatformPath.Combine(destinationDirectory, assembly.Name);
        try
        {
            // Open or write errors are traced and rethrown, so this assembly's task fails.
            using var file = _fileSystem.File.OpenWrite(assemblyPath);
            using var content = await response.Content.ReadAsStreamAsync(cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();
            await content.CopyToAsync(file, cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();
        }
        catch (Exception e)
        {
            Trace.WriteLine($"Failed to download \"{assembly.Name}\". {e}");
            throw;
        }

        return assemblyPath;
    }

    /// <summary>
    /// Best effort: an existing cached file is left as it is, and a copy error is only traced,
    /// since the project already holds the downloaded file.
    /// </summary>
    private void TryCopyAssemblyToCache(AssemblyModel assembly, string assemblyPath)
    {
        try
        {
            var cachedAssemblyModulePath = CrossPlatformPath.Combine(assembly.CacheDirectory, assembly.Name);

            if (!_fileSystem.File.Exists(cachedAssemblyModulePath))
            {
                _fileSystem.File.Copy(assemblyPath, cachedAssemblyModulePath);
            }
        }
        catch (Exception e)
        {
            Trace.WriteLine($"Failed to copy assembly \"{assembly.Name}\" from cache: {e}");
        }
    }
}
