/*
 * Sends a user's question to the cloud documentation search endpoint and returns the parsed
 * answer. It also reports whether the feature can be used right now. The Orchestrator connection
 * settings are cached in a field. Connection change events and explicit refreshes update that
 * cache and raise AvailabilityChanged. IsClientAvailable reads it, so availability stays false
 * until the settings are fetched at least once.
 */
using UiPath.Shared;
using UiPath.Shared.Events;
using UiPath.Studio.App.Desktop.Utilities;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.OnlineServices.Models;
using UiPath.Studio.OnlineServices.Services;
using UiPath.Shared.Threading;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.DocumentationSearch.Interfaces;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.DocumentationSearch.Models;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.Interfaces;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.Utils;
using UiPath.Studio.Plugin.Workflow.Autopilot.DocumentationSearch.Models;
using UiPath.Studio.Plugin.Workflow.Shared.Governance;
using System.Net.Http;
using System.Text.Json;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;
using JsonSerializer = System.Text.Json.JsonSerializer;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.DocumentationSearch.Services;

internal class DocumentationSearchService : IDocumentationSearchService, IWithObservableAvailability, IUnderFeatureFlag
{
    private readonly ICloudApiClient _apiClient;
    private readonly IProfile _profile;
    private readonly IWorkflowGovernanceService _settingsService;
    private readonly IConnectionSettingsService _connectionSettingsService;
    /// <summary>
    /// Shared between the search path, the refresh path and IsClientAvailable; it is null until the
    /// first fetch and after a failed refresh.
    /// </summary>
    private IOnlineServicesConnectionSettings? _orchestratorConnectionSettings;

    public DocumentationSearchService(
        IProfile profile, 
        ICloudApiClient apiClient,
        IConnectionSettingsService connectionSettingsService,
        IWorkflowGovernanceService settingsService)
    {
        _profile = profile;
        _apiClient = apiClient;
        _connectionSettingsService = connectionSettingsService;
        _settingsService = settingsService;

        // Each connection change triggers a background refresh of the cached settings.
        _connectionSettingsService.ConnectionChanged += OnConnectionChanged;
    }

    public async Task<DocumentationSearchResponseModel?> DocumentationSearchWithAutopilot(string question, CancellationToken cancellationToken = default)
    {
        try
        {
            // A null question returns null without any network call, and the caller treats that as
            // not answered.
            if (question is null)
            {
                return null;
            }

            // The settings are fetched again on every search, which also updates the cache read by
            // IsClientAvailable.
            _orchestratorConnectionSettings = await _connectionSettingsService.GetCurrentSettings();
            var jsonOptions = new JsonSerializerOptions
            {
                PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
                WriteIndented = true
            };

            // Asks for at least 50 tokens from the docs and technical solution article sources,
            // with source titles included.
            var request = new DocumentationSearchRequestModel
            {
                Question = question,
                MinNTokens = 50,
                Sources = ["docs", "technical_solution_articles"],
                SourceWithTitle = true,
            };
            
            // The camel-case policy applies to properties without an explicit JsonPropertyName, so
            // Question and Sources are sent as "question" and "sources". CorrelationId is skipped.
            var content = new StringContent(JsonSerializer.Serialize(request, jsonOptions), System.Text.Encoding.UTF8, "application/json");

            var endpointUrl = request.GetEndpointUrl(_orchestratorConnectionSettings);

            var headers = new Dictionary<string, string>
            {
                { "X-UiPath-DocsGPT-RequestingProduct", "Studio" },
                { "X-UiPath-DocsGPT-TenantId", _orchestratorConnectionSettings.TenantId }
            };

            // The POST carries the requesting product and the tenant id as headers, and uses the
            // shared default timeout and the caller's cancellation token.
            var response = await _apiClient.RequestAsync(new Uri(endpointUrl), HttpMethod.Post, content, AutopilotClientConstants.DefaultRequestTimeout, headers, cancellationToken);
            var model = JsonParser.DeserializeObject<DocumentationSearchResponseModel>(response, TypeNameHandling.None);

            if (model is not null)
            {
                // Stamps the response with the request's correlation id, so later analytics and
                // feedback can be tied to this request.
                model.Id = request.CorrelationId;
            }

            return model;
        }
        catch (Exception e)
        {
            // Any failure, including cancellation and a failed parse, comes back as a response
            // whose Text is the exception message. The panel view model then shows that message as
            // a loaded answer.
            return new DocumentationSearchResponseModel { Text = e.Message };
        }
    }

    public event EventHandler<EventArgs>? AvailabilityChanged;

    public string FeatureFlag => "EnableDocumentationSearch";

    public bool IsFeatureFlagEnabled => _profile.GetFlag(FeatureFlag);

    /// <summary>
    /// Both the EnableDocumentationSearch profile flag and the client checks must hold.
    /// </summary>
    public virtual bool IsAvailable => IsFeatureFlagEnabled && IsClientAvailable;

    public bool IsClientAvailable
    {
        get
        {
            // All three must be true: generative AI is enabled by governance, the connection
            // service reports Connected, and the cached settings say the server is cloud. Null
            // governance or null cached settings yield false.
            return _settingsService?.EnableGenerativeAi?.Value is true
                && _connectionSettingsService.Status == ConnectionStatus.Connected
                && _orchestratorConnectionSettings?.IsCloud is true;
        }
    }

    private void OnConnectionChanged(object sender, ConnectionStatusEventArgs e)
    {
        // The returned task is not awaited, and RefreshConnectionSettings catches its own
        // exceptions.
        RefreshConnectionSettings().DoNotAwait();
    }

    public async Task RefreshConnectionStatus()
    {
        await RefreshConnectionSettings();
    }

    private async Task RefreshConnectionSettings()
    {
        try
        {
            _orchestratorConnectionSettings = await _connectionSettingsService.GetCurrentSettings();

            // The event fires for cloud settings or any non-connected status. A connected
            // non-cloud server changes the cache silently.
            if (_orchestratorConnectionSettings.IsCloud || _orchestratorConnectionSettings.Status != ConnectionStatus.Connected)
            {
                AvailabilityChanged.SafeInvoke(this, new ConnectionStatusEventArgs(_orchestratorConnectionSettings.Status));
            }
        }
        catch (Exception e)
        {
            // Clearing the cache makes IsClientAvailable false until a later refresh succeeds, and
            // listeners are told the status is Disconnected.
            _orchestratorConnectionSettings = null;
            AvailabilityChanged.SafeInvoke(this, new ConnectionStatusEventArgs(ConnectionStatus.Disconnected));
            e.Trace("Failed to refresh the connection settings.");
        }
    }
}
