/*
 * Generates an expression from a natural-language prompt by posting a request to a cloud service,
 * and reports whether that feature can be offered. Each connection change re-reads the connection
 * settings in the background, caches them and raises AvailabilityChanged so listeners can recheck
 * IsAvailable. GenerateExpression builds a request from the loaded global variables, the model
 * item, the language and the prompt. It posts the request with a tenant header, turns failures or
 * empty answers into an error result, and then records an analytics event.
 */
using System;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Project;
using UiPath.Shared;
using UiPath.Shared.Events;
using UiPath.Shared.Threading;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.JitAssemblyCompiler.GlobalVariables;
using UiPath.Studio.Plugin.Workflow.Shared.GlobalVariables;
using UiPath.Studio.OnlineServices.Models;
using UiPath.Studio.OnlineServices.Services;
using UiPath.Studio.Plugin.Workflow.Analytics;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionPrompt.Services;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor;

internal class GenerateExpressionService : IGenerateExpressionService
{
    private readonly IProfile _profile;
    private readonly ISettingsServiceWrapper _settingsService;
    private readonly ICloudApiClient _apiClient;
    private readonly IGlobalVariablesProjectService _globalVariablesService;
    private readonly IConnectionSettingsService _connectionSettingsService;
    private readonly IWorkflowAnalyticsService _workflowAnalyticsService;
    /// <summary>
    /// Last settings read by RefreshConnectionSettings; it is null before the first refresh
    /// finishes or after a failed one, and in both cases IsAvailable returns false.
    /// </summary>
    private IOnlineServicesConnectionSettings _orchestratorConnectionSettings;
    /// <summary>
    /// Camel-case naming turns UserRequest into "userRequest" and so on; indented output keeps the
    /// traced Data readable.
    /// </summary>
    private static readonly JsonSerializerOptions SerializerOptions = new() {PropertyNamingPolicy = JsonNamingPolicy.CamelCase, WriteIndented = true};

    public event EventHandler<EventArgs> AvailabilityChanged;

    public GenerateExpressionService(IProfile profile, 
        ISettingsServiceWrapper settingsService, 
        ICloudApiClient apiClient, 
        IGlobalVariablesProjectService globalVariablesService,
        IWorkflowAnalyticsService workflowAnalyticsService,
        IConnectionSettingsService connectionSettingsService)
    {
        _profile = profile;
        _settingsService = settingsService;
        _apiClient = apiClient;
        _globalVariablesService = globalVariablesService;
        _workflowAnalyticsService = workflowAnalyticsService;
        _connectionSettingsService = connectionSettingsService;

        _connectionSettingsService.ConnectionChanged += OnConnectionChanged;
        // Started without awaiting so the constructor returns at once; until it completes the
        // cached settings stay null.
        RefreshConnectionSettings().DoNotAwait();
    }

    public bool IsAvailable()
    {
        // All three must hold: generative AI enabled in settings plus the profile flag, a
        // signed-in connection, and cloud settings; a missing settings object counts as not cloud.
        if (IsFeatureFlagEnabled() &&
            _connectionSettingsService.Status == ConnectionStatus.SignedIn)
        {
            return _orchestratorConnectionSettings?.IsCloud ?? false;
        }
        
        return false;
    }

    public async Task<GenerateExpressionResult> GenerateExpression(ExpressionLanguage expressionLanguage, ModelItem modelItem, string prompt, CancellationToken cancellationToken = new())
    {
        // Null when no variables are loaded, since the ?. stops before ToList; the builder
        // receives that null as it is.
        var availableVariables = _globalVariablesService.GetCurrentlyLoadedVariables()?.Values.ToList();
        var request = new GenerateExpressionRequestBuilder()
            .WithGlobalVariables(availableVariables)
            .WithModelItem(modelItem)
            .WithExpressionLanguage(expressionLanguage)
            .WithPrompt(prompt)
            .Build();

        // Serialized outside the try so the payload is still available to the error trace below.
        var data = JsonSerializer.Serialize(request, SerializerOptions);
        var content = new StringContent(data, Encoding.UTF8, "application/json");

        GenerateExpressionResult result;
        try
        {
            // Reads fresh settings for this call instead of the cached field, so the URL and
            // tenant match the current connection.
            var orchestratorConnectionSettings = await _connectionSettingsService.GetCurrentSettings();
            var url = orchestratorConnectionSettings.GetServiceUrl(orchestratorConnectionSettings.OnlineServicesUrls.GenerateExpressionUrl);
            var headers = new Dictionary<string, string>
            {
                { "X-UIPATH-TenantId", orchestratorConnectionSettings?.TenantId }
            };

            var rawResponse = await _apiClient.RequestAsync<GenerateExpressionResponse>(new Uri(url), HttpMethod.Post, content, headers: headers, cancellationToken: cancellationToken);
            var outputResult = rawResponse.GetExpression();
            // A null or empty expression is reported with the same generic error message as an
            // exception.
            result = !string.IsNullOrEmpty(outputResult.Expression)
                ? GenerateExpressionResult.Success(outputResult.Expression)
                : GenerateExpressionResult.Error(LocalizationResources.ExceptionMessages.GenerateExpression_AnErrorHasOccured);
        }
        catch (Exception exception)
        {
            // Exceptions from reading settings or from the request, including cancellation through
            // the token, end here as an error result; the trace records the prompt and serialized
            // payload.
            exception.Trace($"Error retrieving generated expression.\nPrompt: {prompt}, Data: {data}");
            result = GenerateExpressionResult.Error(LocalizationResources.ExceptionMessages.GenerateExpression_AnErrorHasOccured);
        }

        // Track after request
        _workflowAnalyticsService.TrackAiEvent(AiRequestType.Expression, AiRequestStep.Requesting, prompt, result.Expression, result.ErrorMessage);
        return result;
    }

    private void OnConnectionChanged(object sender, ConnectionStatusEventArgs e)
    {
        RefreshConnectionSettings().DoNotAwait();
    }

    private async Task RefreshConnectionSettings()
    {
        try
        {
            var orchestratorConnectionSettings = await _connectionSettingsService.GetCurrentSettings();
            _orchestratorConnectionSettings = orchestratorConnectionSettings;
        }
        catch(Exception exception)
        {
            _orchestratorConnectionSettings = null;
            exception.Trace("Failed to refresh the connection settings.");
        }

        // Raised after both success and failure so listeners re-evaluate IsAvailable against the
        // new cached state.
        AvailabilityChanged.SafeInvoke(this, EventArgs.Empty);
    }

    private bool IsFeatureFlagEnabled()
    {
        var settings = _settingsService.GetWorkflowPluginSettings();
        // Both the plugin setting and the profile flag are required; null settings yield false
        // without the flag being checked.
        return settings?.EnableGenerativeAi.Value == true && _profile.GetFlag("EnableGenerateExpressions");
    }
}
