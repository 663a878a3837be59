using System.Linq;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Util
{
    /// <summary>
    /// T-SQL that the migrations run for role permissions and for unique indexes. The permission
    /// and role names are the migrations' own constants; quotes in them are doubled.
    /// </summary>
    public static class SqlCommandsHelpers
    {
        /// <summary>
        /// Grants the permission to every role of that name (host and tenants) that lacks it.
        /// </summary>
        public static string GetAddPermissionsForRoleQuery(string permission, string roleName)
            => "INSERT INTO [Permissions] (Name, IsGranted, CreationTime, RoleId, Discriminator, TenantId) " +
               $"SELECT {Text(permission)}, 1, GETUTCDATE(), r.Id, 'RolePermissionSetting', r.TenantId FROM [Roles] r " +
               $"WHERE r.Name = {Text(roleName)} AND NOT EXISTS (SELECT 1 FROM [Permissions] p WHERE p.RoleId = r.Id AND p.Name = {Text(permission)})";

        /// <summary>
        /// Gives every role that holds the source permission the target permission with the same
        /// grant, unless it has it already.
        /// </summary>
        public static string GetClonePermissionsQuery(string sourcePermission, string targetPermission)
            => "INSERT INTO [Permissions] (Name, IsGranted, CreationTime, RoleId, Discriminator, TenantId) " +
               $"SELECT {Text(targetPermission)}, s.IsGranted, GETUTCDATE(), s.RoleId, 'RolePermissionSetting', s.TenantId FROM [Permissions] s " +
               $"WHERE s.Name = {Text(sourcePermission)} AND s.RoleId IS NOT NULL " +
               $"AND NOT EXISTS (SELECT 1 FROM [Permissions] t WHERE t.RoleId = s.RoleId AND t.Name = {Text(targetPermission)})";

        /// <summary>
        /// As GetClonePermissionsQuery, for the roles of that name only.
        /// </summary>
        public static string GetClonePermissionsQueryForRole(string sourcePermission, string targetPermission, string roleName)
            => GetClonePermissionsQuery(sourcePermission, targetPermission) +
               $" AND s.RoleId IN (SELECT r.Id FROM [Roles] r WHERE r.Name = {Text(roleName)})";

        public static string GetDeletePermissionsQuery(string permission)
            => $"DELETE FROM [Permissions] WHERE Name = {Text(permission)}";

        /// <summary>
        /// A unique constraint is a filtered unique index; unless null values count as one value,
        /// rows with a null in a key column are left out of it.
        /// </summary>
        public static string GetIndexCreateQuery(string table, bool uniqueConstraint, bool nullValuesNotDistinct, string[] indexColumns, string[] includeColumns = null)
        {
            var sql = $"CREATE {(uniqueConstraint ? "UNIQUE " : "")}NONCLUSTERED INDEX [{IndexName(uniqueConstraint, indexColumns)}] ON [dbo].[{table}] " +
                      $"({string.Join(", ", indexColumns.Select(c => $"[{c}]"))})";
            if (includeColumns != null && includeColumns.Length > 0)
                sql += $" INCLUDE ({string.Join(", ", includeColumns.Select(c => $"[{c}]"))})";
            if (!nullValuesNotDistinct)
                sql += " WHERE " + string.Join(" AND ", indexColumns.Select(c => $"[{c}] IS NOT NULL"));
            return sql;
        }

        public static string GetIndexDropQuery(string table, bool uniqueConstraint, string[] indexColumns)
            => $"DROP INDEX [{IndexName(uniqueConstraint, indexColumns)}] ON [dbo].[{table}]";

        private static string IndexName(bool unique, string[] columns) => (unique ? "UX_" : "IX_") + string.Join("_", columns);

        private static string Text(string value) => "N'" + value.Replace("'", "''") + "'";
    }
}
