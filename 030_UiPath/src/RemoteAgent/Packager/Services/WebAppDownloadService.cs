/*
 * Generates a project's web app on a remote apps service and saves the result as a .uiapp file in
 * the project's "app" folder. DownloadAsync runs the steps in order. It skips the work when
 * .app/models holds any file. It then starts generation with a POST that must return a publish id,
 * and polls the ready endpoint until the app is no longer busy. Last, it streams the download to
 * disk. Before each HTTP step it resets the tenant header on the injected client's default
 * headers, which changes that client's own state.
 */
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.RegularExpressions;
using UiPath.RemoteAgent.Models;
using UiPath.RemoteAgent.Packager.Models;
using UiPath.RemoteAgent.Services;
using UiPath.Solution.Common.Models;
using UiPath.Studio.ProjectPackager.CLI.Build;
using UiPath.Project;
using System.IO.Abstractions;
using UiPath.RemoteAgent;
using static UiPath.RemoteAgent.LocalizationResources.strings;

namespace UiPath.RemoteAgent.Packager.Services;

public class WebAppDownloadService(ICloudHttpClient _httpClient, IFileSystem _fileSystem) : IWebAppDownloadService
{
    public async Task DownloadAsync(string projectPath, StartPackagerOptions packOptions, CancellationToken cancellationToken)
    {
        // Check if the app has any models in the project - if it has, skip packaging the app
        if (HasAppModels(projectPath))
        {
            return;
        }

        var options = await StartArtifactsGenerationAsync(projectPath, packOptions, cancellationToken);
        // A null result means there is no AppsUrl or no app id could be found; in that case
        // nothing is downloaded and no error is raised.
        if (options == null) return;
        // This step either returns once the service reports the app is not busy, or it throws.
        await WaitIsReadyAsync(options); 

        var appsFolderPath = SetupPackAppsFolder(options.ProjectLocation);
        await DownloadArtifactsAsync(options, appsFolderPath);
    }

    private string SetupPackAppsFolder(string projectLocation)
    {
        // This "app" output folder is separate from the ".app" source folder that is read for the
        // app id and the models.
        var appsFolderPath = _fileSystem.Path.Combine(projectLocation, "app");
        if (!_fileSystem.Directory.Exists(appsFolderPath))
        {
            _fileSystem.Directory.CreateDirectory(appsFolderPath);
        }
        return appsFolderPath;
    }

    private async Task<AppServiceOptions?> StartArtifactsGenerationAsync(string projectPath, StartPackagerOptions packOptions, CancellationToken cancellationToken)
    {
        if (packOptions.AppsUrl == null) return null;
        // If project.uiproj exists but has no AppId, the code falls back to the first .uiapp file
        // under .app.
        var appId = GetAppIdFromUiproj(projectPath) ?? GetAppIdFromUiapp(projectPath);
        if (appId == null) return null;

        var options = new AppServiceOptions()
        {
            Name = Path.GetFileName(projectPath),
            ProjectLocation = projectPath,
            TenantKey = packOptions.RobotInfo.TenantKey,
            AppsUrl = packOptions.AppsUrl,
            AppId = appId,
            CancellationToken = cancellationToken
        };
        AddTenantIdHeader(options.TenantKey);

        var body = new GenerateArtifactsBody(
            new PackageMetadata(
                packOptions.PackageInfo.Version,
                GetWorkflowEventsVersion(projectPath)),
            new SolutionContext(
                packOptions.ProjectStorage.SolutionId,
                packOptions.Options.SnapshotId
            )
        );

        var content = new StringContent(
            JsonSerializer.Serialize(body, PackagerConstants.CamelCaseJsonOptions),
            System.Text.Encoding.UTF8,
            "application/json");

        var response = await _httpClient.PostAsync(options.GenerateArtifactsUrl, content, cancellationToken);
        var responseContent = await response.Content.ReadAsStringAsync(cancellationToken);
        
        if (!response.IsSuccessStatusCode)
        {
            throw new HttpRequestException(
                string.Format(Agent_Apps_FailedToDownloadArtifacts, options.Name, responseContent));
        }

        var artifactsState = JsonSerializer.Deserialize<ArtifactsState>(responseContent, PackagerConstants.CamelCaseJsonOptions);
        // A null deserialization result still throws: null Started is not equal to false, but the
        // null PublishId fails the IsNullOrEmpty check.
        if (artifactsState?.Started == false || string.IsNullOrEmpty(artifactsState?.PublishId))
        {
            throw new ExpectedAgentException(112, string.Format(Agent_Apps_FailedToDownloadArtifacts, options.Name, responseContent));
        }
        options.AppPublishId = artifactsState.PublishId;
        return options;
    }

    private async Task WaitIsReadyAsync(AppServiceOptions options)
    {
        AddTenantIdHeader(options.TenantKey);

        // Add new cts for adding 20s timeout for waiting for the app to be ready
        using var timeoutCts = new CancellationTokenSource(20000);
        var cancellationToken = timeoutCts.Token;

        while (true) {
            await Task.Delay(250, cancellationToken);
            var isReady = await CheckIsReadyAsync(options, cancellationToken);
            if (isReady) break;
        }
    }

    private async Task DownloadArtifactsAsync(AppServiceOptions options, string appsFolderPath)
    {
        AddTenantIdHeader(options.TenantKey);
        // The download uses CancellationToken.None, so the caller's token cannot stop it.
        var response = await _httpClient.GetWithRetryPolicyAsync(options.DownloadUrl, CancellationToken.None);

        if (!response.IsSuccessStatusCode)
        {
            throw new HttpRequestException(
                string.Format(Agent_Apps_FailedToDownloadArtifacts, options.Name, await response.Content.ReadAsStringAsync(CancellationToken.None)));
        }

        using var contentStream = await response.Content.ReadAsStreamAsync();

        var contentDisposition = response.Content.Headers.ContentDisposition;
        // The quoted header value "\"my app\"" becomes my app, and the file is written as "my
        // app.uiapp". GetFileName drops any directory part. If the name is missing or empty, the
        // file is named app.uiapp.
        var filename = _fileSystem.Path.GetFileName(contentDisposition?.FileName?.Trim('"') ?? "app");
        if (string.IsNullOrEmpty(filename))
        {
            filename = "app";
        }
        var filePath = _fileSystem.Path.Combine(appsFolderPath, $"{filename}.uiapp");

        // FileMode.Create overwrites an existing file of the same name.
        using var fileStream = _fileSystem.FileStream.Create(filePath, FileMode.Create, FileAccess.Write, FileShare.None);
        await contentStream.CopyToAsync(fileStream);
    }

    private async Task<bool> CheckIsReadyAsync(AppServiceOptions options, CancellationToken cancellationToken)
    {
        var response = await _httpClient.GetWithRetryPolicyAsync(options.CheckIsReadyUrl, cancellationToken);
        if (!response.IsSuccessStatusCode)
        {
            throw new HttpRequestException(
                string.Format(Agent_Apps_FailedToDownloadArtifacts, options.Name, await response.Content.ReadAsStringAsync(cancellationToken)));
        }

        var readyState = JsonSerializer.Deserialize<ReadyState>(await response.Content.ReadAsStringAsync(cancellationToken), PackagerConstants.CamelCaseJsonOptions);
        // A null body fails here, and so does any reported error, even when the app is no longer
        // busy.
        if (readyState == null || readyState.ErrorCount > 0)
        {
            throw new ExpectedAgentException(112, string.Format(Agent_Apps_FailedToDownloadArtifacts, options.Name, Agent_Apps_FailedToDownload_BusyErrors));
        }
        // This returns true only when Busy is false; a busy app sends the loop in WaitIsReadyAsync
        // back to another delay.
        return readyState?.Busy == false;
    }

    /// <summary>
    /// These records are read and written with the camel-case options, so their JSON property names
    /// are camelCase.
    /// </summary>
    private record ReadyState(bool Busy, int ErrorCount);
    private record ArtifactsState(string PublishId, bool Started);

    private record GenerateArtifactsBody(PackageMetadata PackageMetadata, SolutionContext SolutionContext);
    private record PackageMetadata(string Version, string? WorkflowEventsActivityVersion);
    private record SolutionContext(string SolutionId, string? SnapshotId);

    private string? GetAppIdFromUiproj(string projectPath) {
        var projectJsonPath = _fileSystem.Path.Combine(projectPath, "project.uiproj");
        if (!_fileSystem.File.Exists(projectJsonPath)) {
            return null;
        }

        // This call uses the default serializer options, unlike the other calls in this class.
        var appMetadata = JsonSerializer.Deserialize<ProjectMetadata>(_fileSystem.File.ReadAllText(projectJsonPath));
        return appMetadata?.WebAppSettings?.AppId;
    }

    private string? GetAppIdFromUiapp(string projectPath) {
        var appPath = _fileSystem.Path.Combine(projectPath, ".app");
        if (!_fileSystem.Directory.Exists(appPath)) {
            return null;
        }

        // Only the first match is read, in whatever order the enumeration returns the files.
        var appFilePath = _fileSystem.Directory.EnumerateFiles(appPath, "*.uiapp").FirstOrDefault();
        if (appFilePath == null) {
            return null;
        }

        //parse file contents
        //systemName=6f75ab82-31a2-40f0-b153-399c401fc66d&sequenceJson={"type":"Page","columns":{"size":12}}
        var fileContent = _fileSystem.File.ReadAllText(appFilePath);
        // The trailing "&" is required, so content that has systemName without a following
        // parameter does not match.
        var pattern = @"systemName=([^&]+)&";  // matches: systemName=6f75ab82-31a2-40f0-b153-399c401fc66d&
        var match = Regex.Match(fileContent, pattern);
        if (match.Success) {
            return match.Groups[1].Value;
        }
        // A .uiapp without the pattern throws instead of returning null, so DownloadAsync fails
        // rather than skipping.
        throw new InvalidOperationException("Failed to get AppId");
    }


    /// <summary>
    /// The header is removed first because Add appends another value instead of replacing the
    /// existing one.
    /// </summary>
    private void AddTenantIdHeader(string tenantId)
    {
        if (_httpClient.DefaultRequestHeaders.Contains("X-UIPATH-TenantId"))
        {
            _httpClient.DefaultRequestHeaders.Remove("X-UIPATH-TenantId");
        }
        _httpClient.DefaultRequestHeaders.Add("X-UIPATH-TenantId", tenantId);
    }

    private string? GetWorkflowEventsVersion(string projectPath)
    {
        var projectJsonPath = _fileSystem.Path.Combine(projectPath, "project.json");
        if (!_fileSystem.File.Exists(projectJsonPath))
        {
            return null;
        }

        using var doc = JsonDocument.Parse(_fileSystem.File.ReadAllText(projectJsonPath));
        // GetString throws if the dependency value is not a JSON string.
        if (doc.RootElement.TryGetProperty("dependencies", out var dependencies) &&
            dependencies.TryGetProperty("UiPath.WorkflowEvents.Activities", out var versionElement))
        {
            return versionElement.GetString();
        }

        return null;
    }

    private bool HasAppModels(string projectPath)
    {
        var appModelsFolderPath = Path.Combine(projectPath, ".app", "models");

        if (!_fileSystem.Directory.Exists(appModelsFolderPath))
        {
            return false;
        }

        // Any top-level file counts, whatever its type, while subfolders alone do not.
        var filesInAppModels = _fileSystem.Directory.GetFiles(appModelsFolderPath);
        return filesInAppModels.Any();
    }
}
