namespace UiPath.Orchestrator.DataContracts;

/// <summary>
/// A machine that robots were given for, or a template that any host connecting with its key takes.
/// </summary>
public enum MachineType
{
    Standard = 0,
    Template = 1,
}
