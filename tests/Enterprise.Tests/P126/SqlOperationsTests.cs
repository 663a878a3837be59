using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;
using Abp.Domain.Entities;
using Microsoft.SqlServer.Server;
using Quartz;
using Quartz.Impl.Calendar;
using UiPath.Orchestrator.Core.BackgroundJobs.Process;
using UiPath.Orchestrator.Core.BackgroundJobs.System;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Core.Interfaces.Model;
using UiPath.Orchestrator.Core.Model.Authentication;
using UiPath.Orchestrator.Core.Services.DataRetentionPolicies;
using UiPath.Orchestrator.DataAccess.Common.Helpers;
using UiPath.Orchestrator.DataAccess.EntityFramework.DataRetentionPolicies.Executors;
using UiPath.Orchestrator.DataAccess.EntityFramework.Util;
using UiPath.Orchestrator.DataAccess.EntityFramework.Util.Helpers;
using UiPath.Orchestrator.DataAccess.EntityFramework.Util.SqlOperations;
using Xunit;

namespace Enterprise.Tests.P126;

[Table("Readings", Schema = "dbo")]
public class Reading : Entity<long>
{
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public override long Id { get; set; }

    public string Name { get; set; }

    public int Value { get; set; }

    public DateTime? TakenAt { get; set; }
}

public enum ReadingState
{
    Open = 1,
    Closed = 3,
}

/// <summary>
/// The SQL text and parameters that the bulk statements and helpers send to SQL Server (which
/// can't be had here), taken from the orchestrator's own classes.
/// </summary>
public sealed class SqlOperationsTests
{
    [Fact]
    public void Bulk_insert_batch_writes_one_multi_row_insert_sharing_parameters_for_equal_values_and_skipping_generated_and_all_null_columns()
    {
        var batch = new BulkInsertBatch<Reading>(new BulkInsertOperationOptions { IsAudited = false });
        batch.AddRow(new Reading { Name = "a", Value = 7 });
        batch.AddRow(new Reading { Name = "b", Value = 7 });

        var (query, parameters) = batch.PrepareQueryForInsert(reloadInsertedRows: true);

        Assert.StartsWith("INSERT INTO [dbo].[Readings]([Name],[Value])", query);
        Assert.Contains("OUTPUT ", query);
        Assert.Contains("INSERTED.[Id]", query);
        Assert.Contains("INSERTED.[TakenAt]", query);
        Assert.Contains("VALUES (@p0_0,@p1_0),", query);
        Assert.Contains("(@p0_1,@p1_0)", query);
        Assert.Equal(new[] { "@p0_0", "@p1_0", "@p0_1" }, parameters.Select(p => p.ParameterName));
        Assert.Equal(SqlDbType.NVarChar, parameters[0].SqlDbType);

        batch.Reset();
        Assert.Empty(batch.Rows);
    }

    [Fact]
    public void Bulk_insert_batch_flushes_before_passing_the_row_count_or_two_thousand_parameters()
    {
        var small = new BulkInsertBatch<Reading>(new BulkInsertOperationOptions { BatchSize = 2 });
        small.AddRow(new Reading());
        Assert.False(small.ShouldFlushBatch());
        small.AddRow(new Reading());
        Assert.True(small.ShouldFlushBatch());

        // Three insert columns: 666 rows use 1998 parameters, one more would pass 2000.
        var large = new BulkInsertBatch<Reading>(new BulkInsertOperationOptions { BatchSize = 5000 });
        for (var i = 0; i < 666; i++)
        {
            large.AddRow(new Reading());
        }

        Assert.True(large.ShouldFlushBatch());
    }

    [Fact]
    public void Bulk_update_refuses_options_without_columns_to_set()
    {
        Assert.Throws<ArgumentNullException>(() => new BulkUpdateOperation<Reading, long>(null, null));
        Assert.Throws<ArgumentException>(() => new BulkUpdateOperation<Reading, long>(null, new BulkUpdateOperationOptions()));
    }

    [Fact]
    public async Task Bulk_delete_with_retries_deletes_nothing_for_a_null_condition_and_stops_without_a_batch_size()
    {
        var deleted = await new BulkDeleteRetryOperation<Reading, long>(null, new BulkRetryOperationOptions { IsAudited = false }).ExecuteAsync(null);

        Assert.Equal(0, deleted);
    }

    [Fact]
    public void Delete_query_builder_inlines_enum_values_and_sends_other_values_and_tenant_lists_as_parameters()
    {
        var builder = new DeleteQueryBuilder<Reading>()
            .WhereValueIn(r => r.Name, "a", "b")
            .WithPolicy(new PolicyExecutionSettings { AgeHours = 720, TenantIds = new[] { 4, 5 }, IsHostPolicy = true }, r => r.Value, r => r.TakenAt);

        Assert.Equal("([Name] IN (@Namein0,@Namein1)) AND ([TakenAt] < @TakenAtparam) AND ([Value] NOT IN (SELECT [Key] FROM @ValueTVP))", builder.CreateCondition());
        var parameters = builder.CreateParameters();
        Assert.Equal(new[] { "@Namein0", "@Namein1", "@TakenAtparam", "@ValueTVP" }, parameters.Select(p => p.ParameterName));
        Assert.InRange((DateTime)parameters[2].Value, DateTime.UtcNow.AddHours(-721), DateTime.UtcNow.AddHours(-719));
        Assert.Equal(SqlDbType.Structured, parameters[3].SqlDbType);
        Assert.Equal("[dbo].[Int32StructuredType]", parameters[3].TypeName);

        var enumCondition = new DeleteQueryBuilder<StatefulReading>().WhereValueIn(r => r.State, ReadingState.Open, ReadingState.Closed).CreateCondition();
        Assert.Equal("([State] IN (1,3))", enumCondition);
    }

    [Fact]
    public void Structured_parameters_use_the_migrations_table_types_send_each_key_once_and_send_null_without_rows()
    {
        var ids = StructuredParameter.CreateAsSqlParameter("@ids", new[] { 3L, 3L, 9L }, defaultSchema: "tenant");
        Assert.Equal("[tenant].[Int64StructuredType]", ids.TypeName);
        var records = ((IEnumerable<SqlDataRecord>)ids.Value).ToList();
        Assert.Equal(new object[] { 3L, 9L }, records.Select(r => r.GetValue(0)));
        Assert.Equal("Key", records[0].GetName(0));

        Assert.Equal("[dbo].[GuidStructuredType]", StructuredParameter.CreateAsSqlParameter("@g", new[] { Guid.NewGuid() }).TypeName);
        Assert.Equal("[dbo].[NVarcharStructuredType]", StructuredParameter.CreateAsSqlParameter("@s", new[] { "x" }).TypeName);
        Assert.Null(StructuredParameter.CreateAsSqlParameter("@none", Array.Empty<int>()).Value);
    }

    [Fact]
    public void Null_safe_parameters_send_null_as_a_typed_db_null()
    {
        long? missing = null;
        var userId = SqlParametersNullSafe.Create("@UserId", missing);
        Assert.Equal(DBNull.Value, userId.Value);
        Assert.Equal(SqlDbType.BigInt, userId.SqlDbType);

        var name = SqlParametersNullSafe.Create("@name", (string)null);
        Assert.Equal(DBNull.Value, name.Value);
        Assert.Equal(SqlDbType.NVarChar, name.SqlDbType);

        var clone = SqlParametersNullSafe.Create("@feedId", Guid.Empty).Clone();
        Assert.Equal("@feedId", clone.ParameterName);
        Assert.Equal(SqlDbType.UniqueIdentifier, clone.SqlDbType);
    }

    [Fact]
    public void Sql_generator_batches_a_parameterized_command_through_sp_executesql_with_literal_values()
    {
        var statement = new SqlGenerator().CreateExecutableSqlStatement(
            "UPDATE [quartz].[QRTZ_CALENDARS] SET [CALENDAR] = @data WHERE [SCHED_NAME] = @name",
            CommandType.Text,
            new SqlParameter("@data", SqlDbType.VarBinary) { Value = new byte[] { 1, 255 } },
            new SqlParameter("name", SqlDbType.NVarChar) { Value = "it's" });

        Assert.Equal(
            "EXEC sp_executesql N'UPDATE [quartz].[QRTZ_CALENDARS] SET [CALENDAR] = @data WHERE [SCHED_NAME] = @name', N'@data varbinary(max), @name nvarchar(max)', @data = 0x01FF, @name = N'it''s';",
            statement);
        Assert.Throws<NotSupportedException>(() => new SqlGenerator().CreateExecutableSqlStatement("sp", CommandType.StoredProcedure));
    }

    [Fact]
    public void Bulk_insert_data_reader_streams_entities_as_rows_by_column_name()
    {
        var rows = new List<Reading> { new Reading { Id = 5, Name = "n", Value = 2 } };
        using var reader = new BulkInsertDataReader<Reading>(rows.GetEnumerator());

        Assert.True(reader.Read());
        Assert.Equal(5L, reader.GetValue(reader.GetOrdinal("Id")));
        Assert.Equal("n", reader["Name"]);
        Assert.True(reader.IsDBNull(reader.GetOrdinal("TakenAt")));
        Assert.False(reader.Read());
    }

    [Fact]
    public void Retryable_and_duplicate_key_errors_are_found_in_the_inner_chain()
    {
        Assert.True(new Exception("outer", new TimeoutException()).IsAnyRetryableException());
        Assert.False(new InvalidOperationException().IsAnyRetryableException());
        Assert.True(new Exception("outer", new UniquenessViolationException("dup", null, null)).IsDuplicateKeyException());
    }

    [Fact]
    public void Password_complexity_setting_is_read_back_from_the_regex_it_writes()
    {
        var setting = new PasswordComplexitySetting { HasDigit = true, HasUppercase = true, Length = 12 };
        var regex = setting.ToRegex().Regex;

        var read = PasswordComplexitySetting.FromRegex(regex);

        Assert.True(read.HasDigit);
        Assert.True(read.HasUppercase);
        Assert.False(read.HasLowercase);
        Assert.False(read.HasSpecialCharacter);
        Assert.Equal(12, read.Length);
    }

    [Fact]
    public void Scheduler_data_migrators_turn_binary_job_data_and_calendars_into_json_and_back()
    {
        AppContext.SetSwitch("System.Runtime.Serialization.EnableUnsafeBinaryFormatterSerialization", true);
        var jobs = new QuartzJobDataMigrator();
        var binary = jobs.ToBinaryFormat(JsonJobData(typeof(DetectNotRespondingRobotsJob)));

        var json = jobs.ToJsonFormat(binary);

        Assert.Contains(typeof(DetectNotRespondingRobotsJob).AssemblyQualifiedName, System.Text.Encoding.UTF8.GetString(json));
        Assert.Throws<KeyNotFoundException>(() => jobs.ToBinaryFormat(JsonJobData(typeof(string))));

        var calendars = new QuartzCalendarMigrator();
        var holidays = new HolidayCalendar();
        holidays.AddExcludedDate(new DateTime(2019, 12, 25));
        var serializer = new Quartz.Simpl.JsonObjectSerializer();
        serializer.Initialize();
        var calendarJson = calendars.ToJsonFormat(calendars.ToBinaryFormat(serializer.Serialize(holidays)));
        Assert.Contains("2019-12-25", System.Text.Encoding.UTF8.GetString(calendarJson));
    }

    private static byte[] JsonJobData(Type jobType)
    {
        var serializer = new Quartz.Simpl.JsonObjectSerializer();
        serializer.Initialize();
        var map = new JobDataMap { [QuartzJobDataMigrator.JobTypeKey] = jobType.AssemblyQualifiedName };
        return serializer.Serialize(map);
    }
}

[Table("StatefulReadings")]
public class StatefulReading : Entity<long>
{
    public ReadingState State { get; set; }
}
