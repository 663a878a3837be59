/*
 * Reads the slash-separated parts of a resource identifier's Version.
 */
namespace UiPath.Solutions.Core.Abstractions;

public static class ResourceIdentifierExtensions
{
    public static string? ToServiceName(this ResourceIdentifier identifier)
    {
        // Takes the text before the first slash, so "a/b" gives "a". A null Version gives null.
        var version = identifier.Version?.Split('/')[0];
        return version;
    }

    public static (string NamespaceKind, string? SubKind) SplitVersion(this ResourceIdentifier identifier)
    {
        // An empty or whitespace Version yields (null, null).
        if (string.IsNullOrWhiteSpace(identifier.Version))
        {
            return (null, null);
        }

        var kinds = identifier.Version.Split('/');
        // Three or more parts, as in "a/b/c", throw.
        return kinds.Length switch
        {
            1 => (kinds[0], null),
            2 => (kinds[0], kinds[1]),
            _ => throw new InvalidOperationException("Unknown version " + identifier.Version),
        };
    }
}
