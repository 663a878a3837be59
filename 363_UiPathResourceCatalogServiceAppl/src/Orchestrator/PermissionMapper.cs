/*
 * Turns view permission names into resource scope names, split into tenant-level and folder-level
 * sets. Permission lists are filtered, either by the tenant set or by a predicate the caller
 * passes, and each match is mapped through PermissionToScope. The per-folder overload also pairs
 * each scope with its folder code.
 */
using System.Collections.Immutable;
using UiPath.ResourceCatalogService.Core;

namespace UiPath.ResourceCatalogService.Application.Orchestrator;

public static class PermissionMapper
{
    public static readonly ImmutableHashSet<string> TenantPermissions = new HashSet<string>
    {
        "AppVersions.View",
        "Machines.View",
        "Packages.View",
    }.ToImmutableHashSet();

    public static readonly ImmutableHashSet<string> FolderPermissions = new HashSet<string>
    {
        "Apps.View",
        "Assets.View",
        "Buckets.View",
        "TaskCatalogs.View",
        "Queues.View",
        "Processes.View",
        "Schedules.View",
        "FolderPackages.View",
    }.ToImmutableHashSet();

    /// <summary>
    /// Cuts off the entity type and the one character after it, so "Apps.View" with entityType
    /// "Apps" gives "View". A string shorter than entityType.Length + 1 throws.
    /// </summary>
    public static string ToPermission(this string permission, string entityType) => permission[(entityType.Length + 1)..];

    /// <summary>
    /// A null DTO or a null Permissions list gives an empty sequence. The result is lazy and is
    /// evaluated when enumerated.
    /// </summary>
    public static IEnumerable<string> ToTenantScopes(this UserPermissionsDto userPermissionsDto) =>
        (userPermissionsDto?.Permissions ?? []).Where(TenantPermissions.Contains).Select(PermissionToScope);

    public static IEnumerable<string> ToFolderScopes(this UserPermissionsDto userPermissionsDto, Func<string, bool> permFunc) =>
        (userPermissionsDto?.Permissions ?? []).Where(permFunc).Select(PermissionToScope);

    public static IEnumerable<FolderScopeModel> ToFolderScopes(this IEnumerable<UserPermissionsDto> userPermissionsDto, Func<string, bool> permFunc)
    {
        var entries = new List<FolderScopeModel>();
        foreach (var folderPermissions in userPermissionsDto)
        {
            // A null Permissions list falls back to an empty sequence, so that folder adds no
            // entries.
            var folderScopes = folderPermissions.Permissions?
                .Where(permFunc)
                .Select(PermissionToScope)
                .Select(scope => new FolderScopeModel { EntityType = scope, FolderCode = folderPermissions.FolderCode })
                ?? [];
            if (folderScopes.Any())
            {
                entries.AddRange(folderScopes);
            }
        }
        return entries;
    }

    public static string PermissionToScope(string permission)
    {
        // "Packages.View" and "FolderPackages.View" both map to "Package", and "Schedules.View"
        // maps to "Trigger". Any other name gives an empty string, so a predicate that accepts
        // names not listed here yields empty scopes.
        return permission switch
        {
            "Apps.View" => "App",
            "AppVersions.View" => "AppVersion",
            "Assets.View" => "Asset",
            "Buckets.View" => "Bucket",
            "TaskCatalogs.View" => "TaskCatalog",
            "Queues.View" => "Queue",
            "Machines.View" => "Machine",
            "Processes.View" => "Process",
            "Packages.View" => "Package",
            "Schedules.View" => "Trigger",
            "FolderPackages.View" => "Package",
            _ => string.Empty,
        };
    }
}
