/*
 * Holds the binding metadata fields that every metadata subtype shares, and decides whether a
 * binding counts as a solution resource.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UiPath.Solutions.Core.Abstractions.Bindings;

public class BaseMetadata
{
    private static readonly Version _dynamicBindingsMinVersion = Version.Parse("2.2");

    public string? ActivityName { get; set; }

    public string? BindingsVersion { get; set; }

    public string? SolutionsSupport { get; set; }

    /// <summary>
    /// True when SolutionsSupport parses as true, or when BindingsVersion parses to at least 2.2.
    /// "2.10" qualifies because Version compares minor numbers numerically, while "2" fails to
    /// parse.
    /// </summary>
    public bool IsSolutionResource =>
        (!string.IsNullOrEmpty(SolutionsSupport) &&
            Boolean.TryParse(SolutionsSupport, out bool supportsSolutions) && supportsSolutions) ||
        (Version.TryParse(BindingsVersion, out var bindingsVersion) && bindingsVersion >= _dynamicBindingsMinVersion);
}
