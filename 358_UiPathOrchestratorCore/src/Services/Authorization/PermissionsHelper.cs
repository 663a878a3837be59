using System;
using System.Collections.Generic;
using System.Linq;

namespace UiPath.Orchestrator.Core.Services.Authorization;

/// <summary>
/// Where a permission is granted: tenant-wide (orchestrator) or within a folder.
/// </summary>
public enum PermissionScopes
{
    Orchestrator,
    Folder,
}

public static class PermissionsHelper
{
    /// <summary>
    /// The permission groups granted within a folder: the folder counterparts of the tenant-wide
    /// "Units" and "Packages" groups.
    /// </summary>
    private static readonly HashSet<string> FolderGroups = new(StringComparer.OrdinalIgnoreCase) { "SubFolders", "FolderPackages" };

    public static PermissionScopes GetScope(string permission)
        => FolderGroups.Contains(permission.Split('.')[0]) ? PermissionScopes.Folder : PermissionScopes.Orchestrator;

    /// <summary>
    /// The permissions by their scope; with includeEmptyScopes every scope is a key, even one that
    /// none of the permissions has.
    /// </summary>
    public static IDictionary<PermissionScopes, IEnumerable<string>> GroupPermissionsByScope(IEnumerable<string> permissions, bool includeEmptyScopes)
    {
        var grouped = permissions.GroupBy(GetScope).ToDictionary(g => g.Key, g => (IEnumerable<string>)g.ToList());
        if (includeEmptyScopes)
        {
            foreach (PermissionScopes scope in Enum.GetValues(typeof(PermissionScopes)))
                grouped.TryAdd(scope, Array.Empty<string>());
        }

        return grouped;
    }
}
