/*
 * Provides a per-user installation ID that is kept in the current user's registry under
 * Software\UiPath. InitializeAsync must run before GetId or IsFirstRun, which otherwise throw
 * InvalidOperationException. When the registry has no value, it asks the server's registration
 * endpoint for an ID. If none comes back it uses a local GUID, and either way it saves the result
 * so later runs read it directly.
 */
using System;
using System.Net.Http.Headers;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Logger;
using UiPath.UIAutomationNext.Utils;

namespace UiPath.ClipboardAI.Services;

/// <summary>
/// Unique User Id Service
/// </summary>
class UserIdService : IUserIdService
{
    private const string RegistryLocation = @"Software\UiPath";
    private const string RegistryKeyName = "SemanticUniqueId";


    private record RegistrationResponse
    {
        [JsonPropertyName("installationId")]
        public string InstallationId { get; set; }
    }

    private readonly IServiceResolver _serviceResolver;

    private string _userId;

    private bool _isInitialized = false;
    /// <summary>
    /// Set only when the registry held no ID at initialization, and never reset afterwards.
    /// </summary>
    private bool _isFirstRun = false;

    public UserIdService(IServiceResolver serviceResolver)
    {
        this._serviceResolver = serviceResolver;
    }

    public async Task InitializeAsync()
    {
        this._userId = GetInstallationIdFromRegistry();
        if (this._userId != null)
        {
            this._isInitialized = true;
            return;
        }

        this._isFirstRun = true;

        await this.EnsureInstallationIdAsync();

        this._isInitialized = true;
    }

    public string GetId()
    {
        this.EnsureInitialization();
        return this._userId;
    }

    private async Task EnsureInstallationIdAsync()
    {
        // The logger is resolved from the service resolver here, on the first-run path only.
        var logger = this._serviceResolver.Get<ITaggedLoggerFactory>().Create<UserIdService>();

        this._userId = await this.GenerateInstallationIdFromServerAsync(logger);
        // A null response or a missing installationId falls back to a locally generated GUID;
        // either way the ID is written to the registry.
        if (this._userId == null)
        {
            this._userId = Guid.NewGuid().ToString();
            logger.Warning?.Write($"InitializeAsync -> failed to generate server side installation id, fallback to local generation");
        }

        SaveInstallationId(this._userId);
        logger.Warning?.Write($"InitializeAsync -> save {this._userId} to registry");
    }

    private async Task<string> GenerateInstallationIdFromServerAsync(IBaseLogger logger)
    {
        logger.Info?.Write($"GenerateInstallationIdFromServerAsync -> start generate");
        var configService = this._serviceResolver.Get<IConfigService>();
        using var httpClient = new HttpClientWrapper(HttpClientUtils.CreateHttpClient(configService.Get().Settings.Environment));
        httpClient.DefaultRequestHeaders?.Add("X-UIPATH-SEMANTIC-VERSION", SemaHttpClientBuilder.Version);
        // Each failed POST is logged and rethrown to Retry, and the request is sent without a
        // cancellation token.
        var body = await Retry<RegistrationResponse>.DoAsync(async () =>
        {
            try
            {
                return await httpClient.PostAsync<RegistrationResponse>("registration", CancellationToken.None);
            }
            catch (Exception ex)
            {
                logger.Error?.Write($"GenerateInstallationIdFromServerAsync -> {ex}");
                throw;
            }
        });
        logger.Info?.Write($"GenerateInstallationIdFromServerAsync -> response is {body}");
        return body?.InstallationId;
    }

    private static string GetInstallationIdFromRegistry()
    {
        using var key = Registry.CurrentUser.OpenSubKey(RegistryLocation);
        // Returns null when the key or the value is absent, which InitializeAsync treats as a
        // first run.
        return key?.GetValue(RegistryKeyName)?.ToString();
    }

    private static void SaveInstallationId(string installationId)
    {
        // CreateSubKey opens the key or creates it if missing, so saving also works when the key
        // does not exist yet.
        using var key = Registry.CurrentUser.CreateSubKey(RegistryLocation);
        key.SetValue(RegistryKeyName, installationId);
    }

    private void EnsureInitialization()
    {
        if (!this._isInitialized)
            throw new InvalidOperationException($"{nameof(UserIdService)}.{nameof(InitializeAsync)} must be called first");
    }

    public bool IsFirstRun()
    {
        this.EnsureInitialization();
        return this._isFirstRun;
    }
}
