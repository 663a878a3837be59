/*
 * Resource identifier that is equal to another when Kind, Key and Type match ignoring case, with a
 * null Type counted as empty. Folders plays no part in equality or hashing.
 */
using System;
using System.Collections.Generic;
using UiPath.ResourceBuilder.Models.Response;

namespace UiPath.ResourceBuilder.Models.Internal;

public class ImportResourceIdentifier : BaseResourceIdentifier
{
    public List<FolderInfo>? Folders { get; set; }

    public override bool Equals(object? obj)
    {
        if (obj is ImportResourceIdentifier other)
        {
            return string.Equals(Kind, other.Kind, StringComparison.OrdinalIgnoreCase) &&
                   string.Equals(Key, other.Key, StringComparison.OrdinalIgnoreCase) &&
                   string.Equals(Type ?? string.Empty, other.Type ?? string.Empty, StringComparison.OrdinalIgnoreCase);
        }

        return false;
    }

    /// <summary>
    /// Kind and Key must be non-null here, because the comparer's GetHashCode throws on null.
    /// </summary>
    public override int GetHashCode()
    {
        return HashCode.Combine(
            StringComparer.OrdinalIgnoreCase.GetHashCode(Key),
            StringComparer.OrdinalIgnoreCase.GetHashCode(Kind),
            StringComparer.OrdinalIgnoreCase.GetHashCode(Type ?? string.Empty));
    }
}
