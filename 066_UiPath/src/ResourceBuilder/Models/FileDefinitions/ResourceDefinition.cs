using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text.Json.Serialization;
using UiPath.ResourceBuilder.Models.Helpers;
using UiPath.Solutions.Core.Abstractions;
using UiPath.Solutions.Core.Abstractions.Models;

namespace UiPath.ResourceBuilder.Models.FileDefinitions;

/// <summary>
/// Describes the structure of a resource descriptor included in a solution
/// </summary>
public class ResourceDefinition : ExtensibleEntity<string>, IResource
{
    private string _kind;
    private string _type = null;

    public ResourceDefinition()
    {
    }

    [SetsRequiredMembers]
    public ResourceDefinition(ResourceDefinition other) : this()
    {
        // Strings are immutable, so Clone here returns the same instance. The collections below
        // are new copies, but their elements are shared with the source.
        Key = (string)other.Key.Clone();
        Spec = new Dictionary<string, object>(other.Spec);
        Locks = other.Locks.ToHashSet();
        Name = (string)other.Name.Clone();
        Kind = (string)other.Kind.Clone();
        Type = (string)other.Type?.Clone();
        ApiVersion = (string)other.ApiVersion.Clone();
        // Guid is a value type, so the value is copied. Parsing it from its string gives the same
        // value.
        ProjectKey = other.ProjectKey is { } projectKey
            ? Guid.Parse(projectKey.ToString())
            : null;

        Dependencies = other.Dependencies.ToHashSet();
        RuntimeDependencies = other.RuntimeDependencies.ToHashSet();
        Files = other.Files.ToHashSet();
        Folders = other.Folders.ToHashSet();
    }

    /// <summary>
    /// The resource name
    /// </summary>
    public required string Name { get; set; }

    /// <summary>
    /// The resource name before any suffix was applied (used for deduplication)
    /// </summary>
    [JsonIgnore]
    public string OriginalName { get; set; }

    /// <summary>
    /// The primary resource discriminator, stored with a lower-case first character
    /// </summary>
    public required string Kind
    {
        get => _kind;
        // Kind must not be null, because ToLowerFirstChar is an extension method and would be
        // called on null. "Process" is stored as "process".
        set => _kind = value.ToLowerFirstChar();
    }

    /// <summary>
    /// The type of the resource against which the <see cref="Kind"/> is evaluated
    /// </summary>
    public string Type
    {
        get => _type;
        // Unlike Kind, a null Type is allowed and stays null.
        set => _type = value?.ToLowerFirstChar();
    }

    /// <summary>
    /// The API version of the resource
    /// </summary>
    public required string ApiVersion { get; set; }

    /// <summary>
    /// The project key to which this <see cref="ResourceDefinition"/> corresponds to in tenant
    /// </summary>
    public Guid? ProjectKey { get; set; } = null;

    public ResourceIdentifier ToResourceIdentifier(bool trimVersion = false, bool ignoreType = false)
    {
        string type = null;
        // With ignoreType set, the identifier is built without a type at all.
        if (!ignoreType) type = Type;
        var resourceIdentifier = new ResourceIdentifier(Kind, type, ApiVersion);

        if (trimVersion)
        {
            string apiVersion = resourceIdentifier.SplitVersion().SubKind;
            // If SplitVersion finds no version, the identifier is rebuilt with no version rather
            // than with the full ApiVersion.
            resourceIdentifier = apiVersion is not null
                ? new ResourceIdentifier(Kind, type, apiVersion)
                : new ResourceIdentifier(Kind, type);
        }

        return resourceIdentifier;
    }

    public HashSet<ResourceDependency> Dependencies { get; set; } = [];

    public HashSet<RuntimeDependency> RuntimeDependencies { get; set; } = [];

    public HashSet<ResourceFileDependency> Files { get; set; } = [];

    public HashSet<ResourceFolderDependency> Folders { get; set; } = [];

    public Dictionary<string, object> Spec { get; set; } = [];

    public HashSet<string> Locks { get; set; } = [];

    /// <summary>
    /// Indicates whether the resource provided by this <see cref="ResourceDefinition"/> has a project key
    /// </summary>
    [JsonIgnore]
    public bool IsArtefactResource => ProjectKey is not null;

    /// <summary>
    /// A shared placeholder with empty required values. Because it is static and mutable, changing
    /// it affects every caller of TryGetResource that misses.
    /// </summary>
    [JsonIgnore]
    public static ResourceDefinition Default { get; } = new()
    {
        Key = string.Empty,
        Name = string.Empty,
        Kind = string.Empty,
        ApiVersion = string.Empty,
    };
}
