/*
 * Sets up the rbac schema and the FastGuidSeq function used for generated Id defaults. The
 * function builds a GUID from random bytes, a sequence number and the current UTC time, so new
 * values sort roughly in insertion order under SQL Server's GUID comparison.
 */
using FluentMigrator;
using System.Diagnostics.CodeAnalysis;

namespace UiPath.Platform.Rbac.Persistance.Migrations;

[ExcludeFromCodeCoverage]
public class MigrationRbacSetupRbacSchema : Migration
{
    public override void Up()
    {
        // The existence check lets Up run on a database that already has the schema. EXEC is
        // needed because CREATE SCHEMA must be the only statement in its batch.
        Execute.Sql(@"
                        IF NOT EXISTS (SELECT 1 FROM sys.schemas WHERE name = 'rbac')
                        BEGIN
                            EXEC ('CREATE SCHEMA [rbac] AUTHORIZATION [dbo]')
                        END");

        // Traced against the comparison order: bytes 10-15 get the date plus the high time bytes,
        // and bytes 8-9 get the low time bytes, so time decides order first. Bytes 6-7 and 4-5 get
        // the sequence's high and low halves as the next tie-breaker, and bytes 0-3 keep four
        // random bytes from @NewId.
        Execute
          .Sql(@"                
                        CREATE FUNCTION [rbac].[FastGuidSeq]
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
                        END");
    }

    public override void Down()
    {
        Execute.Sql(@"                
                DROP FUNCTION [rbac].[FastGuidSeq]
            ");

        // The schema can only be dropped once it is empty, so the table migrations' Down steps
        // must run before this one.
        Delete.Schema("rbac");
    }
}
