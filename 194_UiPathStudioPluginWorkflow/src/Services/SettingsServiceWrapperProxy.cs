/*
 * Shell side of a two-way endpoint that keeps workflow plugin settings in step with the project
 * process. The constructor subscribes to the settings service's change and reset events and
 * forwards each one through RemoteExecute, and on connecting it pushes the saved expression editor
 * settings and size. The remaining public methods answer calls from the project side. They return
 * workflow plugin settings overlaid with governance values and activities manager settings with
 * fallbacks. They also store the editor size and settings when the editor closes, and set a single
 * named setting by reflection.
 */
using System;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Reflection;
using System.Runtime.Loader;
using System.Threading.Tasks;
using System.Windows;
using UiPath.Shared;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Configuration;
using UiPath.Studio.Plugin.Workflow.Contracts.Governance;
using UiPath.Studio.Plugin.Workflow.Contracts.Services;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared;
using UiPath.Studio.Plugin.Workflow.Shared.ExpressionEditor.Models;
using UiPath.Studio.Plugin.Workflow.Shared.Governance;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Project.Client.Ipc.Services;

namespace UiPath.Studio.Plugin.Workflow.Services;

internal sealed class SettingsServiceWrapperProxy : TwoWayShellEndpointBase<ISettingsServiceWrapperShellEndpoint, ISettingsServiceWrapperProjectEndpoint>,
    ISettingsServiceWrapperShellEndpoint
{
    private readonly ISettingsService _settingsService;
    private readonly IWorkflowGovernanceService _workflowGovernanceService;
    private readonly IActivitiesManagerGovernanceService _activitiesManagerGovernanceService;
    private readonly IFileSystem _fileSystem;
    private readonly IPathConstants _pathConstants;

    public SettingsServiceWrapperProxy(IProjectProcessController appDomainController,
        ISettingsService settingsService,
        IWorkflowGovernanceService workflowGovernanceService,
        IActivitiesManagerGovernanceService activitiesManagerGovernanceService,
        IFileSystem fileSystem, IPathConstants pathConstants)
        : base(appDomainController)
    {
        _settingsService = settingsService;
        _workflowGovernanceService = workflowGovernanceService;
        _activitiesManagerGovernanceService = activitiesManagerGovernanceService;
        _fileSystem = fileSystem;
        _pathConstants = pathConstants;
        // Both handlers are attached at construction, so changes and resets from then on are
        // forwarded to the project endpoint.
        _settingsService.SettingsFileReset += SettingsService_SettingsFileReset;
        _settingsService.SettingsChanged += SettingsService_SettingsChanged;
    }

    /// <summary>
    /// An async void handler has no caller to receive exceptions, so remote failures are caught and
    /// only traced here.
    /// </summary>
    private async void SettingsService_SettingsChanged(object? sender, EventArgs e)
    {
        try
        {
            await RemoteExecute(s => s.RaiseSettingsChanged());
        }
        catch (Exception ex)
        {
            ex.Trace("settings changed remote execute");
        }
    }

    /// <summary>
    /// A missing file is skipped, and I/O errors are traced so one failed delete does not stop the
    /// other delete or the remote reset.
    /// </summary>
    private void DeleteActivitiesFile(string? filePath)
    {
        try
        {
            if (_fileSystem.File.Exists(filePath))
            {
                _fileSystem.File.Delete(filePath);
            }
        }
        catch (Exception ex)
        {
            ex.Trace();
        }
    }

    private async void SettingsService_SettingsFileReset(object? sender, EventArgs e)
    {
        // Local favorite and recent activity files are removed before the project side is told to
        // reset.
        DeleteActivitiesFile(_pathConstants.FavoriteActivitiesXml);
        DeleteActivitiesFile(_pathConstants.RecentActivitiesXml);

        // As in the settings-changed handler, a remote failure here is only traced.
        try
        {
            await RemoteExecute(s => s.SettingsReset());
        }
        catch (Exception ex)
        {
            ex.Trace("settings reset remote execute");
        }
    }

    /// <summary>
    /// After connecting to the inner service, the saved editor settings and size are sent so the
    /// project side starts with them.
    /// </summary>
    protected override Task OnAfterConnectToInnerService()
        => RemoteExecute(service => service.SetEditorSettings(GetExpressionEditorSettings(), GetExpressionEditorSize()));

    private Size GetExpressionEditorSize()
    {
        var settings = _settingsService.GetSettingObject<WorkflowPluginSettings>();
        return new Size(settings.ExpressionEditorWidth, settings.ExpressionEditorHeight);
    }

    private ExpressionEditorSettings GetExpressionEditorSettings()
        => _settingsService.GetSettingObject<WorkflowPluginSettings>().ExpressionEditorSettings;

    public Task<Void> OnExpressionEditorClosing(ExpressionEditorEventArgs e)
    {
        var workflowPluginSettings = _settingsService.GetSettingObject<WorkflowPluginSettings>();
        // A null settings object or null event args leaves the settings untouched; a completed
        // Void is returned either way.
        if (workflowPluginSettings != null && e != null)
        {
            workflowPluginSettings.ExpressionEditorHeight = e.EditorSize.Height;
            workflowPluginSettings.ExpressionEditorWidth = e.EditorSize.Width;
            workflowPluginSettings.ExpressionEditorSettings = e.EditorSettings;
        }

        return Task.FromResult(new Void());
    }

    public Task<WorkflowPluginSettings> OnWorkflowPluginSettingsRequested()
    {
        var settings = _settingsService.GetSettingObject<WorkflowPluginSettings>();
        // Governance values overwrite these fields on the returned settings object; a missing
        // governance entry writes null through ?.Value.
        settings.IsDockedCreatedAnnotation = _workflowGovernanceService.DockedAnnotations?.Value;
        settings.IsCollapsedViewSlim = _workflowGovernanceService.IsCollapsedViewSlim?.Value;
        settings.EnableDiscoveredActivities = _workflowGovernanceService.EnableDiscoveredActivities?.Value;
        settings.RunAnalyzerOnRun = _workflowGovernanceService.AnalyzeOnRun?.Value;
        // AnalyzeOnPublish is read through IPublishWorkflowGovernanceService, so the governance
        // service instance must implement that interface or the cast throws InvalidCastException.
        settings.RunAnalyzerOnPublish = ((IPublishWorkflowGovernanceService)_workflowGovernanceService).AnalyzeOnPublish?.Value;
        settings.RunAnalyzerOnPush = _workflowGovernanceService.AnalyzeOnPush?.Value;
        settings.UseConnectionService = _workflowGovernanceService.UseConnectionService?.Value;
        settings.ShowDataManagerOnly = _workflowGovernanceService.ShowDataManagerOnly?.Value;
        settings.ShowPropertiesInline = _workflowGovernanceService.ShowPropertiesInline?.Value;
        settings.SaveToCloudByDefault = _workflowGovernanceService.SaveToCloudByDefault?.Value;
        settings.EnableGenerativeAi = _workflowGovernanceService.EnableGenerativeAi?.Value;

        return Task.FromResult(settings);
    }
    public Task<ActivitiesManagerSettings> OnActivitiesManagerSettingsRequested()
    {
        // Without an activities manager governance service, showing developer activities is
        // allowed and no activities are hidden.
        return Task.FromResult(new ActivitiesManagerSettings()
        {
            AllowShowDeveloper = _activitiesManagerGovernanceService?.AllowShowDeveloper ?? true,
            HiddenActivities = _activitiesManagerGovernanceService?.HiddenActivities ?? new List<string>(),
        });
    }

    public Task<Void> OnWorkflowPluginSettingsSaveRequested(SerializableWorkflowPluginSettingsSaveRequest e)
    {
        _settingsService.SetInSettingObject<WorkflowPluginSettings>(settingObj =>
        {
            // SettingName is looked up as a public property of the settings object's runtime type;
            // an unknown name changes nothing and raises no error.
            var propertyInfo = settingObj.GetType().GetProperty(e.SettingName);
            if (propertyInfo != null)
            {
                var valueToSet = (object?)e.SettingValue;
                // JSON objects arrive untyped and are converted to the property's type, e.g. a
                // JObject for ExpressionEditorSettings becomes an ExpressionEditorSettings
                // instance; any other value is assigned as it is, so its type must already fit the
                // property or SetValue throws.
                if (e.SettingValue is Newtonsoft.Json.Linq.JObject jObj)
                {
                    valueToSet = jObj.ToObject(propertyInfo.PropertyType);
                }

                propertyInfo.SetValue(settingObj, valueToSet);
            }
        });

        return Task.FromResult(new Void());
    }
}
