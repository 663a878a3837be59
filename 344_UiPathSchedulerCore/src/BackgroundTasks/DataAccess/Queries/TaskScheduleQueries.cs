/*
 * Builds the parameterized SQL for the schedule table once, in the constructor, by splicing the
 * table name from the given ISqlObject into cached strings. Each public method then wraps one
 * cached string in a new SqlQuery and binds named parameters that match its @placeholders. The SQL
 * is T-SQL, using OUTPUT, ROWLOCK and READCOMMITTEDLOCK. The two ExecutingCount updates act as a
 * guard. The first changes a row only when the count is zero. The second changes a row only when
 * the count is positive. Whether a row changed shows whether the mark was taken or released.
 */
using System;

using UiPath.Scheduler.Core.DataAccess;

namespace UiPath.Scheduler.Core.BackgroundTasks.DataAccess.Queries;

internal class TaskScheduleQueries
{
    /// <summary>
    /// Declared with null! because BuildQueries, called from the constructor, assigns every one of
    /// these before any query method can run.
    /// </summary>
    private string _qInsert = null!;
    private string _qInsertExplicitId = null!;
    private string _qGet = null!;
    private string _qUpdate = null!;
    private string _qSetEnabled = null!;
    private string _qDelete = null!;
    private string _qSetNonConcurrentExecuting = null!;
    private string _qSetNonConcurrentCompleted = null!;
    private string _qScheduleExists = null!;

    public TaskScheduleQueries(ISqlObject scheduleStoreObject)
    {
        ScheduleStoreObject = scheduleStoreObject;
        // BuildQueries reads ScheduleStoreObject for the table name, so the property has to be
        // assigned before this call.
        BuildQueries();
    }

    public ISqlObject ScheduleStoreObject { get; }

    public SqlQuery CreateScheduleQuery(IScheduleInfo schedule)
    {
        // A default Guid means no Id was supplied, so the Id column is left to the database and
        // OUTPUT inserted.Id returns the stored value. Otherwise the explicit-Id text is used.
        var query = new SqlQuery(schedule.Id != default ? _qInsertExplicitId : _qInsert)
            .AddParameter("Name", schedule.Name)
            .AddParameter("Enabled", schedule.Enabled)
            .AddParameter("TenantId", schedule.TenantKey)
            .AddParameter("HandlerType", schedule.HandlerType)
            .AddParameter("Arguments", schedule.Arguments)
            .AddParameter("ScheduleType", schedule.ScheduleType)
            .AddParameter("Configuration", schedule.Configuration)
            .AddParameter("StartTime", schedule.StartTime)
            .AddParameter("EndTime", schedule.EndTime)
            ;

        // This must mirror the test above: only the explicit-Id text references @Id, so the
        // parameter is bound only in that case.
        if (schedule.Id != default)
        {
            query.AddParameter("Id", schedule.Id);
        }

        return query;
    }

    public SqlQuery GetByIdQuery(Guid scheduleId)
    {
        return new SqlQuery(_qGet)
            .AddParameter("Id", scheduleId);
    }

    /// <summary>
    /// Only the editable fields are written; TenantId, HandlerType and ScheduleType stay as
    /// inserted. OUTPUT inserted.* returns the row as it stands after the update.
    /// </summary>
    public SqlQuery UpdateQuery(IScheduleInfo schedule)
    {
        return new SqlQuery(_qUpdate)
            .AddParameter("Id", schedule.Id)
            .AddParameter("Name", schedule.Name)
            .AddParameter("Enabled", schedule.Enabled)
            .AddParameter("Arguments", schedule.Arguments)
            .AddParameter("Configuration", schedule.Configuration)
            .AddParameter("StartTime", schedule.StartTime)
            .AddParameter("EndTime", schedule.EndTime);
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

    /// <summary>
    /// ISNULL treats a NULL counter as zero. A counter at 0 or NULL becomes 1 and one row is
    /// updated; a counter at 1 updates no row.
    /// </summary>
    public SqlQuery SetNonConcurrentExecutingQuery(Guid scheduleId)
    {
        return new SqlQuery(_qSetNonConcurrentExecuting)
            .AddParameter("Id", scheduleId);
    }

    /// <summary>
    /// The ExecutingCount &gt; 0 filter keeps the counter from going negative. A NULL counter
    /// matches nothing, because NULL &gt; 0 is not true.
    /// </summary>
    public SqlQuery SetNonConcurrentCompletedQuery(Guid scheduleId)
    {
        return new SqlQuery(_qSetNonConcurrentCompleted)
            .AddParameter("Id", scheduleId);
    }

    /// <summary>
    /// The query returns a single BIT column named ScheduleExists rather than the schedule row.
    /// </summary>
    public SqlQuery ScheduleExistsQuery(Guid scheduleId)
    {
        return new SqlQuery(_qScheduleExists)
            .AddParameter("Id", scheduleId);
    }

    private void BuildQueries()
    {
        _qInsert = @$"
INSERT INTO {GetScheduleTableName()}(Name, Enabled, TenantId, HandlerType, Arguments, ScheduleType, Configuration, StartTime, EndTime)
OUTPUT inserted.Id
VALUES (@Name, @Enabled, @TenantId, @HandlerType, @Arguments, @ScheduleType, @Configuration, @StartTime, @EndTime)";

        _qInsertExplicitId = @$"
INSERT INTO {GetScheduleTableName()}(Id, Name, Enabled, TenantId, HandlerType, Arguments, ScheduleType, Configuration, StartTime, EndTime)
OUTPUT inserted.Id
VALUES (@Id, @Name, @Enabled, @TenantId, @HandlerType, @Arguments, @ScheduleType, @Configuration, @StartTime, @EndTime)";

        // READCOMMITTEDLOCK makes this read use locking read-committed behaviour even when the
        // database uses row versioning.
        _qGet = @$"
SELECT
    s.*
FROM {GetScheduleTableName()} s WITH (READCOMMITTEDLOCK)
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

        _qSetNonConcurrentExecuting = $@"
UPDATE s WITH(ROWLOCK)
SET
    ExecutingCount = ISNULL(ExecutingCount, 0) + 1
FROM
    {GetScheduleTableName()} s
WHERE s.Id = @Id AND ISNULL(ExecutingCount, 0) = 0";

        _qSetNonConcurrentCompleted = $@"
UPDATE s WITH(ROWLOCK)
SET
    ExecutingCount = ExecutingCount - 1
FROM
    {GetScheduleTableName()} s
WHERE s.Id = @Id AND ExecutingCount > 0";

        _qScheduleExists =
            $"SELECT CASE WHEN EXISTS(SELECT 1 FROM {GetScheduleTableName()} WHERE Id = @Id) THEN CAST(1 AS BIT) ELSE CAST(0 AS BIT) END AS ScheduleExists";
    }

    private string GetScheduleTableName()
    {
        return ScheduleStoreObject.FullyQualifiedObjectName;
    }
}
