/*
 * Rewrites the package name held in a process resource's spec when a solution is renamed, while
 * leaving any package name the user set themselves unchanged. The solution and project parts of
 * the name are each cut to a length limit, so that the sanitized id stays near 100 characters.
 */
using System;
using UiPath.ResourceBuilder.Models.FileDefinitions;

namespace UiPath.ResourceBuilder.Extensions;

public static class ChangePackageNameExtensions
{
    private const int MaxLength = 100;
    private const int SeparationCharactersNo = 2; // separation characters in package id

    public static bool IsProcessArtefact(this ResourceDefinition processResource)
    {
        return processResource.IsArtefactResource
               && processResource.Kind.Equals("process", StringComparison.InvariantCultureIgnoreCase);
    }

    public static void ChangePackageName(this ResourceDefinition processResource, string? solutionName, string projectName, string? oldSolutionName)
    {
        if (string.IsNullOrEmpty(solutionName))
            return;

        if (!processResource.Spec.TryGetValue("packageName", out var oldPackageNameValue))
            processResource.Spec.Add("packageName", null);

        string? oldPackageName = oldPackageNameValue?.ToString();
        // The budget left after the type and the two dot separators is split evenly between the
        // solution and project parts; for a Type of "process" this is (100 - 2 - 7) / 2 = 45
        // characters each.
        int useMaxLength = (MaxLength - SeparationCharactersNo - processResource.Type?.Length ?? 0) / SeparationCharactersNo;
        string newPackageName =
            $"{solutionName.Truncate(useMaxLength)}.{processResource.Type}.{projectName.Truncate(useMaxLength)}".SanitizeNuGetPackageName();
        // This rebuilds the name that the old solution would have generated, so that a stored name
        // can be recognised as generated rather than custom.
        string oldPackageContainer =
            $"{oldSolutionName.Truncate(useMaxLength)}.{processResource.Type}.{processResource.Name.Truncate(useMaxLength)}".SanitizeNuGetPackageName();

        // The name is replaced only when it is missing or still equals the generated name,
        // compared case-insensitively; a custom name is kept.
        if (string.IsNullOrEmpty(oldPackageName) ||
            oldPackageName.Equals(oldPackageContainer, StringComparison.InvariantCultureIgnoreCase))
            processResource.Spec["packageName"] = newPackageName;
    }
}
