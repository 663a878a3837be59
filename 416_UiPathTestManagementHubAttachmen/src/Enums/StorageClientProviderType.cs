namespace UiPath.TestManagementHub.Attachment.Abstractions.Enums;

/// <summary>
/// Enum that helps us define the provider type that we want to use.
/// </summary>
public enum StorageClientProviderType
{
    /// <summary>
    /// Values are 0, 1 and 2 in this order; reordering changes their numbers.
    /// </summary>
    Legacy, File, TenantAware,

    /// <summary>
    /// The names that the attachment service and its migrations give; they follow as 3 to 8.
    /// </summary>
    Default, StorageV1, StorageV2, Tcsp, Storage, Platform
}
