/*
 * Checks a dotted namespace string. It returns Empty for null or whitespace input, and
 * InvalidIdentifier as soon as any dot-separated part fails the identifier check.
 */
using UiPath.Studio.Shared;

namespace UiPath.Studio.Entities.Desktop.Installer.Services;

internal sealed class NamespaceValidator
{
    public NamespaceError Validate(string namespaceIdentifier)
    {
        if (string.IsNullOrWhiteSpace(namespaceIdentifier))
        {
            return NamespaceError.Empty;
        }
        foreach (var part in namespaceIdentifier.Split('.'))
        {
            // This catches empty segments from leading, trailing or doubled dots; for example,
            // "A..B" splits into "A", "" and "B".
            if (string.IsNullOrEmpty(part))
            {
                return NamespaceError.InvalidIdentifier;
            }
            if (!part.IsValidIdentifier())
            {
                return NamespaceError.InvalidIdentifier;
            }
        }
        return NamespaceError.Valid;
    }
}
