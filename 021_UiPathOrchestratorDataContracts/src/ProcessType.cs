namespace UiPath.Orchestrator.DataContracts;

/// <summary>
/// The kind of process a job runs.
/// </summary>
public enum ProcessType
{
    Undefined = 0,
    Process = 1,
    TestAutomationProcess = 2,
}
