/*
 * Creates the rbac schema and the rbac.FastGuidSeq SQL function, and removes both on rollback. The
 * function builds a uniqueidentifier from the UTC time, a caller-given sequence number and the
 * first four bytes of a supplied GUID. Its bytes are arranged so that SQL Server's GUID comparison
 * orders values by time, then by sequence.
 */
using System.Diagnostics.CodeAnalysis;

using FluentMigrator;

namespace UiPath.Platform.Rbac.Persistence.Migrations;

/// <summary>
/// Migration to set up the RBAC schema and the sequential GUID function
/// </summary>
[ExcludeFromCodeCoverage]
public class MigrationRbacSetupRbacSchema : Migration
{
    /// <summary>
    /// Up
    /// </summary>
    public override void Up()
    {
        // CREATE SCHEMA must be the only statement in its batch, so it runs through EXEC inside
        // the existence check. Rerunning this step leaves an existing schema untouched.
        Execute.Sql(@"
                        IF NOT EXISTS (SELECT 1 FROM sys.schemas WHERE name = 'rbac')
                        BEGIN
                            EXEC ('CREATE SCHEMA [rbac] AUTHORIZATION [dbo]')
                        END");
        // Has no existence check, so this fails if the function already exists. SQL Server
        // compares GUID bytes 10-15 first, then 8-9, 6-7, 4-5 and 0-3. The function fills those
        // positions with the date and high time bytes, then the low time bytes, then the two
        // halves of the sequence, then the random bytes. Values therefore sort by time, and the
        // sequence breaks ties.
        Execute.Sql(@"                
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

    /// <summary>
    /// Down
    /// </summary>
    public override void Down()
    {
        // The function must go first, because a schema that still holds objects cannot be dropped.
        Execute.Sql(@"                
                DROP FUNCTION [rbac].[FastGuidSeq]
            ");
        // Drops the schema only after its function is gone. Any other object left in rbac makes
        // this step fail.
        Delete.Schema("rbac");
    }
}
