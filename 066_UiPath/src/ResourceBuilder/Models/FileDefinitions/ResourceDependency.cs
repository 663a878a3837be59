/*
 * Models the links a resource declaration holds to other resources, to solution files and to
 * folders. Blank dependency names are normalized to an empty string. File dependencies compare by
 * file name and kind ignoring case, so a hash set keeps one entry per pair whatever the casing.
 */
using System;

namespace UiPath.ResourceBuilder.Models.FileDefinitions;

public class ResourceDependency
{
    private string _name = string.Empty;

    // We always expect a kind
    public required string Kind { get; set; }

    public string Name
    {
        get => _name;
        // Null, empty or whitespace-only names are stored as string.Empty, so readers never get
        // null; for example "  " becomes "".
        set => _name = string.IsNullOrWhiteSpace(value) ? string.Empty : value;
    }
}

public sealed class ResourceFileDependency : IEquatable<ResourceFileDependency>
{
    public ResourceFileDependency(string fileName, string kind)
    {
        FileName = fileName;
        Kind = kind;
    }

    public string FileName { get; set; }

    public string Kind { get; set; }

    public bool Equals(ResourceFileDependency other)
    {
        if (other is null) return false;

        return FileName.Equals(other.FileName, StringComparison.OrdinalIgnoreCase) &&
               Kind.Equals(other.Kind, StringComparison.OrdinalIgnoreCase);
    }

    public override bool Equals(object obj)
    {
        return Equals(obj as ResourceFileDependency);
    }

    public override int GetHashCode()
    {
        // Uses the same case-insensitive comparer as Equals, so "A.xaml" and "a.XAML" hash alike,
        // as equal keys must.
        return HashCode.Combine(
            StringComparer.OrdinalIgnoreCase.GetHashCode(FileName),
            StringComparer.OrdinalIgnoreCase.GetHashCode(Kind));
    }
}

public class ResourceFolderDependency
{
    public ResourceFolderDependency(string fullyQualifiedName)
    {
        FullyQualifiedName = fullyQualifiedName;
    }

    public string FullyQualifiedName { get; set; }
}
