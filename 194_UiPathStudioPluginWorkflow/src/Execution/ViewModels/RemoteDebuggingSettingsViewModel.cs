using System;
using System.Collections.ObjectModel;
using UiPath.Studio.Contracts.BaseClasses;
using UiPath.Studio.Plugin.Workflow.Execution.Models;
using UiPath.Studio.Plugin.Workflow.Execution.ViewModels.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Execution.ViewModels;

/// <summary>
/// The remote debugging settings dialog: where a run goes (this machine, or an unattended robot
/// picked with <see cref="UnattendedRobot"/>). Finishing needs, for an unattended robot, its user
/// and machine. The ribbon's toggle turns remote debugging off after saving the current state and
/// on again by restoring it.
/// </summary>
public sealed class RemoteDebuggingSettingsViewModel : NotifyPropertyChangedImpl, IRemoteDebuggingSettingsViewModel
{
    private RemoteDebuggingTarget _target;
    private (RemoteDebuggingTarget Target, RemoteDebugOrchestratorSettings Settings)? _savedState;

    public RemoteDebuggingSettingsViewModel(IUnattendedRobotViewModel unattendedRobot)
    {
        UnattendedRobot = unattendedRobot ?? throw new ArgumentNullException(nameof(unattendedRobot));
        UnattendedRobot.ContextChanged += (_, _) => OnPropertyChanged(nameof(IsFinishEnabled));
    }

    /// <summary>The unattended robot picker, shown while that target is chosen.</summary>
    public IUnattendedRobotViewModel UnattendedRobot { get; }

    public ObservableCollection<RemoteDebuggingTarget> SupportedTargets { get; } =
        new ObservableCollection<RemoteDebuggingTarget>((RemoteDebuggingTarget[])Enum.GetValues(typeof(RemoteDebuggingTarget)));

    public RemoteDebuggingTarget Target
    {
        get => _target;
        set
        {
            if (_target == value)
            {
                return;
            }

            _target = value;
            UnattendedRobot.IsUnattendedRobotSelected = value == RemoteDebuggingTarget.UnattendedRobot;
            OnPropertyChanged();
            OnPropertyChanged(nameof(IsRemoteDebuggingEnabled));
            OnPropertyChanged(nameof(IsFinishEnabled));
        }
    }

    public bool IsRemoteDebuggingEnabled => Target != RemoteDebuggingTarget.Disabled;

    public bool IsFinishEnabled => Target switch
    {
        RemoteDebuggingTarget.Disabled => true,
        RemoteDebuggingTarget.UnattendedRobot => UnattendedRobot.UnattendedRobotUser != null && UnattendedRobot.UnattendedRobotMachine != null,
        _ => false,
    };

    public void SaveCurrentState()
    {
        _savedState = (Target, Target == RemoteDebuggingTarget.UnattendedRobot ? UnattendedRobot.GetCurrentOrchestratorSettings() : null);
    }

    /// <summary>
    /// False when nothing was saved, or the saved state was itself disabled; then nothing changes.
    /// </summary>
    public bool TryRestoreToPreviousState()
    {
        if (_savedState is not { } saved || saved.Target == RemoteDebuggingTarget.Disabled)
        {
            return false;
        }

        Target = saved.Target;
        if (saved.Settings != null)
        {
            UnattendedRobot.UpdateSettings(saved.Settings);
        }

        return true;
    }
}
