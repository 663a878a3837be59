/*
 * Creates the scalar function dbo.FastGuidSeq, which builds a GUID that SQL Server sorts by
 * current UTC time, then by a caller-given sequence number, then by random bytes; Down drops it.
 */
namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations;

[Tags(MigrationTags.V1)]
[Tags("Development", "Staging", "Production")]
[Migration(202104070000)]
public class Migration_202104070000_CreateNewFastGuidSeqFunction : Migration
{
    public override void Up()
    {
        // GUID bytes 10-15 and 8-9 get the date and time from the reversed DATETIME2 bytes, and
        // SQL Server compares those bytes first, so later values sort later. Bytes 6-7 get the
        // sequence's high 16 bits and bytes 4-5 its low 16 bits, matching the compare order
        // 6,7,4,5, so equal timestamps are ordered by @Sequence. Bytes 0-3 come from @NewId and
        // are compared last.
        Execute.Sql(@"                
    CREATE FUNCTION [dbo].[FastGuidSeq]
    (
        @NewId UNIQUEIDENTIFIER,
        @Sequence INT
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
        DECLARE @SequenceBin BINARY(4) =  CONVERT(BINARY(4), @Sequence)

        -- UNIQUEIDENTIFIER comparison byte order is: 10, 11, 12, 13, 14, 15, 8, 9, 6, 7, 4, 5, 0, 1, 2, 3 

        RETURN CONVERT(UNIQUEIDENTIFIER, 
                    CONVERT(VARBINARY(4), @NewId) 
                    + CONVERT(BINARY(2), SUBSTRING(@SequenceBin, 3, 2))
                    + CONVERT(BINARY(2), SUBSTRING(@SequenceBin, 1, 2))
                    + CONVERT(BINARY(2), SUBSTRING(@Reverted, 7, 2)) 
                    + CONVERT(BINARY(6), SUBSTRING(@Reverted, 1, 6)) 
                )
    END
            ");

    }
    public override void Down()
    {
        Execute.Sql(@"                
                DROP FUNCTION [dbo].[FastGuidSeq]
            ");
    }
}
