/*
 * Replaces the base Autopilot client's requests with fixed responses read from disk. The
 * constructor loads a JSON file from the roaming user product folder that maps request type full
 * names to response file paths. It also adds a default entry for the enabled-features request.
 * RequestAsync looks up the options type's full name and returns that file's text, or an empty
 * string when there is no configuration or no matching entry. All file access goes through the
 * injected IFileSystem.
 */
using Newtonsoft.Json;
using System.IO.Abstractions;
using UiPath.Shared;
using UiPath.Shared.Configuration;
using UiPath.Studio.Contracts.Licensing;
using UiPath.Studio.OnlineServices.Services;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.Interfaces;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.Models;
using UiPath.Studio.Plugin.Workflow.Autopilot.Models;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.Services;

internal class AutopilotClientE2EMock : AutopilotClient
{
    private const string MockedResponsesPath = "mockedResponses.json";

    private readonly IFileSystem _fileSystem;

    /// <summary>
    /// Null when the file is absent or could not be read, and then every request yields an empty
    /// string.
    /// </summary>
    private AutopilotMockedResponsesConfiguration _mockedResponsesConfiguration;

    public AutopilotClientE2EMock(
        ICloudApiClient apiClient,
        IProjectWrapper projectWrapper,
        ISettingsServiceWrapper settingsService,
        ISimpleMessageBoxService messageBoxService,
        IConnectionSettingsService connectionSettingsService,
        ILicenseInfoApiProjectService licenseInfo,
        IAutopilotConfigurationProvider configurationProvider,
        Func<IAutopilotClient, IAutopilotFeaturesManager> featuresManagerFactory,
        IFileSystem fileSystem)
        : base(apiClient, projectWrapper, settingsService, messageBoxService, connectionSettingsService, licenseInfo, configurationProvider, featuresManagerFactory)
    {
        _fileSystem = fileSystem;
        _mockedResponsesConfiguration = LoadConfiguration();
    }

    /// <summary>
    /// Any exception from reading or parsing is traced and swallowed, so a bad file never makes
    /// construction fail. The result is null in that case and when the file does not exist.
    /// </summary>
    internal AutopilotMockedResponsesConfiguration LoadConfiguration()
    {
        try
        {
            var configFilePath = Path.Combine(UserConfiguration.ProductFolderForRoamingUser, MockedResponsesPath);
            if (_fileSystem.File.Exists(configFilePath))
            {
                var configurationFromFile = JsonConvert.DeserializeObject<AutopilotMockedResponsesConfiguration>(_fileSystem.File.ReadAllText(configFilePath));
                return AddRequiredConfigurationData(configurationFromFile);
            }
        }
        catch (Exception ex)
        {
            ex.Trace();
        }
        return null;
    }

    private AutopilotMockedResponsesConfiguration AddRequiredConfigurationData(AutopilotMockedResponsesConfiguration configuration)
    {
        if (configuration == null)
        {
            return null;
        }

        var autopilotEnabledFeaturesRequestTypeName = typeof(AutopilotEnabledFeaturesRequest).FullName;
        var autopilotEnabledFeaturesResponsePath = Path.Combine(UserConfiguration.ProductFolderForRoamingUser, "AutopilotEnabledFeaturesResponse.json");
        // TryAdd keeps an entry that is already in the file, so a configured path for this request
        // type takes precedence and the default response file is not written.
        if (configuration.MockedResponsePaths.TryAdd(autopilotEnabledFeaturesRequestTypeName, autopilotEnabledFeaturesResponsePath))
        {
            var autopilotEnabledFeaturesResponse = new AutopilotEnabledFeaturesResponse()
            {
                FeatureFlags = new Dictionary<string, bool>
                {
                    { "EnableConfigureActivity", true }
                }
            };
            // Writes a response that enables only EnableConfigureActivity, replacing any existing
            // file at that path.
            _fileSystem.File.WriteAllText(autopilotEnabledFeaturesResponsePath, JsonConvert.SerializeObject(autopilotEnabledFeaturesResponse));
        }

        return configuration;
    }

    public override Task<string> RequestAsync<TOptions>(TOptions options, TimeSpan timeout, CancellationToken cancellationToken)
    {
        // The lookup key is the options type's full name; for example, the enabled-features
        // request type maps to the file written in AddRequiredConfigurationData.
        var requestType = typeof(TOptions).FullName;
        if (requestType != null && 
            _mockedResponsesConfiguration?.MockedResponsePaths.TryGetValue(requestType, out var mockedResponseFilePath) == true)
        {
            // The file is read synchronously and handed back as an already completed task.
            return Task.FromResult(_fileSystem.File.ReadAllText(mockedResponseFilePath));
        }
        return Task.FromResult(string.Empty);
    }
}
