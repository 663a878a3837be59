/*
 * Describes a whole migration package: per-type object counts, the project, a package id, name,
 * size, chunk size and schema version. Its ProjectImportSchema attribute pairs an empty path with
 * manifest.json. Strings start empty and the numbers start at zero, so omitted fields never read
 * as null.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Attributes;
using UiPath.TestManagementHub.Common.JsonConverters;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;

[IntroducedIn("1.0.0")]
[ProjectImportSchema("", "manifest.json")]
public class ManifestDto : BaseDto
{
    [IntroducedIn("1.0.0")]
    [JsonProperty("objectCountDetails")]
    public ObjectCountsDto ObjectCountDetails { get; set; }

    [IntroducedIn("1.0.0")]
    [JsonProperty("project")]
    public ProjectDto ProjectDetails { get; set; }

    [IntroducedIn("1.0.0")]
    [JsonProperty("tmPackageId")]
    public Guid TMPackageId { get; set; }

    /// <summary>
    /// PackageName, PackageSize and ChunkSize are the only properties here marked
    /// ProjectImportSchemaIgnore.
    /// </summary>
    [IntroducedIn("1.0.0")]
    [ProjectImportSchemaIgnore]
    [JsonProperty("packageName")]
    [MaxLength(255)]
    [JsonConverter(typeof(TrimPropertyValueConverter), 255)]
    public string PackageName { get; set; } = string.Empty;

    [IntroducedIn("1.0.0")]
    [ProjectImportSchemaIgnore]
    [JsonProperty("packageSize")]
    public long PackageSize { get; set; } = 0;

    [IntroducedIn("1.0.0")]
    [ProjectImportSchemaIgnore]
    [JsonProperty("chunkSize")]
    public int ChunkSize { get; set; } = 0;

    /// <summary>
    /// Capped at 128 characters, shorter than the 255 used for the package name.
    /// </summary>
    [IntroducedIn("1.0.0")]
    [JsonProperty("schemaVersion")]
    [MaxLength(128)]
    [JsonConverter(typeof(TrimPropertyValueConverter), 128)]
    public string SchemaVersion { get; set; } = string.Empty;
}
