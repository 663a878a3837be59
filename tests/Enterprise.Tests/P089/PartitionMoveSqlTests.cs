using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging.Abstractions;
using UiPath.Platform.Partition.Move.Sql;
using UiPath.Platform.Partition.Move.Sql.Entity;
using Xunit;

namespace Enterprise.Tests.P089;

public sealed class PartitionMoveSqlTests : IDisposable
{
    private static readonly Guid Partition = Guid.Parse("5d0c3bb4-6d1f-4b8a-9a43-6f4f3e2f1a10");
    private readonly SqliteContextProvider _contexts = new();
    private readonly RecordingTableReplicator _replicator = new();
    private readonly RecordingWatermarkCleaner _watermarks = new();
    private readonly RecordingTableCleaner _cleaner = new();

    public void Dispose() => _contexts.Dispose();

    private static readonly Dictionary<string, string> PartitionColumns = new()
    {
        ["[dbo].[Customers]"] = "PartitionId",
        ["[dbo].[Orders]"] = "PartitionKey",
    };

    [Fact]
    public void Tables_come_from_the_model_parents_first_with_their_column_names()
    {
        using var context = _contexts.Create();

        var tables = TableOrderResolver.GetTables(context);

        var names = tables.Select(t => t.FullTableName).ToList();
        Assert.Equal(new[] { "[dbo].[Customers]", "[dbo].[OrderLines]", "[dbo].[Orders]", "[dbo].[PartitionMoveStatus]", "[dbo].[Tags]" }, names.OrderBy(n => n));
        Assert.True(names.IndexOf("[dbo].[Customers]") < names.IndexOf("[dbo].[Orders]"));
        Assert.True(names.IndexOf("[dbo].[Orders]") < names.IndexOf("[dbo].[OrderLines]"));
        var orders = tables.Single(t => t.Name == "Orders");
        Assert.Contains(orders.Columns, c => c.Name == "PartitionKey" && !c.IsPrimaryKey && c.Type.ClrType == typeof(string));
        Assert.Equal(typeof(Guid), orders.Columns.Single(c => c.IsPrimaryKey).Type.ClrType);
        Assert.Equal(2, tables.Single(t => t.Name == "OrderLines").Columns.Count(c => c.IsPrimaryKey));
    }

    [Fact]
    public void A_table_that_references_itself_or_is_split_is_ordered_once()
    {
        using var context = new SelfReferenceDbContext();

        var table = Assert.Single(TableOrderResolver.GetTables(context));
        Assert.Equal("Employees", table.Name);
        Assert.Equal(new[] { "Code", "Id", "ManagerId" }, table.Columns.Select(c => c.Name).OrderBy(n => n));
    }

    [Fact]
    public async Task Move_copies_each_table_by_its_key_kind_then_clears_the_watermarks()
    {
        using var context = _contexts.Create();
        var mover = new SqlDatabaseReplicator(_replicator, _watermarks, NullLogger<SqlDatabaseReplicator>.Instance);
        var excludedColumns = new Dictionary<string, IList<string>> { ["[dbo].[Orders]"] = new List<string> { "PartitionKey" } };

        var stats = (await mover.MoveAsync("source", "target", "op-1", Partition, 500, context,
            new HashSet<string> { "[dbo].[PartitionMoveStatus]" }, excludedColumns, PartitionColumns, CancellationToken.None)).ToList();

        var copies = _replicator.Copies.ToDictionary(c => c.Parameters.Table.FullTableName);
        Assert.Equal(4, copies.Count);
        Assert.Equal((typeof(int), false), (copies["[dbo].[Customers]"].KeyType, copies["[dbo].[Customers]"].Parameters.IncludeKeyWhenInsert));
        Assert.Equal((typeof(Guid), true), (copies["[dbo].[Orders]"].KeyType, copies["[dbo].[Orders]"].Parameters.IncludeKeyWhenInsert));
        Assert.Equal((typeof(string), true), (copies["[dbo].[OrderLines]"].KeyType, copies["[dbo].[OrderLines]"].Parameters.IncludeKeyWhenInsert));
        Assert.Equal((typeof(string), true), (copies["[dbo].[Tags]"].KeyType, copies["[dbo].[Tags]"].Parameters.IncludeKeyWhenInsert));
        var orders = copies["[dbo].[Orders]"].Parameters;
        Assert.Equal(("source", "target", "op-1", Partition, 500, "PartitionKey"), (orders.ConnectionStringSource, orders.ConnectionStringTarget, orders.OperationId, orders.PartitionId, orders.MaxRowsPerBatch, orders.PartitionIdColumn));
        Assert.Equal(new[] { "PartitionKey" }, orders.ExcludedColumns);
        Assert.Empty(copies["[dbo].[Tags]"].Parameters.ExcludedColumns);
        Assert.Null(copies["[dbo].[Tags]"].Parameters.PartitionIdColumn);
        Assert.Equal(_replicator.Copies.Select(c => c.Parameters.Table.FullTableName), stats.Select(s => s.TableName));
        Assert.Equal(new[] { 1, 2, 3, 4 }, stats.Select(s => s.RowsCopied));
        Assert.Equal(("target", Partition), Assert.Single(_watermarks.Cleans));
    }

    [Fact]
    public async Task Pre_maintenance_copies_only_the_named_tables_and_keeps_the_watermarks()
    {
        using var context = _contexts.Create();
        var mover = new SqlDatabaseReplicator(_replicator, _watermarks, NullLogger<SqlDatabaseReplicator>.Instance);

        var stats = await mover.PreMaintenanceMoveAsync("source", "target", "op-1", Partition, 10, context,
            new HashSet<string> { "[dbo].[Customers]" }, null, PartitionColumns, CancellationToken.None);

        Assert.Equal("[dbo].[Customers]", Assert.Single(stats).TableName);
        Assert.Empty(_watermarks.Cleans);
        await Assert.ThrowsAsync<ArgumentNullException>(() => mover.PreMaintenanceMoveAsync("source", "target", "op-1", Partition, 10, context,
            null, null, PartitionColumns, CancellationToken.None));
    }

    [Fact]
    public async Task A_key_of_another_type_stops_the_move_at_its_table()
    {
        using var context = new TimeKeyedDbContext();
        var mover = new SqlDatabaseReplicator(_replicator, _watermarks, NullLogger<SqlDatabaseReplicator>.Instance);

        var error = await Assert.ThrowsAsync<ArgumentException>(() => mover.MoveAsync("s", "t", "op", Partition, 10, context, null, null, PartitionColumns, CancellationToken.None));

        Assert.Equal("Table [dbo].[Events] primary key type is not supported", error.Message);
        Assert.Empty(_replicator.Copies);
        Assert.Empty(_watermarks.Cleans);
    }

    [Fact]
    public async Task Clean_deletes_children_before_parents_and_skips_excluded_tables()
    {
        using var context = _contexts.Create();
        var cleaner = new SqlDatabaseCleaner(_cleaner, NullLogger<SqlDatabaseCleaner>.Instance);

        await cleaner.CleanAsync("source", "op-2", Partition, context, new HashSet<string> { "[dbo].[Tags]" }, PartitionColumns, CancellationToken.None);

        var names = _cleaner.Cleans.Select(c => c.Table.FullTableName).ToList();
        Assert.DoesNotContain("[dbo].[Tags]", names);
        Assert.True(names.IndexOf("[dbo].[OrderLines]") < names.IndexOf("[dbo].[Orders]"));
        Assert.True(names.IndexOf("[dbo].[Orders]") < names.IndexOf("[dbo].[Customers]"));
        var orders = _cleaner.Cleans.Single(c => c.Table.Name == "Orders");
        Assert.Equal(("source", "op-2", Partition, "PartitionKey", 120), (orders.ConnectionStringSource, orders.OperationId, orders.PartitionId, orders.PartitionIdColumn, orders.SqlCommandTimeoutInSeconds));
    }

    private static ColumnInfo Column(string name, string sqlType, bool key = false, int? maxLength = null)
        => new() { Name = name, IsPrimaryKey = key, Type = new ColumnType { SqlType = sqlType, MaxLength = maxLength } };

    [Fact]
    public void Batches_read_after_the_watermark_and_write_it_back_with_the_rows()
    {
        var id = Column("Id", "int", key: true);
        var partition = Column("PartitionId", "uniqueidentifier");
        var name = Column("Name", "nvarchar", maxLength: 50);
        var columns = new[] { id, partition, name };

        var select = SqlStatementGenerator.GetSelectColumnsSql(Partition, "[dbo].[Customers]", new[] { id }, partition, columns, 100);
        Assert.Equal($"SELECT TOP(100) [Id], [PartitionId], [Name] FROM [dbo].[Customers] WHERE [PartitionId] = '{Partition}' AND [Id] > @startId ORDER BY [Id] ASC", select);

        var insert = SqlStatementGenerator.GetInsertSql<int>(Partition, "dbo", "[dbo].[Customers]", new[] { id }, columns, "#tmp", includeKeyCol: false);
        Assert.Contains("([PartitionId], [Name])", insert);
        Assert.Contains("SELECT @watermark = MAX([Id]) FROM #tmp", insert);
        Assert.Contains("DECLARE @watermark int", insert);
        Assert.Contains("DECLARE @watermark [NVARCHAR](200)", SqlStatementGenerator.GetInsertSql<string>(Partition, "dbo", "[dbo].[Tags]", new[] { Column("Code", "nvarchar", true) }, columns, "#tmp"));
        Assert.Contains("UPDATE [dbo].[PartitionMoveIntWatermarks]", insert);

        var composite = SqlStatementGenerator.GetSelectColumnsSql(Partition, "[dbo].[OrderLines]", new[] { Column("OrderId", "uniqueidentifier", true), Column("LineNo", "int", true) }, partition, columns, 5);
        Assert.Contains("CONCAT([OrderId], [LineNo]) > @startId ORDER BY CONCAT([OrderId], [LineNo]) ASC", composite);

        Assert.Contains("CREATE TABLE #tmp", SqlStatementGenerator.PrepareTmpTableSql(new[] { id, name, Column("Notes", "nvarchar") }, "#tmp"));
        Assert.Contains("[Id] int, [Name] nvarchar(50), [Notes] nvarchar(max)", SqlStatementGenerator.PrepareTmpTableSql(new[] { id, name, Column("Notes", "nvarchar") }, "#tmp"));
    }

    [Fact]
    public void Watermarks_are_kept_per_key_kind()
    {
        Assert.Equal("[dbo].[PartitionMoveIntWatermarks]", SqlStatementGenerator.GetWatermarkTableName<long>("dbo"));
        Assert.Equal("[dbo].[PartitionMoveGuidWatermarks]", SqlStatementGenerator.GetWatermarkTableName<Guid>("dbo"));
        Assert.Equal("[dbo].[PartitionMoveStringWatermarks]", SqlStatementGenerator.GetWatermarkTableName<string>("dbo"));
        Assert.Throws<NotImplementedException>(() => SqlStatementGenerator.GetWatermarkTableName<DateTime>("dbo"));
        Assert.Contains("Watermark BIGINT NOT NULL", SqlStatementGenerator.CreateWatermarkTableIfNotExistSql<int>("dbo"));

        Assert.Equal(SqlDbType.UniqueIdentifier, SqlStatementGenerator.ToSqlType(new[] { Column("Id", "uniqueidentifier", true) }));
        Assert.Equal(SqlDbType.BigInt, SqlStatementGenerator.ToSqlType(new[] { Column("Id", "bigint", true) }));
        Assert.Equal(SqlDbType.NVarChar, SqlStatementGenerator.ToSqlType(new[] { Column("Id", "nvarchar(64)", true) }));
        Assert.Equal(SqlDbType.NVarChar, SqlStatementGenerator.ToSqlType(new[] { Column("A", "int", true), Column("B", "int", true) }));
        Assert.Throws<NotImplementedException>(() => SqlStatementGenerator.ToSqlType(new[] { Column("Id", "datetime2", true) }));

        Assert.Equal(0, SqlStatementGenerator.ConvertTo<int>(DBNull.Value));
        Assert.Equal(42L, SqlStatementGenerator.ConvertTo<long>(42));
    }
}

public class Employee
{
    public int Id { get; set; }
    public int? ManagerId { get; set; }
    public Employee Manager { get; set; }
}

public class EmployeeBadge
{
    public int Id { get; set; }
    public string Code { get; set; }
}

public class Event
{
    public DateTime At { get; set; }
}

public class SelfReferenceDbContext : DbContext
{
    protected override void OnConfiguring(DbContextOptionsBuilder options) => options.UseSqlite("DataSource=:memory:");

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<Employee>().ToTable("Employees");
        modelBuilder.Entity<EmployeeBadge>().ToTable("Employees").HasOne<Employee>().WithOne().HasForeignKey<EmployeeBadge>(b => b.Id);
    }
}

public class TimeKeyedDbContext : DbContext
{
    protected override void OnConfiguring(DbContextOptionsBuilder options) => options.UseSqlite("DataSource=:memory:");

    protected override void OnModelCreating(ModelBuilder modelBuilder)
        => modelBuilder.HasDefaultSchema("dbo").Entity<Event>(b => b.ToTable("Events").HasKey(e => e.At));
}
