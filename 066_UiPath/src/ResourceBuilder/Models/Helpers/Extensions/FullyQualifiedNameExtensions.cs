/*
 * Derives folder relationships from slash-separated fully qualified names and guid paths, leaving
 * the parent steps to Folders.GetParentFqn and Folders.GetParentPath.
 */
using System;
using System.Collections.Generic;
using UiPath.ResourceBuilder.Models.FileDefinitions;

namespace UiPath.ResourceBuilder.Models.Helpers.Extensions;

public static class FullyQualifiedNameExtensions
{
    public static IEnumerable<FolderIdentifier> GetAllPathsInFullyQualifiedName(this FolderIdentifier folder)
    {
        // The starting folder comes first and each ancestor is appended after it. The loop ends
        // once a name has no slash, so a top-level folder yields only itself.
        List<FolderIdentifier> identifiers = [folder];

        while (!string.IsNullOrEmpty(folder.FullyQualifiedName) &&
               folder.FullyQualifiedName.LastIndexOf("/", StringComparison.OrdinalIgnoreCase) != -1)
        {
            var parentIdentifier = Folders.GetParentFqn(folder.FullyQualifiedName);
            var parentPath = Folders.GetParentPath(folder.Path);

            folder = new FolderIdentifier(parentIdentifier, parentPath);
            identifiers.Add(folder);
        }

        return identifiers;
    }

    public static string GetParentPath(this FolderIdentifier folder)
    {
        return Folders.GetParentPath(folder.Path);
    }

    public static int GetFolderDepth(this string fullyQualifiedName)
    {
        if (fullyQualifiedName == null) return 0;
        // A name with no slash, including "", counts as depth 1; otherwise empty segments are
        // dropped, so "A//B/" gives 2.
        return fullyQualifiedName.Contains("/", StringComparison.CurrentCulture)
            ? fullyQualifiedName.Split("/", StringSplitOptions.RemoveEmptyEntries).Length
            : 1;
    }

    public static string GetFolderName(this string fullyQualifiedName)
    {
        if (string.IsNullOrEmpty(fullyQualifiedName))
            return fullyQualifiedName;

        // Empty segments are removed before taking the last one, so "A/B/" gives "B".
        var parts = fullyQualifiedName.Split("/", StringSplitOptions.RemoveEmptyEntries);
        return parts[^1];
    }
}
