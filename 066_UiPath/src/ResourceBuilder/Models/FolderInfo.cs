/*
 * Describes a folder whose equality ignores case in name and path and treats a null path as empty,
 * while the folder key must match exactly; the hash code follows the same rules, so equal
 * instances hash alike.
 */
namespace UiPath.ResourceBuilder.Models;

public class FolderInfo
{
    public FolderInfo(string fullyQualifiedName, Guid? folderKey)
    {
        FullyQualifiedName = fullyQualifiedName;
        FolderKey = folderKey;
    }

    public string FullyQualifiedName { get; set; }

    /// <summary>
    /// The constructor leaves this null; equality and hashing treat that like an empty path.
    /// </summary>
    public string Path { get; set; }

    public Guid? FolderKey { get; set; }

    public override bool Equals(object? obj)
    {
        if (obj is not FolderInfo other)
            return false;

        return string.Equals(FullyQualifiedName, other.FullyQualifiedName, StringComparison.OrdinalIgnoreCase) &&
               FolderKey == other.FolderKey &&
               string.Equals(Path ?? string.Empty, other.Path ?? string.Empty, StringComparison.OrdinalIgnoreCase);
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(
            StringComparer.OrdinalIgnoreCase.GetHashCode(FullyQualifiedName),
            FolderKey.GetHashCode(),
            StringComparer.OrdinalIgnoreCase.GetHashCode(Path ?? string.Empty)
        );
    }
}
