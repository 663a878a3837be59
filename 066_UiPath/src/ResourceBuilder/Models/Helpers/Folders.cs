/*
 * Helpers for two string forms of a folder's location: a fully qualified name of display names
 * joined by "/", and a path of folder keys joined by ".". Parent, display-name and key lookups
 * each work on the last delimiter. The other methods rewrite or compare leading segments.
 * GetCommonRoot and GetPrefixIndex ignore case, while ReplaceFqnParts matches case exactly.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UiPath.ResourceBuilder.Models.Helpers;

public static class Folders
{
    public const string FullyQualifiedNameDelimiter = "/";

    public const string PathDelimiter = ".";
    
    public const int FolderMaxDepth = 7;

    /// <summary>
    /// Drops the last segment, so "A/B/C" gives "A/B". A name with no "/" gives an empty string.
    /// </summary>
    public static string GetParentFqn(this string fqn)
    {
        return GetParentFromDelimitedString(fqn, FullyQualifiedNameDelimiter);
    }

    public static string GetParentPath(string path)
    {
        return GetParentFromDelimitedString(path, PathDelimiter);
    }

    /// <summary>
    /// Parses only the last "."-separated segment, so "g1.g2" yields g2. A last segment that is not
    /// a Guid, including the empty one after a trailing ".", yields null.
    /// </summary>
    public static Guid? GetCurrentKey(string path)
    {
        if (string.IsNullOrEmpty(path))
            return null;

        var pathParts = path.Split(PathDelimiter);
        return Guid.TryParse(pathParts[^1], out var pathGuid)
            ? pathGuid
            : null;
    }

    public static string? GetDisplayName(string fqn)
    {
        if(string.IsNullOrEmpty(fqn))
            return null;

        var pathParts = fqn.Split(FullyQualifiedNameDelimiter);

        return pathParts[^1];
    }

    /// <summary>
    /// For "g1.g2" the parent path is "g1", giving g1. A single-segment path has an empty parent
    /// and yields null.
    /// </summary>
    public static Guid? GetParentKey(string path)
    {
        if (string.IsNullOrEmpty(path))
            return null;
        
        var parentKey = GetParentPath(path);

        return GetCurrentKey(parentKey);
    }
    
    /// <summary>
    /// Example: fqn "Root/A/B", old "Root/A" and new "Root/X" give startIndex 0 and endIndex 1, so
    /// "A" becomes "X" and the result is "Root/X/B". When old and new differ in segment count, fqn
    /// is returned unchanged.
    /// </summary>
    public static string ReplaceFqnParts(string fqn, string oldFqn, string newFqn)
    {
        var pathParts = fqn.Split(FullyQualifiedNameDelimiter, StringSplitOptions.RemoveEmptyEntries);
        var oldParts = oldFqn.Split(FullyQualifiedNameDelimiter, StringSplitOptions.RemoveEmptyEntries);
        var newParts = newFqn.Split(FullyQualifiedNameDelimiter, StringSplitOptions.RemoveEmptyEntries);

        if (oldParts.Length != newParts.Length)
            return fqn;

        var startIndex = Array.IndexOf(pathParts, oldParts.First());
        var endIndex = Array.LastIndexOf(pathParts, oldParts.Last());

        // This split keeps empty entries so that leading, trailing or doubled "/" survive the
        // join. Each segment is matched by its position in the old name, so a name repeated in
        // the old name is renamed only where it stands.
        var newFqnParts = fqn.Split(FullyQualifiedNameDelimiter, StringSplitOptions.None)
            .Select((e, index) => index >= startIndex 
                                  && index <= endIndex
                                  && index - startIndex < oldParts.Length
                                  && e == oldParts[index - startIndex]
                ? newParts[index - startIndex]
                : e);

        return string.Join(FullyQualifiedNameDelimiter, newFqnParts);
    }

    
    /// <summary>
    /// Swaps only the first segment, so "Old/A/B" with "New" gives "New/A/B". A blank replacement
    /// keeps fqn. A name with no "/", or one starting with "/", becomes just the replacement.
    /// </summary>
    public static string UpdateRootFolderName(
       this string fqn, string rootReplacement)
    {
        if (string.IsNullOrWhiteSpace(rootReplacement))
            return fqn ?? string.Empty;

        if (string.IsNullOrWhiteSpace(fqn))
            return string.Empty;

        if (fqn.IndexOf(FullyQualifiedNameDelimiter, StringComparison.OrdinalIgnoreCase) <= 0)
            return rootReplacement;

        return rootReplacement + fqn.Remove(0, fqn.IndexOf(FullyQualifiedNameDelimiter, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// Shortens the first name until each later name equals it or lies under it. For "A/B/C",
    /// "A/B/D", "A/E" the root goes to "A/B", then to "A". Running out of segments, or an empty
    /// array, gives empty.
    /// </summary>
    public static string GetCommonRoot(string[] fullyQualifiedNames)
    {
        if (fullyQualifiedNames.Length == 0)
            return string.Empty;

        var root = fullyQualifiedNames[0];
        var index = 1;

        while (index < fullyQualifiedNames.Length)
        {
            while (!string.Equals(fullyQualifiedNames[index],root,StringComparison.OrdinalIgnoreCase)
                   && !fullyQualifiedNames[index].StartsWith($"{root}/",StringComparison.OrdinalIgnoreCase))
            {
                root = GetParentFqn(root);
                if (string.IsNullOrEmpty(root))
                    return string.Empty;
            }

            index++;
        }

        return root;
    }

    public static bool IsValidFolderName(string folderName)
    {
        return !string.IsNullOrWhiteSpace(folderName) && !folderName.Contains(FullyQualifiedNameDelimiter);
    }

    /// <summary>
    /// Compares segments from the end and returns the count of leading segments on each side that
    /// sit before the shared suffix. "A/B/C" against "X/Y/C" gives (2, 2). If every compared
    /// segment matches, the full counts are returned.
    /// </summary>
    public static (int oldIndex, int newIndex) GetPrefixIndex(string oldPath, string newPath, string delimiter)
    {
        var oldPathParts = oldPath.Split(delimiter, StringSplitOptions.RemoveEmptyEntries).Reverse().ToArray();
        var newPathParts = newPath.Split(delimiter, StringSplitOptions.RemoveEmptyEntries).Reverse().ToArray();

        int index = 0;
        int minLength = int.Min(oldPathParts.Length, newPathParts.Length);
        for (int i = 0; i < minLength; i++)
        {
            if (!string.Equals(oldPathParts[i], newPathParts[i], StringComparison.OrdinalIgnoreCase))
            {
                index = i;
                break;
            }
        }

        return (oldPathParts.Length - index, newPathParts.Length-index);
    }

    /// <summary>
    /// Replaces the first segment with rootFqn, which may hold several segments: "Old/A" with "R/S"
    /// gives "R/S/A". An empty name gives rootFqn alone.
    /// </summary>
    public static string ReplaceWithRootFqn(this string currentFQN, string rootFqn)
    {
        var pathParts = currentFQN.Split(FullyQualifiedNameDelimiter);
        var newFqn = pathParts
            .Skip(1)
            .Prepend(rootFqn);

        return string.Join(FullyQualifiedNameDelimiter, newFqn);
    }

    private static string GetParentFromDelimitedString(string identifier, string delimiter)
    {
        if (identifier == null) return string.Empty;

        var index = identifier.LastIndexOf(delimiter);

        return index == -1 ? string.Empty : identifier[..index];
    }
}
