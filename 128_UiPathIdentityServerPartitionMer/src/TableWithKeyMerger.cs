/*
 * Prepares identity tables for merging one partition's rows into another, using one shared SQL
 * connection and transaction. LoadDataIntoInMemoryDataTable copies the source and target partition
 * rows of selected tables into in-memory DataTables keyed by table name. MergeAsync then reads
 * those tables and finds users, groups and settings that collide between the two partitions. For
 * each collision it either rewrites rows in the database, renames them, or records their ids, and
 * the recorded ids are bulk-copied into per-table session temp tables. The user pass also builds a
 * source-to-target user id map, which the UserGroups pass and a JSON file reuse.
 */
using System.Data;
using System.Text.Json;
using Microsoft.Data.SqlClient;
using UiPath.IdentityServer.PartitionMerge.Entities;
using UiPath.IdentityServer.Application.ExtensionMethods;
using Newtonsoft.Json;
using UiPath.Platform.Logging.Abstractions;

namespace UiPath.IdentityServer.PartitionMerge;

/// <summary>
/// Merger for tables with a key column. Base-class state is shared between the load and merge
/// steps: the connection, the transaction, the in-memory table dictionaries and the exclude and
/// update collections.
/// </summary>
public class TableWithKeyMerger : TableMergerBase
{
    public TableWithKeyMerger(IdentityMergerParameters parameters, IUiPathLogger logger) : base(parameters, logger) { }

    public override async Task LoadDataIntoInMemoryDataTable(CancellationToken cancellationToken = default)
    {
        // Only tables in this list get in-memory copies. MergeAsync checks the same list before
        // reading the dictionaries, so a skipped table never reaches that lookup.
        if (!PartitionMergeSqlHelper.TablesToCopyTargetOrgDataToMemoryDb.Contains(_table.TableName()))
        {
            return;
        }

        // One SELECT per partition is built from the partition ids and the partition column, so
        // the two copies below differ only in which partition's rows they read.
        var (sourcePartitionSelectSql, targetPartitionSelectSql) =
            PartitionMergeSqlHelper.GetSelectColumnsAndSqlForTableWithKey(_table, _sourcePartitionId, _targetPartitionId, GetPartitionColumnName());
        // Source is copied before target, and each result goes into its own dictionary under the
        // same table name.
        await CopyDataToMemoryDbAsync(sourcePartitionSelectSql, _tableNameToSourceInMemoryDataTableDict, cancellationToken);
        await CopyDataToMemoryDbAsync(targetPartitionSelectSql, _tableNameToTargetInMemoryDataTableDict, cancellationToken);
    }

    /// <summary>
    /// Runs one SELECT and keeps its whole result set in memory under the current table name. Each
    /// table can be copied only once per dictionary, because Dictionary.Add throws on a second call
    /// with the same name.
    /// </summary>
    private async Task CopyDataToMemoryDbAsync(string dataSelectSql, IDictionary<string, DataTable> tableNameToInMemoryDataTableDict, CancellationToken cancellationToken)
    {
        var tableName = _table.TableName();
        Console.WriteLine($@"Copy {tableName} target org data to memory table is starting");
        var dataTable = new DataTable();

        try
        {
            // The command runs on the shared connection and transaction, so it reads rows as they
            // stand inside the merge transaction.
            using var command = new SqlCommand
            {
                CommandText = dataSelectSql,
                Connection = _connection,
                CommandTimeout = SqlCommandTimeout,
                Transaction = _transaction
            };
            _logger.LogDebug(command.CommandText);
            _logger.LogInformation($"Copying target org data to memory table: {_table.TableName()}.");
            using var reader = await command.ExecuteReaderAsync(cancellationToken);
            // DataTable.Load reads the reader to its end and takes its columns from the query
            // result.
            dataTable.Load(reader);
        }
        catch (Exception e)
        {
            Console.WriteLine($@"{_table.TableName()} target org data copy to memory table failed", e);
            // The exception is rethrown, so a failed copy never reaches the Add below and leaves
            // no entry for this table.
            throw;
        }

        tableNameToInMemoryDataTableDict.Add(tableName, dataTable);
    }

    /// <summary>
    /// Prepares one table for merging. Only the four table names in the switch do any work; any
    /// other table only logs. For tables in the in-memory list, LoadDataIntoInMemoryDataTable must
    /// have run first, or the dictionary lookups throw KeyNotFoundException.
    /// </summary>
    public override async Task MergeAsync(CancellationToken cancellationToken = default)
    {
        var tableName = _table.TableName();
        _logger.LogInformation("Start merge preparation for {tableName}..", tableName.AsNotPii());

        try
        {
            // [identity].[AspNetUsers] uses : #tmp_ExcludedSameUserIds
            // [identity].[Groups] uses : #tmp_ExcludedWellKnownGroupIds
            // [identity].[Settings] uses : #tmp_ExcludedSameSettingIds
            // [identity].[UserGroups] uses : #tmp_ExcludedUserIdsAndGroupIds
            string? excludedIdsTmpTableName = null;
            DataTable? sourceInMemoryDataTable = null;
            DataTable? targetInMemoryDataTable = null;

            if (PartitionMergeSqlHelper.TablesToCopyTargetOrgDataToMemoryDb.Contains(tableName))
            {
                // The source and target copies stay null for tables outside the in-memory list.
                // Only the UserGroups branch below works without them.
                sourceInMemoryDataTable = _tableNameToSourceInMemoryDataTableDict[tableName];
                targetInMemoryDataTable = _tableNameToTargetInMemoryDataTableDict[tableName];
            }

            switch (tableName)
            {
                case "[identity].[AspNetUsers]":
                    excludedIdsTmpTableName = "#tmp_ExcludedSameUserIds";
                    // Directory connection rows are loaded under their own table name. They must
                    // already be in both dictionaries before users are merged.
                    var sourceDirectoryConnectionsDataTable = _tableNameToSourceInMemoryDataTableDict["[identity].[DirectoryConnections]"];
                    var targetDirectoryConnectionsDataTable = _tableNameToTargetInMemoryDataTableDict["[identity].[DirectoryConnections]"];
                    await ProcessUserMergeAsync(sourceInMemoryDataTable, targetInMemoryDataTable, sourceDirectoryConnectionsDataTable, targetDirectoryConnectionsDataTable, cancellationToken);
                    // ProcessUserMergeAsync fills _excludeUserIds before this point, so the temp
                    // table receives every collided source user id.
                    await InsertExcludeIdsIntoTempTableAsync<Guid>(excludedIdsTmpTableName, cancellationToken);
                    break;
                case "[identity].[Groups]":
                    excludedIdsTmpTableName = "#tmp_ExcludedWellKnownGroupIds";
                    // Colliding groups are renamed in the database here. The temp table then gets
                    // only the well-known group ids.
                    await ProcessGroupMergeAsync(sourceInMemoryDataTable, targetInMemoryDataTable, cancellationToken);
                    await InsertExcludeIdsIntoTempTableAsync<Guid>(excludedIdsTmpTableName, cancellationToken);
                    break;
                case "[identity].[Settings]":
                    excludedIdsTmpTableName = "#tmp_ExcludedSameSettingIds";
                    ProcessSettingMerge(sourceInMemoryDataTable, targetInMemoryDataTable);
                    await InsertExcludeIdsIntoTempTableAsync<long>(excludedIdsTmpTableName, cancellationToken);
                    break;
                case "[identity].[UserGroups]":
                    excludedIdsTmpTableName = "#tmp_ExcludedUserIdsAndGroupIds";
                    // This branch uses the user id map built while AspNetUsers was prepared, not
                    // in-memory tables. If the map is empty, only the empty temp table is created.
                    await InsertExcludeIdsIntoUserGroupTempTableAsync(excludedIdsTmpTableName, cancellationToken);
                    break;
            }
        }
        catch (Exception e)
        {
            Console.WriteLine($@"{_table.TableName()} merge preparation failed", e);
            throw;
        }

        // The map file is written only after a successful preparation with at least one mapped
        // user, so an empty map leaves any existing file untouched.
        if (tableName == "[identity].[AspNetUsers]" && _sourceUserIdToTargetUserIdDict.Count != 0)
        {
            await GenerateUserIdMappingJsonFileAsync();
            _logger.LogInformation($"Generated source organization user IDs to target organizations user IDs mapping JSON file, total {_sourceUserIdToTargetUserIdDict.Count} entries.");
        }

        _logger.LogInformation("Merge preparation of {tableName} to merge is done.", _table.TableName().AsNotPii());
    }

    /// <summary>
    /// Human users are matched first, then robot accounts are renamed. The two passes look at
    /// disjoint user types.
    /// </summary>
    private async Task ProcessUserMergeAsync(
        DataTable sourcePartitionDataTable,
        DataTable targetPartitionDataTable,
        DataTable sourceDirectoryConnectionsDataTable,
        DataTable targetDirectoryConnectionsDataTable,
        CancellationToken cancellationToken)
    {
        await ProcessLocalAndDirectoryUserMergeAsync(sourcePartitionDataTable, targetPartitionDataTable, sourceDirectoryConnectionsDataTable, targetDirectoryConnectionsDataTable, cancellationToken);
        await ProcessRobotAccountUserMergeAsync(sourcePartitionDataTable, targetPartitionDataTable, cancellationToken);
    }

    private async Task ProcessLocalAndDirectoryUserMergeAsync(
        DataTable sourcePartitionDataTable,
        DataTable targetPartitionDataTable,
        DataTable sourceDirectoryConnectionsDataTable,
        DataTable targetDirectoryConnectionsDataTable,
        CancellationToken cancellationToken)
    {
        // Service users are matched together with Local and DirectoryFederated users. The filter
        // compares the Type column against the integer values of the enum.
        var localAndDirectoryUsersFromSource = sourcePartitionDataTable.Select($"Type = {(int)UserType.Local} OR Type = {(int)UserType.DirectoryFederated} OR Type = {(int)UserType.Service}");
        var localAndDirectoryUsersFromTarget = targetPartitionDataTable.Select($"Type = {(int)UserType.Local} OR Type = {(int)UserType.DirectoryFederated} OR Type = {(int)UserType.Service}");
        var sourceUsersDict = GetEmailToUsersDict(localAndDirectoryUsersFromSource);
        var targetUsersDict = GetEmailToUsersDict(localAndDirectoryUsersFromTarget);
        // The email pass covers only users with a non-empty email. The user name pass below covers
        // only users without one, so no source user is matched by both.
        await ProcessSameUserInSourceAndTargetPartitionByEmail(sourceUsersDict, targetUsersDict, sourceDirectoryConnectionsDataTable, targetDirectoryConnectionsDataTable, cancellationToken);

        var userNameToSourceUserDict = GetUserNameToUserDict(localAndDirectoryUsersFromSource);
        var userNameToTargetUserDict = GetUserNameToUserDict(localAndDirectoryUsersFromTarget);
        await ProcessSameUserInSourceAndTargetPartitionByUserName(userNameToSourceUserDict, userNameToTargetUserDict, cancellationToken);
    }

    private async Task ProcessSameUserInSourceAndTargetPartitionByEmail(
        IDictionary<string, DataRow[]> sourceUsersDict,
        IDictionary<string, DataRow[]> targetUsersDict,
        DataTable sourceDirectoryConnectionsDataTable,
        DataTable targetDirectoryConnectionsDataTable,
        CancellationToken cancellationToken)
    {
        // A source email with no target row using the same lowercased email is left alone and is
        // inserted as a normal row later.
        foreach (var (email, usersFromSource) in sourceUsersDict)
        {
            if (!targetUsersDict.ContainsKey(email))
            {
                continue;
            }
            foreach (var user in usersFromSource)
            {
                // Every source row with this email is excluded, not just the one chosen below. For
                // example, two source rows sharing an email give two excluded ids but one entry in
                // the id map.
                _excludeUserIds.Add(new Guid(user["Id"].ToString()!));
            }
            var usersFromTarget = targetUsersDict[email];
            // When several rows share an email, one representative is chosen on each side, and
            // only that pair is reconciled and mapped.
            var sourceUser = GetPrioritizedUser(usersFromSource, email, sourceDirectoryConnectionsDataTable);
            var targetUser = GetPrioritizedUser(usersFromTarget, email, targetDirectoryConnectionsDataTable);
            await LocalAndDirectoryUserMergeHelperAsync(sourceUser, targetUser, cancellationToken);
        }
    }

    private async Task ProcessSameUserInSourceAndTargetPartitionByUserName(
        IDictionary<string, DataRow> sourceUserDict,
        IDictionary<string, DataRow> targetUserDict,
        CancellationToken cancellationToken)
    {
        // Keys are normalized user names of non-deleted users without an email. When several
        // source rows share a name, the dictionary keeps only the first, but the match only needs
        // one row per name.
        foreach (var (userName, sourceUser) in sourceUserDict)
        {
            if (!targetUserDict.ContainsKey(userName))
            {
                continue;
            }

            _excludeUserIds.Add(new Guid(sourceUser["Id"].ToString()!));
            var targetUser = targetUserDict[userName];
            await LocalAndDirectoryUserMergeHelperAsync(sourceUser, targetUser, cancellationToken);
        }
    }

    private async Task ProcessRobotAccountUserMergeAsync(
        DataTable sourcePartitionDataTable,
        DataTable targetPartitionDataTable,
        CancellationToken cancellationToken)
    {
        // Robot accounts are never excluded. A source robot account whose user name is already
        // used by a target robot account is kept and renamed.
        var robotAccountUsers = sourcePartitionDataTable.Select($"Type = {(int)UserType.RobotAccount}");
        foreach (var sourceUser in robotAccountUsers)
        {
            if (GetRobotAccountUserWithSameUserName(sourceUser, targetPartitionDataTable) == null)
            {
                continue;
            }

            var oldUserName = sourceUser["UserName"].ToString();
            // The source id is appended to make the name unique. For example, "bot" with Id g
            // becomes "bot_g", with lowercase "bot_g" and normalized "BOT_G".
            var newUserName = $"{oldUserName}_{sourceUser["Id"]}";
            var usernameToUpdate = newUserName.ToLowerInvariant();
            var normalizedUsernameToUpdate = newUserName.ToUpperInvariant();

            var sql = PartitionMergeSqlHelper.UpdateRobotAccountUsernameSql(
                sourceUser["Id"].ToString()!, 
                newUserName, 
                normalizedUsernameToUpdate,
                newUserName);
            using var updateRobotAccountUsernameSqlCommand = new SqlCommand
            {
                Connection = _connection,
                CommandText = sql,
                Transaction = _transaction
            };
            await updateRobotAccountUsernameSqlCommand.ExecuteNonQueryAsync(cancellationToken);

            var modifiedUserId = sourceUser["Id"].ToString()!;
            // The rename is recorded by user id, in the same dictionary that group renames use. A
            // duplicate id would make Add throw.
            _usernameUpdateDict.Add(modifiedUserId, new UsernameUpdateDto
            {
                Name = newUserName,
                UserName = usernameToUpdate,
                NormalizedUserName = normalizedUsernameToUpdate,
                UsernameUpdateType = UsernameUpdateType.RobotAccount.ToString()
            });
        }
    }

    /// <summary>
    /// Reconciles one matched pair by rewriting the target row, then records the mapping. Local and
    /// Local copies the source DirectoryId only when the source has one and the target does not.
    /// Local source with a federated target turns the target into a local user. Federated source
    /// with a Local target that has no DirectoryId copies the source DirectoryId. Federated and
    /// federated needs no update.
    /// </summary>
    private async Task LocalAndDirectoryUserMergeHelperAsync(DataRow sourceUser, DataRow targetUser, CancellationToken cancellationToken)
    {
        var sourceUserType = (UserType)sourceUser["Type"];
        var targetUserType = (UserType)targetUser["Type"];
        if (sourceUserType == UserType.Local && targetUserType == UserType.Local)
        {
            var isSourceUserHasDirectoryId = !sourceUser.IsNull("DirectoryId");
            var isTargetUserHasDirectoryId = !targetUser.IsNull("DirectoryId");
            // Source: Local with Directory ID (AAD user) -> Target: Local without Directory ID (AAD user) 
            if (isSourceUserHasDirectoryId && !isTargetUserHasDirectoryId)
            {
                await ReplaceDirectoryIdAsync(sourceUser, targetUser, cancellationToken);
            }
                
        }
        else if (sourceUserType == UserType.Local && targetUserType == UserType.DirectoryFederated)
        {
            await SetToLocalUserAsync(targetUser, cancellationToken);
        }    
        else if (sourceUserType == UserType.DirectoryFederated && targetUserType == UserType.Local)
        {
            var isTargetUserHasDirectoryId = !targetUser.IsNull("DirectoryId");
            // Source: Directory -> Target: Local (without Directory ID) directory user
            if (!isTargetUserHasDirectoryId)
            {
                await ReplaceDirectoryIdAsync(sourceUser, targetUser, cancellationToken);
            }
        }

        // Any mix of Local and DirectoryFederated, or Service with Service, is mapped. A Service
        // user matched against a Local or federated user is still excluded above but gets no map
        // entry.
        if ((sourceUserType == UserType.Local || sourceUserType == UserType.DirectoryFederated) &&
            (targetUserType == UserType.Local || targetUserType == UserType.DirectoryFederated) ||
            (sourceUserType == UserType.Service && targetUserType == UserType.Service))
        {
            _sourceUserIdToTargetUserIdDict.Add(new Guid(sourceUser["Id"].ToString()!), new Guid(targetUser["Id"].ToString()!));
        }
    }

    private async Task SetToLocalUserAsync(DataRow targetUser, CancellationToken cancellationToken)
    {
        // Only the target row's id is needed. The SQL that performs the change is built by the
        // helper.
        var sql = PartitionMergeSqlHelper.SetToLocalUserSql(targetUser["Id"].ToString()!);
        using var setToLocalUserSqlCommand = new SqlCommand
        {
            Connection = _connection,
            CommandText = sql,
            Transaction = _transaction
        };
        await setToLocalUserSqlCommand.ExecuteNonQueryAsync(cancellationToken);
    }

    private async Task ReplaceDirectoryIdAsync(DataRow sourceUser, DataRow targetUser, CancellationToken cancellationToken)
    {
        // Writes the source user's DirectoryId into the target row identified by its Id.
        var sql = PartitionMergeSqlHelper.ReplaceDirectoryIdSql(targetUser["Id"].ToString()!, sourceUser["DirectoryId"].ToString()!);
        using var replaceDirectoryIdCommand = new SqlCommand
        {
            Connection = _connection,
            CommandText = sql,
            Transaction = _transaction
        };
        await replaceDirectoryIdCommand.ExecuteNonQueryAsync(cancellationToken);
    }

    private IDictionary<string, DataRow[]> GetEmailToUsersDict(DataRow[] localAndDirectoryUsers)
    {
        return localAndDirectoryUsers
            .Where(u => !string.IsNullOrEmpty(u["Email"].ToString()) && !bool.Parse(u["IsDeleted"].ToString()!))
            .GroupBy(u => (u["Email"].ToString()!).ToLowerInvariant())
            .ToDictionary(u => u.Key, u => u.ToArray());
    }

    private IDictionary<string, DataRow> GetUserNameToUserDict(DataRow[] localAndDirectoryUsers)
    {
        return localAndDirectoryUsers
            .Where(u => string.IsNullOrEmpty(u["Email"].ToString()) && !bool.Parse(u["IsDeleted"].ToString()!))
            .GroupBy(u => u["UserName"].ToString()!.ToLowerNameInvariant())
            .ToDictionary(u => u.Key, u => u.ToArray()[0]);
    }

    /// <summary>
    /// Picks one row to stand for an email that several users share. The order is: a single row,
    /// then the first Local row, then the directory users of enabled adapters, then the latest
    /// login among the remaining candidates.
    /// </summary>
    private DataRow GetPrioritizedUser(DataRow[] users, string email, DataTable directoryConnectionsDataTable)
    {
        if (users.Length == 1)
        {
            return users[0];
        }
        
        _logger.LogInformation("Multiple users are found for email address {email}.", email.AsNotPii());

        // 1. Local user
        if (users.FirstOrDefault(u => (UserType)u["Type"] == UserType.Local) is { } localUser)
        {
            _logger.LogInformation("Prioritized local user with Id: {identifier} during prioritization from email", localUser["Id"].ToString()!.AsNotPii());
            return localUser;
        }
        
        // 2. Directory user via AAD, SAML
        var isAadAdapterEnabled = IsAdapterEnabledForCurrentPartition(directoryConnectionsDataTable, "ldapad");
        var isSamlAdapterEnabled = IsAdapterEnabledForCurrentPartition(directoryConnectionsDataTable, "Saml2");
        // A federated user is preferred only if its DirectoryId prefix matches a connection type
        // that is enabled in this partition. For example, an "ldapad..." user counts only when an
        // ldapad connection exists and is not deleted.
        var directoryUsers = users
            .Where(u => (UserType)u["Type"] == UserType.DirectoryFederated &&
                (IsAadDirectoryUser(u["DirectoryId"].ToString()!) && isAadAdapterEnabled ||
                IsSamlDirectoryUser(u["DirectoryId"].ToString()!) && isSamlAdapterEnabled))
            .ToArray();
        // When no federated user qualifies, every row for the email becomes a candidate again.
        if (directoryUsers.Length == 0)
        {
            directoryUsers = users;
        }
        if (directoryUsers.Length == 1)
        {
            _logger.LogInformation("Prioritized directory user with Id: {identifier} during prioritization from email", directoryUsers[0]["Id"].ToString()!.AsNotPii());
            return directoryUsers[0];
        }
        
        // mark the first user in the array as the latest
        var latestLoginUser = directoryUsers[0];
        // Starting at MinValue means any non-null login time replaces the first row. If every
        // row's LastLoginTime is null, the first row is returned.
        var latestLoginTime = DateTime.MinValue;
        foreach (var user in directoryUsers)
        {
            if (user.IsNull("LastLoginTime"))
            {
                continue;
            }
            var lastLoginTime = DateTime.Parse(user["LastLoginTime"].ToString()!);
            // The comparison is strict, so on equal login times the earlier row in the array is
            // kept.
            if (lastLoginTime <= latestLoginTime)
            {
                continue;
            }
            latestLoginUser = user;
            latestLoginTime = lastLoginTime;
        }

        _logger.LogInformation("Prioritized directory user with Id: {identifier} during prioritization from email", latestLoginUser["Id"].ToString()!.AsNotPii());
        return latestLoginUser;
    }

    /// <summary>
    /// Only the first connection row of the given type is checked. The adapter counts as enabled
    /// only if that row exists and is not deleted.
    /// </summary>
    private static bool IsAdapterEnabledForCurrentPartition(DataTable directoryConnectionsDataTable, string type)
    {
        var connection = directoryConnectionsDataTable.Select($"Type = '{type}'");
        return connection is { Length: > 0 } && !(bool)connection[0]["IsDeleted"];
    }

    private static bool IsAadDirectoryUser(string directoryId) => directoryId.StartsWith("ldapad");
    
    private static bool IsSamlDirectoryUser(string directoryId) => directoryId.StartsWith("Saml2");

    /// <summary>
    /// Renames each source group whose name is already used in the target, except well-known
    /// groups. Those are left for the exclude temp table instead of being renamed.
    /// </summary>
    private async Task ProcessGroupMergeAsync(DataTable sourcePartitionDataTable, DataTable targetPartitionDataTable, CancellationToken cancellationToken)
    {
        foreach (DataRow rowFromSourcePartition in sourcePartitionDataTable.Rows)
        {
            if (PartitionMergeSqlHelper.WellKnownGroupIds.Contains(new Guid(rowFromSourcePartition["Id"].ToString()!))
                || GetGroupWithSameName(rowFromSourcePartition, targetPartitionDataTable) == null)
            {
                continue;
            }

            var oldName = rowFromSourcePartition["Name"]?.ToString();
            // The group id is appended to the name. For example, group "Admins" with Id g becomes
            // "Admins_g", recorded as "admins_g" and "ADMINS_G".
            var newName = $"{oldName}_{rowFromSourcePartition["Id"]?.ToString()}";
            var groupNameToUpdate = newName.ToLowerInvariant();
            var normalizedGroupNameToUpdate = newName.ToUpperInvariant();

            var sql = PartitionMergeSqlHelper.UpdateGroupNameSql(rowFromSourcePartition["Id"].ToString()!, newName);
            using var updateGroupNameSqlCommand = new SqlCommand
            {
                Connection = _connection,
                CommandText = sql,
                Transaction = _transaction
            };
            await updateGroupNameSqlCommand.ExecuteNonQueryAsync(cancellationToken);

            var modifiedGroupId = rowFromSourcePartition["Id"].ToString()!;
            _usernameUpdateDict.Add(modifiedGroupId, new UsernameUpdateDto
            {
                Name = newName,
                UserName = groupNameToUpdate,
                NormalizedUserName = normalizedGroupNameToUpdate,
                UsernameUpdateType = UsernameUpdateType.Group.ToString()
            });
        }
    }

    /// <summary>
    /// Collects the ids of source settings whose Key already exists in the target. These settings
    /// are not renamed; the stored ids are inserted into the temp table later.
    /// </summary>
    private void ProcessSettingMerge(DataTable sourcePartitionDataTable, DataTable targetPartitionDataTable)
    {
        foreach (DataRow settingFromSourcePartition in sourcePartitionDataTable.Rows)
        {
            if (GetSettingWithSameKey(settingFromSourcePartition, targetPartitionDataTable) == null)
            {
                continue;
            }
            _excludeSettingIds.Add(Convert.ToInt64(settingFromSourcePartition["Id"]));
        }
    }

    /// <summary>
    /// Insert excluded ids into temp table
    /// </summary>
    private async Task InsertExcludeIdsIntoTempTableAsync<T>(string tempTableName, CancellationToken cancellationToken)
    {
        // A name starting with # is a session temp table in SQL Server. Creating it and
        // bulk-loading it on the same connection keeps it visible to later statements in that
        // session.
        var sql = PartitionMergeSqlHelper.CreateExcludeIdsTmpTableSql<T>(tempTableName);
        using var createExcludeUserIdsTmpTableCommand = new SqlCommand
        {
            Connection = _connection,
            CommandText = sql,
            Transaction = _transaction
        };
        _logger.LogDebug(createExcludeUserIdsTmpTableCommand.CommandText);
        await createExcludeUserIdsTmpTableCommand.ExecuteNonQueryAsync(cancellationToken);

        var dataTable = new DataTable();
        dataTable.Columns.Add("Id", typeof(T));
        ICollection<T>? ids = null;
        // T must match the collection chosen here: Guid for users and groups, long for settings. A
        // mismatch makes the cast through object throw InvalidCastException. Other tables return
        // after creating an empty temp table.
        switch (_table.FullTableName)
        {
            case "[identity].[AspNetUsers]":
                ids = (ICollection<T>)(object)_excludeUserIds;
                break;
            case "[identity].[Groups]":
                // For groups the excluded ids are always the well-known group ids. Renamed groups
                // are not included.
                ids = (ICollection<T>)(object)new List<Guid>(PartitionMergeSqlHelper.WellKnownGroupIds);
                break;
            case "[identity].[Settings]":
                ids = (ICollection<T>)(object)_excludeSettingIds;
                break;
            default:
                return;

        }
        foreach (var id in ids)
        {
            dataTable.Rows.Add(id);
        }

        // The bulk copy uses the same connection and transaction as the CREATE, so it can reach
        // the session temp table.
        using var bulkCopy = new SqlBulkCopy(_connection, SqlBulkCopyOptions.Default, _transaction);
        bulkCopy.ColumnMappings.Add("Id", "Id");
        bulkCopy.DestinationTableName = tempTableName;
        bulkCopy.EnableStreaming = true;
        bulkCopy.BulkCopyTimeout = SqlCommandTimeout;
        await bulkCopy.WriteToServerAsync(dataTable, cancellationToken);
    }

    /// <summary>
    /// Fills the UserGroups temp table with every pair of a mapped source user id and a well-known
    /// group id.
    /// </summary>
    private async Task InsertExcludeIdsIntoUserGroupTempTableAsync(string tempTableName, CancellationToken cancellationToken)
    {
        var sql = PartitionMergeSqlHelper.CreateExcludeIdsUserGroupTmpTableSql(tempTableName);
        using var createExcludeUserIdsTmpTableCommand = new SqlCommand
        {
            Connection = _connection,
            CommandText = sql,
            Transaction = _transaction
        };
        _logger.LogDebug(createExcludeUserIdsTmpTableCommand.CommandText);
        await createExcludeUserIdsTmpTableCommand.ExecuteNonQueryAsync(cancellationToken);
        
        var dataTable = new DataTable();
        dataTable.Columns.Add("UserId", typeof(Guid));
        dataTable.Columns.Add("GroupId", typeof(Guid));
        
        // Keys of the map that the AspNetUsers branch fills. If that branch has not run, this set
        // is whatever the map holds at this point, possibly empty.
        ICollection<Guid> userIds = _sourceUserIdToTargetUserIdDict.Keys;
        ICollection<Guid> groupIds = new List<Guid>(PartitionMergeSqlHelper.WellKnownGroupIds);
        
        // The row count is users times groups. For example, 3 mapped users and 2 well-known groups
        // give 6 rows.
        foreach (var userId in userIds)
        {
            foreach (var groupId in groupIds)
            {
                dataTable.Rows.Add(userId, groupId);
            }
        }
        
        using var bulkCopy = new SqlBulkCopy(_connection, SqlBulkCopyOptions.Default, _transaction);
        bulkCopy.ColumnMappings.Add("UserId", "UserId");
        bulkCopy.ColumnMappings.Add("GroupId", "GroupId");
        bulkCopy.DestinationTableName = tempTableName;
        bulkCopy.EnableStreaming = true;
        bulkCopy.BulkCopyTimeout = SqlCommandTimeout;
        await bulkCopy.WriteToServerAsync(dataTable, cancellationToken);
    }

    private async Task GenerateUserIdMappingJsonFileAsync()
    {
        // Newtonsoft writes the Guid-keyed dictionary as a JSON object whose keys are the source
        // user ids as strings.
        var json = JsonConvert.SerializeObject(_sourceUserIdToTargetUserIdDict);
        // The relative path resolves against the process's current directory, and any existing
        // file there is overwritten.
        await File.WriteAllTextAsync("UserIdMapping.json", json);
    }

    private static DataRow? GetRobotAccountUserWithSameUserName(DataRow row, DataTable targetPartitionDataTable)
    {
        // Match on user name among target robot accounts only. EscapeFilterValue keeps quotes
        // inside the name from breaking the filter string.
        return GetFirstIfNotNull(targetPartitionDataTable.Select($"Type = {(int)UserType.RobotAccount} AND UserName = '{EscapeFilterValue(row["UserName"])}'"));
    }

    /// <summary>
    /// Returns the first row, or null for a null or empty result. Callers use the null result to
    /// mean "no collision".
    /// </summary>
    private static DataRow? GetFirstIfNotNull(DataRow[]? rows)
    {
        if (rows == null || rows.Length == 0)
        {
            return null;
        }
        return rows[0];
    }

    private static DataRow? GetGroupWithSameName(DataRow row, DataTable targetPartitionDataTable)
    {
        // Any target group with the same name counts, including well-known groups.
        return GetFirstIfNotNull(targetPartitionDataTable.Select($"Name = '{EscapeFilterValue(row["Name"])}'"));
    }

    private static DataRow? GetSettingWithSameKey(DataRow row, DataTable targetPartitionDataTable)
    {
        // Settings collide by Key alone, whatever their values are.
        return GetFirstIfNotNull(targetPartitionDataTable.Select($"Key = '{EscapeFilterValue(row["Key"])}'"));
    }

    private static string EscapeFilterValue(object? value)
    {
        // Doubles single quotes for a DataTable.Select string literal, so "O'Neil" becomes
        // "O''Neil". A null value becomes an empty string.
        return (value?.ToString() ?? string.Empty).Replace("'", "''");
    }
}
