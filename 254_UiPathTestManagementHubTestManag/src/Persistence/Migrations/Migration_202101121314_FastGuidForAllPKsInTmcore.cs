/*
 * Adds a dbo.FastGuid function and makes it the default for the Id column of each listed tmcore
 * table. It replaces an existing default constraint where one is named, and adds a new one where
 * none is named. Down reverses both steps, then drops the function.
 */
using System.Collections.Generic;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202101121314)]
public class Migration_202101121314_FastGuidForAllPKsInTmcore : Migration
{
    private const string SchemaName = "tmcore";

    /// <summary>
    /// A null value means the table has no Id default to replace, and a DF_{table}_Id constraint is
    /// created instead.
    /// </summary>
    private readonly Dictionary<string, string> Tables =
        new()
        {
            { "ConnectorDefects", "DF_ConnectorDefects_id" },
            { "Connectors", "DF_Connectors_id" },
            { "CustomFieldDefinitions", null },
            { "CustomFieldValues", null },
            { "Defects", "DF_Defects_id" },
            { "ObjectLabels", "DF_ObjectLabels_id" },
            { "Projects", "DF_Projects_id" },
            { "ProjectSettings", null },
            { "Requirements", "DF_Requirements_id" },
            { "Settings", null },
            { "TestCases", "DF_Testcases_id" },
            { "TestExecutions", "DF_TestExecutions_id" },
            { "TestSets", "DF_Testsets_id" },
            { "TestSteps", "DF_Teststeps_id" }
        };

    public override void Up()
    {
        // Keeps the first 8 bytes of @NewId and puts the current UTC time in the last 8 bytes.
        // Bytes 10-15 hold the date and the high time bytes, and bytes 8-9 the low time bytes.
        // Given the comparison order noted below, later ids sort after earlier ones.
        Execute.Sql(@"                
    CREATE FUNCTION [dbo].[FastGuid]
    (
        @NewId UNIQUEIDENTIFIER
    )
    RETURNS UNIQUEIDENTIFIER
    AS
    BEGIN
        DECLARE @BinaryTime BINARY(9) = CONVERT(VARBINARY(9), SYSUTCDATETIME())

        -- DATETIME2 (as binary has the following structure
        -- 1st byte precision (for SYSUTCDATETIME default is 7)
        -- bytes 2-6 is time component in reverse byte order
        -- bytes 7-9 is date component in reverse byte order

        DECLARE @Reverted BINARY(9) = CONVERT(BINARY(9), REVERSE(@BinaryTime))

        -- UNIQUEIDENTIFIER comparison byte order is: 10, 11, 12, 13, 14, 15, 8, 9, 6, 7, 4, 5, 0, 1, 2, 3 

        RETURN CONVERT(UNIQUEIDENTIFIER, CONVERT(VARBINARY(8), @NewId) 
                + CONVERT(BINARY(2), SUBSTRING(@Reverted, 7, 2)) 
                + CONVERT(BINARY(6), SUBSTRING(@Reverted, 1, 6)) 
                )
    END
            ");


        // The function must exist before any DEFAULT can refer to it.
        foreach ((string tableName, string constraintName) in Tables)
        {
            if (constraintName is not null)
            {
                Execute.Sql($@"
                        ALTER TABLE [{SchemaName}].[{tableName}] DROP CONSTRAINT {constraintName}
                    ");
            }

            // For example, CustomFieldValues has no named constraint, so this adds
            // DF_CustomFieldValues_Id.
            Execute.Sql($@"
                    ALTER TABLE [{SchemaName}].[{tableName}] ADD CONSTRAINT {constraintName ?? $"DF_{tableName}_Id"} DEFAULT (dbo.FastGuid(NEWID())) FOR Id
                ");
        }
    }

    public override void Down()
    {
        foreach ((string tableName, string constraintName) in Tables)
        {
            // Dropped by the same name Up used, so a null entry drops the DF_{table}_Id
            // constraint.
            Execute.Sql($@"
                    ALTER TABLE [{SchemaName}].[{tableName}] DROP CONSTRAINT {constraintName ?? $"DF_{tableName}_Id"} 
                ");

            // Only tables that had a default before Up get NEWID() back; the others end with no Id
            // default.
            if (constraintName is not null)
            {
                Execute.Sql($@"
                        ALTER TABLE [{SchemaName}].[{tableName}] ADD CONSTRAINT {constraintName} DEFAULT (NEWID()) FOR Id
                    ");
            }
        }

        // Dropped last, because SQL Server will not drop a function that a default constraint
        // still refers to.
        Execute.Sql($@"                
                DROP FUNCTION [dbo].[FastGuid]
            ");
    }
}
