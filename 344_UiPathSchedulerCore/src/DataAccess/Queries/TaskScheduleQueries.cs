/*
 * Builds parameterized SQL Server statements for the schedule table named by the given ISqlObject.
 * All statement texts are composed once, with the fully qualified table name embedded. Each public
 * method wraps the matching text in a new SqlQuery and adds its parameters by name. Locking hints
 * in the texts decide how concurrent readers and writers of one schedule row interact.
 */
using System;
using UiPath.Scheduler.Core.Schedules;

namespace UiPath.Scheduler.Core.DataAccess.Queries;

internal class TaskScheduleQueries
{
    private string _qInsert;

    private string _qInsertExplicitId;

    private string _qGet;

    private string _qGetLocked;

    private string _qUpdate;

    private string _qSetEnabled;

    private string _qDelete;

    private string _qSetNonConcurrentExecuting;

    private string _qSetNonConcurrentCompleted;

    private string _qScheduleExists;

    /// <summary>
    /// BuildQueries must run here because every query method reads the prebuilt texts; the table
    /// name is fixed from this point on.
    /// </summary>
    public TaskScheduleQueries(ISqlObject scheduleStoreObject)
    {
        ScheduleStoreObject = scheduleStoreObject;
        BuildQueries();
    }

    public ISqlObject ScheduleStoreObject { get; }

    public SqlQuery CreateQuery(IScheduleInfo schedule)
    {
        // An Id equal to its default value selects the insert that leaves Id to the table. Any
        // other Id is written explicitly. Both texts return the resulting Id through OUTPUT
        // inserted.Id.
        var query = new SqlQuery(schedule.Id == default ? _qInsert : _qInsertExplicitId)
            .AddParameter(nameof(schedule.Name), schedule.Name)
            .AddParameter(nameof(schedule.Enabled), schedule.Enabled)
            .AddParameter("TenantId", schedule.TenantKey)
            .AddParameter(nameof(schedule.HandlerType), schedule.HandlerType)
            .AddParameter(nameof(schedule.Arguments), schedule.Arguments)
            .AddParameter(nameof(schedule.ScheduleType), schedule.ScheduleType)
            .AddParameter(nameof(schedule.Configuration), schedule.Configuration)
            .AddParameter(nameof(schedule.StartTime), schedule.StartTime)
            .AddParameter(nameof(schedule.EndTime), schedule.EndTime);

        // Only the explicit-Id text contains an @Id placeholder, so the parameter is added only in
        // that case.
        if (schedule.Id != default)
        {
            query.AddParameter(nameof(schedule.Id), schedule.Id);
        }

        return query;
    }

    public SqlQuery GetByIdQuery(Guid scheduleId, bool locked)
    {
        return new SqlQuery(locked ? _qGetLocked : _qGet)
            .AddParameter("Id", scheduleId);
    }

    public SqlQuery UpdateQuery(IScheduleInfo schedule)
    {
        // HandlerType, ScheduleType and TenantId are not bound, so an update cannot change them.
        // OUTPUT inserted.* returns the updated row, or no row when the Id doesn't exist.
        var query = new SqlQuery(_qUpdate)
            .AddParameter(nameof(schedule.Id), schedule.Id)
            .AddParameter(nameof(schedule.Name), schedule.Name)
            .AddParameter(nameof(schedule.Enabled), schedule.Enabled)
            .AddParameter(nameof(schedule.Arguments), schedule.Arguments)
            .AddParameter(nameof(schedule.Configuration), schedule.Configuration)
            .AddParameter(nameof(schedule.StartTime), schedule.StartTime)
            .AddParameter(nameof(schedule.EndTime), schedule.EndTime);

        return query;
    }

    public SqlQuery SetEnabledQuery(Guid scheduleId, bool isEnabled)
    {
        return new SqlQuery(_qSetEnabled)
            .AddParameter("Id", scheduleId)
            .AddParameter("Enabled", isEnabled);
    }

    public SqlQuery DeleteQuery(Guid scheduleId)
    {
        return new SqlQuery(_qDelete)
            .AddParameter("Id", scheduleId);
    }

    public SqlQuery SetNonConcurrentExecutingQuery(Guid scheduleId)
    {
        return new SqlQuery(_qSetNonConcurrentExecuting)
            .AddParameter("Id", scheduleId);
    }

    public SqlQuery SetNonConcurrentCompletedQuery(Guid scheduleId)
    {
        return new SqlQuery(_qSetNonConcurrentCompleted)
            .AddParameter("Id", scheduleId);
    }

    public SqlQuery ScheduleExistsQuery(Guid scheduleId)
    {
        return new SqlQuery(_qScheduleExists)
            .AddParameter("Id", scheduleId);
    }

    private void BuildQueries()
    {
        _qInsert = $@"
INSERT INTO {GetScheduleTableName()}(Name, Enabled, TenantId, HandlerType, Arguments, ScheduleType, Configuration, StartTime, EndTime)
OUTPUT inserted.Id
VALUES (@Name, @Enabled, @TenantId, @HandlerType, @Arguments, @ScheduleType, @Configuration, @StartTime, @EndTime)";

        _qInsertExplicitId = $@"
INSERT INTO {GetScheduleTableName()}(Id, Name, Enabled, TenantId, HandlerType, Arguments, ScheduleType, Configuration, StartTime, EndTime)
OUTPUT inserted.Id
VALUES (@Id, @Name, @Enabled, @TenantId, @HandlerType, @Arguments, @ScheduleType, @Configuration, @StartTime, @EndTime)";

        // READCOMMITTEDLOCK takes shared locks to read committed data, even when the database uses
        // row versioning for read committed.
        _qGet = $@"
SELECT
    s.*
FROM {GetScheduleTableName()} s WITH(READCOMMITTEDLOCK)
WHERE s.Id = @Id;";

        // UPDLOCK with HOLDLOCK holds an update lock on the row, or on the key range when it is
        // absent, until the transaction ends. Callers reading the same schedule with locked set
        // therefore run one after another.
        _qGetLocked = $@"
SELECT
    s.*
FROM {GetScheduleTableName()} s WITH(UPDLOCK, HOLDLOCK)
WHERE s.Id = @Id;";

        _qUpdate = $@"
UPDATE s WITH(ROWLOCK)
SET
    Name = @Name,
    Enabled = @Enabled,
    Arguments = @Arguments,
    Configuration = @Configuration,
    StartTime = @StartTime,
    EndTime = @EndTime
OUTPUT inserted.*
FROM
    {GetScheduleTableName()} s
WHERE s.Id = @Id";

        // The Enabled <> @Enabled filter makes a call that changes nothing affect zero rows. The
        // affected row count then tells whether the state really changed.
        _qSetEnabled = $@"
UPDATE s WITH(ROWLOCK)
SET
    Enabled = @Enabled
FROM
    {GetScheduleTableName()} s
WHERE s.Id = @Id AND Enabled <> @Enabled";

        _qDelete = $@"
DELETE s WITH(ROWLOCK)
FROM
    {GetScheduleTableName()} s
WHERE s.Id = @Id";

        // A null or zero count becomes 1, and any positive count is kept. With the old value
        // returned, a caller can tell a fresh start (old 0 or NULL, new 1) from a schedule already
        // running (old 1, new 1).
        _qSetNonConcurrentExecuting = $@"
UPDATE s WITH(ROWLOCK)
SET
    ExecutingCount = CASE WHEN ISNULL(ExecutingCount, 0) = 0 THEN 1 ELSE ExecutingCount END
OUTPUT inserted.ExecutingCount, deleted.ExecutingCount AS ExecutingCountOldValue
FROM
    {GetScheduleTableName()} s
WHERE s.Id = @Id";

        // Counts down without going negative: 3 becomes 2, 1 becomes 0, 0 or below becomes 0, and
        // NULL stays NULL.
        _qSetNonConcurrentCompleted = $@"
UPDATE s WITH(ROWLOCK)
SET
    ExecutingCount = CASE WHEN ExecutingCount IS NULL THEN NULL WHEN ExecutingCount > 0 THEN ExecutingCount - 1 ELSE 0 END
OUTPUT inserted.ExecutingCount, deleted.ExecutingCount AS ExecutingCountOldValue
FROM
    {GetScheduleTableName()} s
WHERE s.Id = @Id";

        // The CAST to BIT gives a single boolean column named ScheduleExists.
        _qScheduleExists =
            $@"SELECT CASE WHEN EXISTS(SELECT 1 FROM {GetScheduleTableName()} WITH(READCOMMITTEDLOCK) WHERE Id = @Id) THEN CAST(1 AS BIT) ELSE CAST(0 AS BIT) END AS ScheduleExists";
    }

    private string GetScheduleTableName()
    {
        return ScheduleStoreObject.FullyQualifiedObjectName;
    }
}
