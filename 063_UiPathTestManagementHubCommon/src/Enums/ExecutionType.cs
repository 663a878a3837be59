namespace UiPath.TestManagementHub.Common.Enums;

public enum ExecutionType
{
    Manual,

    Automated,

    /// <summary>
    /// Used for a scenario where the test set execution does not know in advance whether any specific test case is
    /// a manual or an automated one. Should be used for DTSE.
    /// </summary>
    None,

    /// <summary>
    /// Runs reported from the desktop client or by an import.
    /// </summary>
    Uac,

    /// <summary>
    /// An automated run that is created pending and launched later.
    /// </summary>
    PendingAutomation,

    /// <summary>
    /// A run whose test cases the caller chooses; it cannot enforce an execution order.
    /// </summary>
    Custom,

    /// <summary>
    /// A run that drives itself; it is stopped when it finishes.
    /// </summary>
    Autonomous,
}
