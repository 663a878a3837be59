/*
 * Identifies a resource within a named service. ServiceName is compared ignoring case, and
 * ResourceIdentifier uses its own Equals, so a non-null ServiceName is required.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace UiPath.ResourceBuilder.Models.Internal;

public class ProjectResourceIdentifier
{

    [Required]
    public string ServiceName { get; set; }

    [Required]
    public ImportResourceIdentifier ResourceIdentifier { get; set; }

    public override bool Equals(object? obj)
    {
        return obj is ProjectResourceIdentifier projectReference &&
               ServiceName.Equals(projectReference.ServiceName, StringComparison.OrdinalIgnoreCase) &&
               EqualityComparer<ImportResourceIdentifier>.Default.Equals(ResourceIdentifier, projectReference.ResourceIdentifier);
    }

    public override int GetHashCode()
    {
        // A null ResourceIdentifier hashes as -1, which keeps the hash consistent with Equals
        // treating two nulls as equal.
        return HashCode.Combine(StringComparer.OrdinalIgnoreCase.GetHashCode(ServiceName), ResourceIdentifier?.GetHashCode() ?? -1);
    }
}
