namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations;

// Table and column names as the migrations wrote them at the time (the rbac tables before the
// 2023 role changes, the ResourceUserRoles rows and the TestStepLogs columns); they stay fixed
// whatever the entities are called later.

/// <summary>
/// Columns of tmcore.TestStepLogs (and of the attachment rows it moves).
/// </summary>
internal static class ColumnNames
{
    public const string ActionType = nameof(ActionType);
    public const string ClipboardData = nameof(ClipboardData);
    public const string Comment = nameof(Comment);
    public const string Description = nameof(Description);
    public const string ExpectedResult = nameof(ExpectedResult);
    public const string HasAttachment = nameof(HasAttachment);
    public const string HasError = nameof(HasError);
    public const string Id = nameof(Id);
    public const string ObjectId = nameof(ObjectId);
    public const string ObjectType = nameof(ObjectType);
    public const string OrderNo = nameof(OrderNo);
    public const string Result = nameof(Result);
    public const string TenantId = nameof(TenantId);
    public const string TestCaseLogId = nameof(TestCaseLogId);
    public const string TestStepId = nameof(TestStepId);
}

/// <summary>
/// Columns of rbac.ResourceUserRoles.
/// </summary>
internal static class UserRoleTable
{
    public const string Created = nameof(Created);
    public const string CreatedBy = nameof(CreatedBy);
    public const string Deleted = nameof(Deleted);
    public const string ResourceId = nameof(ResourceId);
    public const string ResourceType = nameof(ResourceType);
    public const string RoleId = nameof(RoleId);
    public const string TenantId = nameof(TenantId);
    public const string Updated = nameof(Updated);
    public const string UpdatedBy = nameof(UpdatedBy);
    public const string UserOrGroupId = nameof(UserOrGroupId);
    public const string UserType = nameof(UserType);
}

/// <summary>
/// rbac.Roles.
/// </summary>
internal static class RolesOld
{
    public const string TableName = "Roles";

    public static class Columns
    {
        public const string Deleted = nameof(Deleted);
        public const string DeletedBy = nameof(DeletedBy);
        public const string Description = nameof(Description);
        public const string Id = nameof(Id);
        public const string IsDeleted = nameof(IsDeleted);
        public const string IsStatic = nameof(IsStatic);
        public const string Name = nameof(Name);
        public const string ResourceType = nameof(ResourceType);
    }
}

/// <summary>
/// rbac.RolePermissions.
/// </summary>
internal static class RolePermissionsOld
{
    public const string TableName = "RolePermissions";

    public static class Columns
    {
        public const string Created = nameof(Created);
        public const string CreatedBy = nameof(CreatedBy);
        public const string Permission = nameof(Permission);
        public const string RoleId = nameof(RoleId);
        public const string TenantId = nameof(TenantId);
        public const string Updated = nameof(Updated);
        public const string UpdatedBy = nameof(UpdatedBy);
    }
}

/// <summary>
/// rbac.ResourceUserRoles.
/// </summary>
internal static class ResourceUserRolesOld
{
    public const string TableName = "ResourceUserRoles";

    public static class Columns
    {
        public const string Created = nameof(Created);
        public const string CreatedBy = nameof(CreatedBy);
        public const string RoleId = nameof(RoleId);
        public const string TenantId = nameof(TenantId);
        public const string Updated = nameof(Updated);
        public const string UpdatedBy = nameof(UpdatedBy);
        public const string UserOrGroupId = nameof(UserOrGroupId);
        public const string UserType = nameof(UserType);
    }
}
