/*
 * Contract for a remote debugging settings view model that raises property change notifications,
 * exposes the chosen target among the supported ones, and can save its current state and try to
 * restore an earlier one.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using UiPath.Studio.Plugin.Workflow.Execution.Models;

namespace UiPath.Studio.Plugin.Workflow.Execution.ViewModels.Interfaces;

public interface IRemoteDebuggingSettingsViewModel : INotifyPropertyChanged
{
    bool IsFinishEnabled { get; }
    bool IsRemoteDebuggingEnabled { get; }
    RemoteDebuggingTarget Target { get; set; }
    ObservableCollection<RemoteDebuggingTarget> SupportedTargets { get; }

    bool TryRestoreToPreviousState();
    void SaveCurrentState();
}
