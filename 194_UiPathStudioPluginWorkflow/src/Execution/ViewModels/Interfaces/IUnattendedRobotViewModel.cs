using System;
using System.Collections.Generic;
using UiPath.Studio.Orchestrator.Folders.Models;
using UiPath.Studio.Orchestrator.Folders.Models.Dtos;
using UiPath.Studio.Plugin.Workflow.Execution.Models;

namespace UiPath.Studio.Plugin.Workflow.Execution.ViewModels.Interfaces;

/// <summary>
/// The picker of the unattended robot that a remote debugging session runs on: the user, the
/// machine and the machine's session, chosen from the lists of the current Orchestrator folder.
/// </summary>
public interface IUnattendedRobotViewModel
{
    bool IsUnattendedRobotSelected { get; set; }

    RobotsFromFolderModel UnattendedRobotUser { get; set; }

    string UnattendedRobotUserName { get; set; }

    IEnumerable<RobotsFromFolderModel> CurrentFolderUsers { get; }

    MachineDto UnattendedRobotMachine { get; set; }

    string UnattendedRobotMachineName { get; set; }

    bool IsLiveStreamEnabled { get; set; }

    IEnumerable<MachineDto> CurrentFolderMachines { get; }

    MachineSessionRuntimeDto? UnattendedRobotConnectedMachine { get; set; }

    string UnattendedRobotConnectedMachineName { get; set; }

    IEnumerable<MachineSessionRuntimeDto> CurrentMachineRobots { get; }

    bool IsConnectedMachineRobotsEnabled { get; }

    /// <summary>Raised when the picked user, machine or session changes.</summary>
    event EventHandler ContextChanged;

    RemoteDebugOrchestratorSettings GetCurrentOrchestratorSettings();

    void UpdateSettings(RemoteDebugOrchestratorSettings settings);

    void RefreshFolderData(bool resetCurrentValues = false);

    void RefreshCurrentFolderUsers(string nameFilter, Action callback = null);

    void RefreshCurrentFolderMachines(string nameFilter, Action callback = null);

    void RefreshCurrentMachineRobots(string nameFilter, Action callback = null);
}
