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
    /// Runs that Studio or an import reports.
    /// </summary>
    Uac,
}
