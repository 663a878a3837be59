/*
 * Gives every CustomFieldValues row the TenantId of the object it belongs to. A nullable column is
 * added first, then a dynamic SQL batch deletes values whose object no longer exists and copies
 * TenantId from Requirements, TestCases or TestSets, chosen by ObjectType. Only after that is the
 * column made NOT NULL. For example, a value with the TestCase ObjectType and ObjectId X gets the
 * TenantId of TestCases row X, or is deleted if no such row exists.
 */
using UiPath.TestManagementHub.Common.Enums;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations;

/// <summary>
/// Initialize TenantId for the CustomFieldValues table
/// </summary>
[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202011300615)]
public class Migration_202011300615_AddTenantIdFromObjectToCustomFieldValue : Migration
{
    private const string TableName = "CustomFieldValues";
    private const string SchemaName = "tmcore";

    public override void Up()
    {
        // Added as nullable so that existing rows can be filled in before the constraint is
        // applied.
        Create.Column("TenantId").OnTable(TableName).InSchema(SchemaName).AsGuid().Nullable();

        // Force drops any invalid CFV that doesn't map to any object
        Execute.Sql(
            $@"
                DECLARE @tbl table (TypeId int, TableName varchar(20))
                INSERT INTO @tbl VALUES ({(int) ObjectType.Requirement}, 'Requirements')
                INSERT INTO @tbl VALUES ({(int) ObjectType.TestCase}, 'TestCases')
                INSERT INTO @tbl VALUES ({(int) ObjectType.TestSet}, 'TestSets')

                DECLARE @CustomFieldValueTenantIdMigrations VARCHAR(6000)
                SELECT @CustomFieldValueTenantIdMigrations = COALESCE(@CustomFieldValueTenantIdMigrations + CHAR(13), '') +
                    'DELETE cfv
                    FROM [tmcore].[CustomFieldValues] cfv
                    LEFT JOIN [tmcore].[' + TableName + '] obj ON cfv.[ObjectId] = obj.Id
                    WHERE obj.Id IS NULL AND cfv.[ObjectType] = ' + CAST(TypeId as varchar(4)) + '

                    UPDATE cfv
                    SET [TenantId] = obj.[TenantId]
                    FROM [tmcore].[CustomFieldValues] cfv
                    JOIN [tmcore].[' + TableName + '] obj ON cfv.[ObjectId] = obj.Id
                    WHERE cfv.[ObjectType] = ' + CAST(TypeId as varchar(4))
                FROM @tbl
                EXEC (@CustomFieldValueTenantIdMigrations)");

        // This succeeds only if the batch above set TenantId on every remaining row, so no row may
        // have an ObjectType outside the three listed.
        Alter.Column("TenantId").OnTable(TableName).InSchema(SchemaName).AsGuid().NotNullable();
    }

    /// <summary>
    /// Only drops the column; rows deleted by Up are not restored.
    /// </summary>
    public override void Down() =>
        Delete.Column("TenantId").FromTable(TableName).InSchema(SchemaName);
}
