using System.Collections.Immutable;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;
using System.Text.Json.Nodes;

using UiPath.Solutions.Core.Abstractions.Bindings;

namespace UiPath.Solutions.Core.Abstractions.Models;

/// <summary>
/// A package dependency on another resource; Key and Kind carry [Required], so validation rejects a
/// dependency without them.
/// </summary>
public class Dependency
{
    /// <summary>
    /// Gets the requested external dependency package key.
    /// </summary>
    [Required]
    public string? Key { get; set; }

    /// <summary>
    /// Gets the friendly human readable name of the external dependency package.
    /// </summary>
    public string? Name { get; set; }

    public string? Namespace { get; set; }

    /// <summary>
    /// Gets the dependency resource kind.
    /// </summary>
    [Required]
    public string? Kind { get; set; }

    /// <summary>
    /// Gets the the dependency resource type.
    /// </summary>
    public string? Type { get; set; }

    public Guid? FolderKey { get; set; }

    public bool? HasSameFolder { get; set; }
}

public class ExportPackageConfiguration
{
    public string? Name { get; set; }
    /// <summary>
    /// Entries may be null, so readers of ConfigurationResources and Locks must tolerate null
    /// items.
    /// </summary>
    public ICollection<ExportPackageConfigurationResource?> ConfigurationResources { get; set; } = new List<ExportPackageConfigurationResource?>();
    public ICollection<SolutionLocksResource?> Locks { get; set; } = new List<SolutionLocksResource?>();
}

public class ExportPackageConfigurationResource : PackageConfigurationResourceBase<JsonNode>
{
}

/// <summary>
/// Represent a package folder to be extracted from the source control
/// </summary>
public class PackageBundleFolder
{
    public Guid Key { get; set; }

    /// <summary>
    /// Path of the source folder providing this folder on source control
    /// </summary>
    public string? FolderPath { get; set; }

    /// <summary>
    /// The folder path within the package
    /// </summary>
    public string? SolutionPath { get; set; }

    /// <summary>
    /// The folder path relative to source control
    /// </summary>
    public string? SourcePath { get; set; }
}

/// <summary>
/// Pairs a resource key with a configuration spec of type T; the export form uses a raw JsonNode so
/// any spec shape is kept.
/// </summary>
public abstract class PackageConfigurationResourceBase<T>
{
    public T Spec { get; set; }

    public string? ResourceKey { get; set; }
}

public class PackageExportResource : SolutionResourceBase
{
    public ICollection<PackageBundleFolder> Folders { get; set; } = new List<PackageBundleFolder>();
}

public class PackageExportResources
{
    public ICollection<PackageExportResource> Resources { get; set; } = new List<PackageExportResource>();
    public ICollection<SolutionFile> Files { get; set; } = new List<SolutionFile>();
}

/// <summary>
/// A runtime binding of a resource; BindingType and ResourceKind are required members and must be
/// set by every initializer.
/// </summary>
public class RuntimeDependency
{
    public required string BindingType { get; set; }
    public string? BindingKey { get; set; }
    public BaseMetadata? BindingMetadata { get; set; }
    public required string ResourceKind { get; set; }
    public string? ResourceType { get; set; }
    public string? ResourceKey { get; set; }
    public string? ResourceName { get; set; }
    public Guid? FolderKey { get; set; }
    /// <summary>
    /// Starts empty rather than null, so callers can add binding values without a null check.
    /// </summary>
    public Dictionary<string, BindingsResourceProperty> BindingValues { get; set; } = new();
}

public class SolutionFile
{
    [Required]
    public string Key { get; set; } = null!;

    [Required]
    public string Kind { get; set; } = null!;

    [Required]
    public string Name { get; set; } = null!;

    public string? Version { get; set; }

    [Required]
    public string Url { get; set; } = null!;
}

public class SolutionLocksResource
{
    public string? ResourceKey { get; set; }
    /// <summary>
    /// A set, so adding the same lock twice keeps one entry; a null lock is allowed.
    /// </summary>
    public ISet<string?> Locks { get; set; } = new HashSet<string?>();
}

public class SolutionPackageInfo
{
    /// <summary>
    /// JsonRequired makes deserialization fail when the Version property is absent from the JSON,
    /// though an explicit null still passes.
    /// </summary>
    [JsonRequired]
    public string? Version { get; set; }
}
/// <summary>
/// Represents a resource in a solution package
/// </summary>
public abstract class SolutionResourceBase : IResource
{
    /// <summary>
    /// The package resource API version.
    /// </summary>
    public required string ApiVersion { get; set; }

    /// <summary>
    /// The type of the resource.
    /// </summary>
    public required string Kind { get; set; }

    public string? Type { get; set; }

    /// <summary>
    /// The resource unique identifier.
    /// </summary>
    public required string Key { get; set; }

    /// <summary>
    /// Collections start empty so serialized resources without dependencies or files read as empty
    /// lists, not null.
    /// </summary>
    public List<Dependency> Dependencies { get; set; } = new();
    public List<RuntimeDependency> RuntimeDependencies { get; set; } = new();
    public SolutionFile[] Files { get; set; } = Array.Empty<SolutionFile>();
}
