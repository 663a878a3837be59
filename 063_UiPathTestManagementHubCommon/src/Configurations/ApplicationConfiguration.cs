namespace UiPath.TestManagementHub.Common.Configurations;

/// <summary>
/// The "ApplicationConfiguration" section: limits on what one request may carry.
/// </summary>
public class ApplicationConfiguration
{
    /// <summary>
    /// Most assertions sent in one bulk request; larger sets are sent in batches of this size.
    /// </summary>
    public int MaxAssertionCountPerRequest { get; set; }
}
