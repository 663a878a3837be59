/*
 * Names a folder by fully qualified name and path, deriving Key from the path via
 * Folders.GetCurrentKey; only Key may be reassigned afterwards.
 */
using UiPath.ResourceBuilder.Models.Helpers;

namespace UiPath.ResourceBuilder.Models;

public class FolderIdentifier
{
    public FolderIdentifier(string fullyQualifiedName, string path)
    {
        Path = path;
        FullyQualifiedName = fullyQualifiedName;
        Key = Folders.GetCurrentKey(path);
    }

    public string Path { get; private set; }

    public Guid? Key { get; set; }

    public string FullyQualifiedName { get; private set; }
}
