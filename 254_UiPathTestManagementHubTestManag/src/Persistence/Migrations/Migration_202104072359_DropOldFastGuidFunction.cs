/*
 * Drops the older one-argument dbo.FastGuid function. Its version number places it after the
 * migration that switches the core table defaults to FastGuidSeq. Down recreates the function.
 */
namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations;

[Tags(MigrationTags.V1)]
[Tags("Development", "Staging", "Production")]
[Migration(202104072359)]
public class Migration_202104072359_DropOldFastGuidFunction : Migration
{
    public override void Up()
    {
        Execute.Sql(@"                
                DROP FUNCTION [dbo].[FastGuid]
            ");
    }
    public override void Down()
    {
        // Unlike FastGuidSeq, this keeps the first 8 bytes of @NewId and has no sequence part. The
        // 8 time bytes still fill GUID bytes 8-15, so values sort by time and then by random
        // bytes.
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
    }
}
