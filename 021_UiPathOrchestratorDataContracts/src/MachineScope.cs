namespace UiPath.Orchestrator.DataContracts;

/// <summary>
/// Where a machine may be used.
/// </summary>
public enum MachineScope
{
    Default = 0,
    Shared = 1,
    PersonalWorkspace = 2,
}
