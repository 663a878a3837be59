namespace UiPath.Solutions.Core.Abstractions.Bindings;

/// <summary>
/// A set of well-known bindings JSON keys.
/// </summary>
public static class BindingsKnownKeys
{
    /// <summary>
    /// The version of the bindings file.
    /// </summary>
    public const string Version = "version";
    /// <summary>
    /// The resources in the bindings file.
    /// </summary>
    public const string Resources = "resources";

    /// <summary>
    /// The resource type.
    /// </summary>
    public const string Resource = "resource";

    /// <summary>
    /// The resource key.
    /// </summary>
    public const string Key = "key";

    /// <summary>
    /// Metadata properties for a resource.
    /// </summary>
    public const string Metadata = "metadata";

    /// <summary>
    /// The protected value of a configuration for an orchestrator resource
    /// </summary>
    public const string Value = "value";
    
    /// <summary>
    /// The resource's scope
    /// </summary>
    public const string Scope = "scope";
    
    /// <summary>
    /// The folder scope value
    /// </summary>
    public const string FolderScopeValue="folder";

    /// <summary>
    /// The tenant scope value
    /// </summary>
    public const string TenantScopeValue="tenant";
    
    /// <summary>
    /// Well-known Name property name for all orchestrator resources
    /// </summary>
    public const string NamePropertyName = "name";
    /// <summary>
    /// Well-known FolderPath property name for all orchestrator resources
    /// </summary>
    public const string FolderPathPropertyName = "folderPath";
    /// <summary>
    /// Well-known FolderKey property name for all orchestrator resources
    /// </summary>
    public const string FolderKeyPropertyName = "folderKey";
    /// <summary>
    /// Well-known ConnectionId property name for UiPath.Connections.GenericConnection
    /// </summary>
    public const string ConnectionIdPropertyName = "ConnectionId";

    /// <summary>
    /// Well-known ConnectionName property name for connections
    /// </summary>
    public const string ConnectionNameProperty = "ConnectionName";
    
    /// <summary>
    /// Relative path to the workflow folder, used to locate space-specific SDK configuration.
    /// </summary>
    public const string WorkflowRelativePath = "workflowRelativePath";
}
