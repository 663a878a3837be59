using System;
using System.Threading.Tasks;
using System.Windows;
using UiPath.Studio.Plugin.Workflow.Contracts.Services;
using UiPath.Studio.Plugin.Workflow.Shared.ExpressionEditor.Models;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Project.Client.Ipc.Services;

namespace UiPath.Studio.Plugin.Workflow.Services;

/// <summary>
/// The project side of the settings: the workflow plug-in settings and the activities manager's
/// governed settings are asked of the shell (its endpoint, <see cref="SettingsServiceWrapperProxy"/>),
/// a changed setting is saved there, and the shell's change and reset notices are raised here.
/// Before the shell is connected the settings are their defaults and a save is dropped.
/// </summary>
internal sealed class SettingsServiceWrapper : TwoWayProjectEndpointBase<ISettingsServiceWrapperShellEndpoint>,
    ISettingsServiceWrapperProjectEndpoint, ISettingsServiceWrapper
{
    public event EventHandler SettingsChanged;

    /// <summary>The shell deleted the favorite and recent activities files (its settings were reset).</summary>
    public event EventHandler ActivitiesFilesDeleted;

    /// <summary>The expression editor's settings and size, as the shell last sent them.</summary>
    public ExpressionEditorSettings EditorSettings { get; private set; }

    public Size EditorSize { get; private set; }

    public WorkflowPluginSettings GetWorkflowPluginSettings()
        => _proxy == null ? new WorkflowPluginSettings() : Wait(() => _proxy.OnWorkflowPluginSettingsRequested());

    public ActivitiesManagerSettings GetActivitiesManagerSettings()
        => _proxy == null
            ? new ActivitiesManagerSettings { AllowShowDeveloper = true, HiddenActivities = new() }
            : Wait(() => _proxy.OnActivitiesManagerSettingsRequested());

    public void SaveWorkflowPluginSetting(string settingName, object settingValue)
    {
        if (_proxy == null)
        {
            return;
        }

        Wait(() => _proxy.OnWorkflowPluginSettingsSaveRequested(new SerializableWorkflowPluginSettingsSaveRequest
        {
            SettingName = settingName,
            SettingValue = settingValue,
        }));
    }

    public Task<Void> RaiseSettingsChanged()
    {
        SettingsChanged?.Invoke(this, EventArgs.Empty);
        return Task.FromResult(new Void());
    }

    public Task<Void> SettingsReset()
    {
        ActivitiesFilesDeleted?.Invoke(this, EventArgs.Empty);
        return Task.FromResult(new Void());
    }

    public Task<Void> SetEditorSettings(ExpressionEditorSettings settings, Size editorSize)
    {
        EditorSettings = settings;
        EditorSize = editorSize;
        return Task.FromResult(new Void());
    }

    // The shell answers on the connection's thread: the caller (often the dispatcher) waits off its own context.
    private static T Wait<T>(Func<Task<T>> call) => Task.Run(call).GetAwaiter().GetResult();
}
