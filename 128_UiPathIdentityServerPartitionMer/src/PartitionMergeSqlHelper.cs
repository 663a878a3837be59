/*
 * Builds the T-SQL text used to merge one partition's identity data into another. It covers
 * per-partition SELECTs, single-row updates for users and groups, a bulk reassignment of partition
 * ids, and a remap of one user id to another. The bulk reassignment skips rows whose ids are
 * listed in session temp tables. So the statements from CreateExcludeIdsTmpTableSql and
 * CreateExcludeIdsUserGroupTmpTableSql, and the inserts that fill those tables, must run first on
 * the same connection. String values are quoted through EscapeSqlLiteral, while int ids and Guids
 * are interpolated directly.
 */
using System.Collections.Immutable;
using UiPath.IdentityServer.Common;
using UiPath.Platform.Partition.Move.Sql.Entity;

namespace UiPath.IdentityServer.PartitionMerge;

public class PartitionMergeSqlHelper
{
    /// <summary>
    /// Default command timeout in seconds. TableMergerBase falls back to it when its parameters
    /// carry no timeout.
    /// </summary>
    public const int SqlCommandTimeoutSeconds = 120;

    /// <summary>
    /// One hour, thirty times the default, for the long-running replacement statements.
    /// </summary>
    public const int ReplacementSqlCommandTimeoutSeconds = 3600; // 1hour

    /// <summary>
    /// Names starting with # make SQL Server scope these tables to the session that creates them,
    /// so any statement reading them must run on that same connection.
    /// </summary>
    public const string ExcludedSameUserIdsTmpTableName = "#tmp_ExcludedSameUserIds";

    public const string ExcludedWellKnownGroupIdsTmpTableName = "#tmp_ExcludedWellKnownGroupIds";

    public const string ExcludedSameSettingIdsTmpTableName = "#tmp_ExcludedSameSettingIds";

    public const string ExcludedUserIdsAndGroupIdsTmpTableName = "#tmp_ExcludedUserIdsAndGroupIds";

    /// <summary>
    /// Entries use the bracketed [schema].[table] form that TableExtensions.TableName produces. The
    /// set's default string comparer is case-sensitive, so lookups must use that exact spelling.
    /// </summary>
    public static readonly ImmutableHashSet<string> TablesNeedToPrepare = ImmutableHashSet.Create(
        "[identity].[AspNetUsers]",
        "[identity].[UserGroups]",
        "[identity].[Groups]",
        "[identity].[Settings]",
        "[identity].[DirectoryConnections]");

    public static readonly ImmutableHashSet<string> TablesToCopyTargetOrgDataToMemoryDb = ImmutableHashSet.Create(
        "[identity].[AspNetUsers]",
        "[identity].[Groups]",
        "[identity].[Settings]",
        "[identity].[DirectoryConnections]");

    /// <summary>
    /// These are exactly the tables whose partition-id update in SourceReplacePartitionIdSql is
    /// filtered by a one-column temp table. AspNetUsers and UserPartitions are filtered by excluded
    /// user ids, and Settings by excluded setting ids.
    /// </summary>
    public static readonly ImmutableHashSet<string> TablesToExcludeIdFromTmpTableWithSingleKeyWhenReplacingPartitionId = ImmutableHashSet.Create(
        "[identity].[AspNetUsers]",
        "[identity].[Settings]",
        "[identity].[UserPartitions]");

    /// <summary>
    /// Built from the values of Constants.WellKnownGroupIds; duplicate values collapse into one
    /// entry.
    /// </summary>
    public static readonly ImmutableHashSet<Guid> WellKnownGroupIds = ImmutableHashSet.Create(Constants.WellKnownGroupIds.Values.ToArray());

    /// <summary>
    /// Returns two queries that differ only in the partition id, one reading source rows and one
    /// reading target rows. The column is looked up by exact name; if the table has none, the
    /// lookup gives null and BuildSelectSqlString throws when it reads Name.
    /// </summary>
    public static (string SourceSelectSql, string TargetSelectSql) GetSelectColumnsAndSqlForTableWithKey(
        TableInfo table,
        int sourcePartitionId,
        int targetPartitionId,
        string partitionIdColumnName)
    {
        var primaryKeyColumn = table.PartitionIdColumn(partitionIdColumnName);

        var sourceDataSelectSql = BuildSelectSqlString(sourcePartitionId, table, primaryKeyColumn);
        var targetDataSelectSql = BuildSelectSqlString(targetPartitionId, table, primaryKeyColumn);

        return (sourceDataSelectSql, targetDataSelectSql);
    }

    private static string BuildSelectSqlString(int partitionId, TableInfo table, ColumnInfo partitionIdColumn)
    {
        const string tableAlias = "M";
        // The id is an int, so it is written unquoted, and the column name is bracketed. Example:
        // table identity.Groups, column PartitionId and id 7 give SELECT * FROM
        // [identity].[Groups] AS M WHERE M.[PartitionId] = 7.
        return $"SELECT * FROM {table.TableName()} AS {tableAlias} WHERE {tableAlias}.[{partitionIdColumn.Name}] = {partitionId}";
    }

    /// <summary>
    /// Each value is wrapped in single quotes after EscapeSqlLiteral doubles any quote inside it,
    /// so a directory id ab'c becomes 'ab''c'. Only the row whose Id equals userId changes.
    /// </summary>
    public static string ReplaceDirectoryIdSql(string userId, string directoryIdToOverride)
    {
        return $"Update [identity].[AspNetUsers] Set DirectoryId = '{EscapeSqlLiteral(directoryIdToOverride)}' WHERE Id = '{EscapeSqlLiteral(userId)}'";
    }

    public static string SetToLocalUserSql(string userId)
    {
        // The type is written as the integer value of UserType.Local, so it needs no quoting.
        return $"Update [identity].[AspNetUsers] Set Type = {(int)UserType.Local} WHERE Id = '{EscapeSqlLiteral(userId)}'";
    }

    /// <summary>
    /// Sets all three name columns in one statement, so they change together for that row.
    /// </summary>
    public static string UpdateRobotAccountUsernameSql(string userId, string usernameToUpdate, string normalizedUsernameToUpdate, string displayNameToUpdate)
    {
        return $"Update [identity].[AspNetUsers] Set UserName = '{EscapeSqlLiteral(usernameToUpdate)}', NormalizedUserName = '{EscapeSqlLiteral(normalizedUsernameToUpdate)}', DisplayName = '{EscapeSqlLiteral(displayNameToUpdate)}' WHERE Id = '{EscapeSqlLiteral(userId)}'";
    }

    public static string UpdateGroupNameSql(string groupId, string groupNameToUpdate)
    {
        return $"Update [identity].[Groups] Set Name = '{EscapeSqlLiteral(groupNameToUpdate)}' WHERE Id = '{EscapeSqlLiteral(groupId)}'";
    }

    /// <summary>
    /// Moves the source partition's rows to the target partition table by table inside one explicit
    /// transaction. The foreign keys tying child rows to Partitions, Groups and UserPartitions are
    /// disabled first. Between two UPDATEs, a child row can point at a (PartitionId, GroupId) or
    /// (UserId, PartitionId) pair whose parent has already moved. The ALTER statements sit outside
    /// BEGIN TRAN/COMMIT TRAN. CHECK CONSTRAINT without WITH CHECK re-enables the keys without
    /// revalidating existing rows.
    /// </summary>
    public static string SourceReplacePartitionIdSql(int sourcePartitionId, int targetPartitionId)
    {
        // Rows listed in the temp tables stay in the source partition. Users and their
        // UserPartitions, UserLoginAttempts and AspNetExtensionUserAttributes rows are kept back
        // by excluded user id, Settings by setting id, and Groups by well-known group id.
        // UserGroups and DynamicUserGroups are kept back by (UserId, GroupId) pair. ClientDetails,
        // MessageTemplates and RobotProperties move with no filter. AspNetUsers is matched on
        // MasterPartitionId rather than PartitionId.
        return @$"
                ALTER TABLE [identity].[Groups]
                NOCHECK CONSTRAINT FK_Groups_Partitions_PartitionId

                ALTER TABLE [identity].[UserGroups]
                NOCHECK CONSTRAINT FK_UserGroups_Groups_PartitionId_GroupId, FK_UserGroups_UserPartitions_UserId_PartitionId

                ALTER TABLE [identity].[DynamicUserGroups]
                NOCHECK CONSTRAINT FK_DynamicUserGroups_Groups_PartitionId_GroupId, FK_DynamicUserGroups_UserPartitions_UserId_PartitionId

                ALTER TABLE [identity].[AspNetExtensionUserAttributes]
                NOCHECK CONSTRAINT FK_AspNetExtensionUserAttributes_UserPartitions_UserId_PartitionId

                BEGIN TRAN

                UPDATE U
                SET    U.MasterPartitionId = {targetPartitionId}
                FROM  [identity].[AspNetUsers] AS U
                WHERE U.MasterPartitionId = {sourcePartitionId} 
                AND NOT EXISTS (
                SELECT Id FROM [identity].[{ExcludedSameUserIdsTmpTableName}] AS UT
                WHERE U.Id = UT.Id
                )

                UPDATE S
                SET    S.PartitionId = {targetPartitionId}
                FROM  [identity].[Settings] AS S
                WHERE S.PartitionId = {sourcePartitionId} 
                AND NOT EXISTS (
                SELECT Id FROM [identity].[{ExcludedSameSettingIdsTmpTableName}] AS ST
                WHERE S.Id = ST.Id
                )

                UPDATE G
                SET    G.PartitionId = {targetPartitionId}
                FROM  [identity].[Groups] AS G
                WHERE G.PartitionId = {sourcePartitionId} 
                AND NOT EXISTS (
                SELECT Id FROM [identity].[{ExcludedWellKnownGroupIdsTmpTableName}] AS GT
                WHERE G.Id = GT.Id
                )

                UPDATE UG
                SET    UG.PartitionId = {targetPartitionId}
                FROM  [identity].[UserGroups] AS UG
                WHERE UG.PartitionId = {sourcePartitionId} 
                AND NOT EXISTS (
                SELECT UserId, GroupId FROM [identity].[{ExcludedUserIdsAndGroupIdsTmpTableName}] AS UGT
                WHERE UG.UserId = UGT.UserId AND UG.GroupId = UGT.GroupId)

                UPDATE DUG
                SET    DUG.PartitionId = {targetPartitionId}
                FROM  [identity].[DynamicUserGroups] AS DUG
                WHERE DUG.PartitionId = {sourcePartitionId} 
                AND NOT EXISTS (
                SELECT UserId, GroupId FROM [identity].[{ExcludedUserIdsAndGroupIdsTmpTableName}] AS DUGT
                WHERE DUG.UserId = DUGT.UserId AND DUG.GroupId = DUGT.GroupId)

                UPDATE UP
                SET    UP.PartitionId = {targetPartitionId}
                FROM  [identity].[UserPartitions] AS UP
                WHERE UP.PartitionId = {sourcePartitionId} 
                AND NOT EXISTS (
                SELECT Id FROM [identity].[{ExcludedSameUserIdsTmpTableName}] AS UPT
                WHERE UP.UserId = UPT.Id
                )

                UPDATE ULA
                SET    ULA.PartitionId = {targetPartitionId}
                FROM  [identity].[UserLoginAttempts] AS ULA
                WHERE ULA.PartitionId = {sourcePartitionId} 
                AND NOT EXISTS (
                SELECT Id FROM [identity].[{ExcludedSameUserIdsTmpTableName}] AS ULAT
                WHERE ULA.UserId = ULAT.Id
                )

                UPDATE ANEUA
                SET    ANEUA.PartitionId = {targetPartitionId}
                FROM  [identity].[AspNetExtensionUserAttributes] AS ANEUA
                WHERE ANEUA.PartitionId = {sourcePartitionId} 
                AND NOT EXISTS (
                SELECT Id FROM [identity].[{ExcludedSameUserIdsTmpTableName}] AS ULAT
                WHERE ANEUA.UserId = ULAT.Id
                )

                UPDATE CD
                SET    CD.PartitionId = {targetPartitionId}
                FROM  [identity].[ClientDetails] AS CD
                WHERE CD.PartitionId = {sourcePartitionId}

                UPDATE MT
                SET    MT.PartitionId = {targetPartitionId}
                FROM  [identity].[MessageTemplates] AS MT
                WHERE MT.PartitionId = {sourcePartitionId}

                UPDATE RP
                SET    RP.PartitionId = {targetPartitionId}
                FROM  [identity].[RobotProperties] AS RP
                WHERE RP.PartitionId = {sourcePartitionId}

                COMMIT TRAN
                
                ALTER TABLE [identity].[AspNetExtensionUserAttributes]
                CHECK CONSTRAINT FK_AspNetExtensionUserAttributes_UserPartitions_UserId_PartitionId                

                ALTER TABLE [identity].[Groups]
                CHECK CONSTRAINT FK_Groups_Partitions_PartitionId

                ALTER TABLE [identity].[UserGroups]
                CHECK CONSTRAINT FK_UserGroups_Groups_PartitionId_GroupId, FK_UserGroups_UserPartitions_UserId_PartitionId

                ALTER TABLE [identity].[DynamicUserGroups]
                CHECK CONSTRAINT FK_DynamicUserGroups_Groups_PartitionId_GroupId, FK_DynamicUserGroups_UserPartitions_UserId_PartitionId
            ";
    }

    /// <summary>
    /// Repoints every reference to sourceUserId in seven tables to targetUserId within one
    /// transaction; AspNetUsers and UserPartitions rows themselves are not changed. The three
    /// foreign keys to UserPartitions are disabled first, so an update is not rejected when the new
    /// (UserId, PartitionId) pair has no UserPartitions row. They are re-enabled after the commit
    /// without revalidating existing rows.
    /// </summary>
    public static string SourceReplaceUserIdSql(Guid sourceUserId, Guid targetUserId)
    {
        // Guids interpolate in their default hyphenated form and sit inside quoted literals, which
        // SQL Server converts to uniqueidentifier.
        return @$"
                ALTER TABLE [identity].[UserGroups]
                NOCHECK CONSTRAINT FK_UserGroups_UserPartitions_UserId_PartitionId

                ALTER TABLE [identity].[DynamicUserGroups]
                NOCHECK CONSTRAINT FK_DynamicUserGroups_UserPartitions_UserId_PartitionId

                ALTER TABLE [identity].[AspNetExtensionUserAttributes]
                NOCHECK CONSTRAINT FK_AspNetExtensionUserAttributes_UserPartitions_UserId_PartitionId

                BEGIN TRAN

                UPDATE ANUC
                SET   ANUC.UserId = '{targetUserId}'
                FROM  [identity].[AspNetUserClaims] AS ANUC
                WHERE ANUC.UserId = '{sourceUserId}'

                UPDATE PG
                SET   PG.SubjectId = '{targetUserId}'
                FROM  [identity].[PersistedGrants] AS PG
                WHERE PG.SubjectId = '{sourceUserId}'

                UPDATE UG
                SET   UG.UserId = '{targetUserId}'
                FROM  [identity].[UserGroups] AS UG
                WHERE UG.UserId = '{sourceUserId}'

                UPDATE DUG
                SET   DUG.UserId = '{targetUserId}'
                FROM  [identity].[DynamicUserGroups] AS DUG
                WHERE DUG.UserId = '{sourceUserId}'

                UPDATE ULA
                SET   ULA.UserId = '{targetUserId}'
                FROM  [identity].[UserLoginAttempts] AS ULA
                WHERE ULA.UserId = '{sourceUserId}'

                UPDATE S
                SET   S.UserId = '{targetUserId}'
                FROM  [identity].[Settings] AS S
                WHERE S.UserId = '{sourceUserId}'

                UPDATE ANEUA
                SET   ANEUA.UserId = '{targetUserId}'
                FROM  [identity].[AspNetExtensionUserAttributes] AS ANEUA
                WHERE ANEUA.UserId = '{sourceUserId}'

                COMMIT TRAN

                ALTER TABLE [identity].[AspNetExtensionUserAttributes]
                CHECK CONSTRAINT FK_AspNetExtensionUserAttributes_UserPartitions_UserId_PartitionId

                ALTER TABLE [identity].[UserGroups]
                CHECK CONSTRAINT FK_UserGroups_UserPartitions_UserId_PartitionId

                ALTER TABLE [identity].[DynamicUserGroups]
                CHECK CONSTRAINT FK_DynamicUserGroups_UserPartitions_UserId_PartitionId
            ";
    }

    /// <summary>
    /// Truncates the table if this session already has it and otherwise creates it, so running it
    /// twice leaves an empty table either way. Id is the primary key, so inserting the same id
    /// twice fails. T picks the column type: long gives bigint, matching TableMergerBase's
    /// HashSet&lt;long&gt; of setting ids, and Guid gives uniqueidentifier.
    /// </summary>
    public static string CreateExcludeIdsTmpTableSql<T>(string tmpTableName)
    {
        var idType = GetIdType<T>();

        return $@"
                IF OBJECT_ID('tempdb..{tmpTableName}') IS NOT NULL
	                TRUNCATE TABLE {tmpTableName}
                ELSE
	                CREATE TABLE [identity].{tmpTableName}(
	                [Id] [{idType}] NOT NULL PRIMARY KEY)
            ";
    }

    /// <summary>
    /// Same truncate-or-create pattern for (UserId, GroupId) pairs, but with no primary key and
    /// nullable columns, so duplicate pairs are accepted. The NOT EXISTS filters that read this
    /// table give the same result with duplicates.
    /// </summary>
    public static string CreateExcludeIdsUserGroupTmpTableSql(string tmpTableName)
    {
        return $@"
                IF OBJECT_ID('tempdb..{tmpTableName}') IS NOT NULL
	                TRUNCATE TABLE {tmpTableName}
                ELSE
	                CREATE TABLE [identity].{tmpTableName}(
	                [UserId] [uniqueidentifier], [GroupId] [uniqueidentifier])
            ";
    }

    /// <summary>
    /// Only Guid and long are mapped; any other T throws PartitionMergeException before any SQL
    /// text is returned.
    /// </summary>
    private static string GetIdType<T>()
    {
        var idType = typeof(T);
        if (idType == typeof(Guid))
        {
            return "uniqueidentifier";
        }

        if (idType == typeof(long))
        {
            return "bigint";
        }

        throw new PartitionMergeException("Id type is not valid.");
    }

    /// <summary>
    /// Doubles each single quote so the value can sit inside a '...' literal. Null stays null,
    /// which string interpolation renders as nothing, giving '' in the SQL.
    /// </summary>
    private static string EscapeSqlLiteral(string value)
    {
        return value?.Replace("'", "''");
    }
}
