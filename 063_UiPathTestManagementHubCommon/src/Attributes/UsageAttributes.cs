namespace UiPath.TestManagementHub.Common.Attributes;

/// <summary>
/// Represents that the action described is utilized by UiPath Studio Pro
/// </summary>
public class StudioProUsageAttribute : ThirdPartyUsageAttribute
{
    /// <summary>
    /// The fixed text passes to the base attribute; actions carrying this marker are relied on by
    /// Studio Pro, so keep them stable.
    /// </summary>
    public StudioProUsageAttribute() : base("Used by UiPath Studio Pro") { }
}

/// <summary>
/// Represents that the action described is utilized by the SAP SolMan integration tool
/// </summary>
public class SAPSolManUsageAttribute : ThirdPartyUsageAttribute
{
    /// <summary>
    /// Same rule for SAP Solution Manager callers.
    /// </summary>
    public SAPSolManUsageAttribute() : base("Used by SAP Solution Manager") { }
}
