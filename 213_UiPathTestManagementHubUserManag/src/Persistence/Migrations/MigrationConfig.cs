/*
 * Collects the database schema, table and column names as compile-time string constants, so any
 * code that builds or alters these user-management tables refers to one shared definition of each
 * identifier.
 */
namespace UiPath.TestManagementHub.UserManagement.Persistence.Migrations;

public static class MigrationConfig
{
    /// <summary>
    /// Because these are const, each value is copied into any calling assembly when it compiles, so
    /// a changed value reaches other assemblies only after they are rebuilt.
    /// </summary>
    public const string SCHEMA = "tmusr";
    public const string TABLE_USERS = "Users";
    public const string TABLE_USERDATA = "UserData";
    public const string TABLE_USERSESSIONS = "UserSessions";

    public const string COLUMN_EMAIL = "Email";
    public const string COLUMN_FIRST_NAME = "FirstName";
    public const string COLUMN_LAST_NAME = "LastName";
    public const string COLUMN_PASSWORD = "Password";
    public const string COLUMN_USERNAME = "UserName";
    public const string COLUMN_OBJECT_TYPE = "ObjectType";
    public const string ColumnTenantId = "TenantId";
    public const string ColumnSource = "Source";
    public const string ColumnIsActive = "IsActive";
    public const string ColumnIdentityProviderId = "IdentityProviderId";
    public const string ColumnIsAdmin = "IsAdmin";
    public const string ColumnHasRequestedAccess = "HasRequestedAccess";
    public const string ColumnId = "Id";
}
