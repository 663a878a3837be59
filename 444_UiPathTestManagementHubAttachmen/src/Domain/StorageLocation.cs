using UiPath.Storage.Client;

namespace UiPath.TestManagementHub.Attachment.Domain;

/// <summary>
/// Holds information about the storage location, by composing it with other helper types.
/// </summary>
public class TMStorageLocation
{
    /// <summary>
    /// Gets or sets the bucket.
    /// </summary>
    public StorageBucket Bucket { get; set; }
    
    /// <summary>
    /// Gets or sets the content prefix.
    /// </summary>
    public TMStorageContentPrefix? ContentPrefix { get; set; }
    
    /// <summary>
    /// Gets or sets the key.
    /// </summary>
    public string Key { get; set; }
    
    /// <summary>
    /// Gets or sets a value indicating whether this instance represents the root of a storage container (i.e. no parent content prefixes).
    /// </summary>
    public bool IsRootContainer { get; set; }
}

/// <summary>
/// Used to serialize <see cref="StorageContentPrefix"/>.
/// </summary>
public class TMStorageContentPrefix
{
    /// <summary>
    /// Gets or sets the levels.
    /// </summary>
    public IList<string> Levels { get; set; }
}
