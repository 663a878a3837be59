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
}
