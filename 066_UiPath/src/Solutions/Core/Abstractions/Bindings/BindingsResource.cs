using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;


namespace UiPath.Solutions.Core.Abstractions.Bindings;

/// <summary>
/// Represents a BindingsResource made up of:
/// - Version, the version of the binding which should have the following format: x.y where x in mayor and y is minor e.g. 2.0, 2.2, 3.0, 3.1 etc.
/// - Resources, a list of Binding resource. The entries in this array differ depending on the Version version.
/// </summary>
public class BindingsResource<T> where T : BaseMetadata
{
    /// <summary>
    /// Owned copy of the dynamic values, so later changes to the caller's dictionary do not reach
    /// this resource.
    /// </summary>
    private readonly Dictionary<string, BindingsResourceProperty> _dynamicValues;

    /// <summary>
    /// This is the folder path in case we don't have one provided or it is set to null.
    /// </summary>
    private readonly BindingsResourceProperty _defaultFolderPath = new(".", false);

    [JsonConstructor]
    public BindingsResource(BindingsResourceType resourceType, string bindingKey, IReadOnlyDictionary<string, BindingsResourceProperty>? dynamicValues, T metadata, string originalResourceType, string workflowRelativePath)
    {
        ResourceType = resourceType;
        BindingKey = bindingKey;
        // A null dictionary becomes empty, so lookups such as HasName never need a null check.
        _dynamicValues = dynamicValues == null ? new() : new(dynamicValues);
        Metadata = metadata;
        OriginalResourceType = originalResourceType;
        WorkflowRelativePath = workflowRelativePath;
    }

    /// <summary>
    /// Copy constructor; the dynamic values are copied into a new dictionary, while Metadata is
    /// shared with the source.
    /// </summary>
    public BindingsResource(BindingsResource<T> other) : this(other.ResourceType, other.BindingKey, other.DynamicValues, other.Metadata, other.OriginalResourceType, other.WorkflowRelativePath)
    {
    }

    /// <summary>
    /// This is the resource name at design time. It is used by the publish analyzer to generate errors for the user.
    /// Not to be used for runtime matching.
    /// </summary>
    public string? ResourceName => NameProperty?.DefaultValue;

    public BindingsResourceType ResourceType { get; }

    public string OriginalResourceType { get; }

    /// <summary>
    /// The relative path of the workflow where this resource is being used.
    /// </summary>
    public string WorkflowRelativePath { get; }

    /// <summary>
    /// This is the unique key of the resource. It is used to link a referenced resource with the actual resource.
    /// Used as override in Start / Execute / ExecuteAndWaitJob and as a reference in WaitForJob / WaitForNextJob
    /// </summary>
    public string BindingKey { get; }

    /// <summary>
    /// This key is only used when processing custom bindings from the Metadata file depending on the BindingKey and OriginalResourceType.
    /// This property prevents the Binding Key to collide with an Entry Point file name (main.xaml or custom .xaml).
    /// </summary>
    public string OverrideKey => CanBeOverridden ? $"{OriginalResourceType}.{BindingKey}" : string.Empty;

    /// <summary>
    /// Indicates if this resource can be overridden (binding key + original resource type)
    /// </summary>
    public bool CanBeOverridden => Metadata is BaseMetadata { IsSolutionResource: true } && !string.IsNullOrEmpty(BindingKey) && _dynamicValues.Any(x => !x.Value.IsExpression);

    public IReadOnlyDictionary<string, BindingsResourceProperty> DynamicValues => _dynamicValues;

    /// <summary>
    /// Metadata can contain "name" property with a const value or as an expression
    /// </summary>
    public bool HasName => _dynamicValues.ContainsKey("name");

    /// <summary>
    /// Returns the Property for the name of the resource, if declared
    /// </summary>
    public BindingsResourceProperty? NameProperty => _dynamicValues.GetValueOrDefault("name");

    /// <summary>
    /// This method returns the default folderPath if no folderPath provided explicitly in the dynamicValues.
    /// </summary>
    public BindingsResourceProperty FolderPathProperty
    {
        get
        {
            // By default, it will always consider that the resource is available in the same folder as the task
            // This can be overridden by specifying a folderPath in bindings_v2.json
            return _dynamicValues.TryGetValue("folderPath", out var property) && property.DefaultValue is not null
                ? property
                : _defaultFolderPath;
        }
    }

    public T Metadata { get; }

    public string DisplayName => ResourceName ?? string.Empty;
}
