namespace UiPath.TestManagementHub.AzureDevOps.Connector;

/// <summary>
/// The connector's images as base64 data URIs, so they need no separate files. The icon is a plain
/// square made for this build.
/// </summary>
internal static class ImagesBase64
{
    public const string AzureDevOpsConnector = "data:image/png;base64,iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAAGElEQVR42mNgqLjynyI8asCoAaMGDBcDAPVKSx8gwzgwAAAAAElFTkSuQmCC";
}
