/*
 * Metadata of a resource kind and type that lists its versions and picks one, either by API
 * version URI ignoring case or, when none is given, the version marked current.
 */
using System.ComponentModel.DataAnnotations;
using System;
using UiPath.ResourceBuilder.Exceptions;
using UiPath.ResourceBuilder.Localization;
using UiPath.ResourceBuilder.Models.Helpers.Extensions;
using UiPath.Solutions.Core.Abstractions;

namespace UiPath.ResourceBuilder.Models.Response;

public class ResourceMetadata
{
    [Required]
    public string Kind { get; set; }
    public string? Type { get; set; }

    [Required]
    public ResourceMetadataVersion[]? Versions { get; set; } = Array.Empty<ResourceMetadataVersion>();

    public ResourceMetadataVersion? GetVersionOrDefault(string? apiVersion = null)
    {
        if (!string.IsNullOrEmpty(apiVersion))
            return Versions.Find(x => string.Equals(x.Version?.Uri, apiVersion, StringComparison.OrdinalIgnoreCase));

        // A null or empty apiVersion reaches this branch. It reads Version.IsCurrent without a
        // null check, unlike the URI lookup.
        return Versions.Find(x => x.Version.IsCurrent);
    }

    /// <summary>
    /// Throws NotFoundException with code 5001 when no version matches.
    /// </summary>
    public ResourceMetadataVersion GetVersion(string apiVersion)
    {
        return GetVersionOrDefault(apiVersion)
               ?? throw new NotFoundException("5001", LocalizableMessage.Create("Metadata_VersionNotFound", apiVersion).ToString());
    }
}
