using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;
using UiPath.Platform.DatabaseOperations.Core;
using UiPath.Platform.DatabaseOperations.Core.DataAccess;
using UiPath.Platform.DatabaseOperations.Core.Transactions;
using Xunit;

namespace Enterprise.Tests.P059;

public class ItemRow
{
    public long Id { get; set; }
    public string Name { get; set; }
    public string Note { get; set; }
}

/// <summary>
/// Runs the executor over SQLite through the part's own provider-neutral units of work; each test
/// has a shared in-memory database that lives while the test keeps its first connection open.
/// </summary>
public sealed class SqlQueryExecutorTests : IDisposable
{
    private readonly string _connectionString = $"Data Source=p059-{Guid.NewGuid():N};Mode=Memory;Cache=Shared";
    private readonly SqliteConnection _keeper;
    private readonly UnitOfWorkProvider _provider;
    private readonly ISqlQueryExecutor _executor;

    public SqlQueryExecutorTests()
    {
        _keeper = new SqliteConnection(_connectionString);
        _keeper.Open();
        using var create = _keeper.CreateCommand();
        create.CommandText = "CREATE TABLE Items(Id INTEGER PRIMARY KEY, Name TEXT, Note TEXT)";
        create.ExecuteNonQuery();

        // SQLite begins ReadUncommitted transactions deferred, so a nested unit can open a
        // transaction of its own beside the outer unit's.
        _provider = new UnitOfWorkProvider(SqliteFactory.Instance, () => new DbTransactionStrategy(),
            new UnitOfWorkOptions { IsolationLevel = System.Transactions.IsolationLevel.ReadUncommitted });
        _executor = new DefaultSqlExecutorFactory().CreateExecutor(_connectionString, _provider);
    }

    public void Dispose() => _keeper.Dispose();

    private async Task<string[]> NamesAsync() =>
        (await _executor.LoadListAsync<ItemRow>(new SqlQuery("SELECT Name FROM Items ORDER BY Id"))).Select(r => r.Name).ToArray();

    private Task InsertAsync(string name) =>
        _executor.ExecuteNonQueryAsync(new SqlQuery("INSERT INTO Items(Name) VALUES (@name)").AddParameter("name", name));

    [Fact]
    public async Task QueriesWriteReadAndLoadRowsIntoObjects()
    {
        var parameters = new SqlQuery();
        var values = parameters.BuildInsertValuesAndAddParameters("name{0}", new[] { "alpha", "beta" });
        var insert = new SqlQuery("INSERT INTO Items(Name) VALUES " + values);
        insert.CommandParams.AddRange(parameters.CommandParams);

        Assert.Equal("(@name0), (@name1)", values);
        Assert.Equal(2, await _executor.ExecuteNonQueryAsync(insert));
        // SQLite counts in 64-bit integers; the typed scalar converts them, and SQL NULL is null.
        Assert.Equal(2, await _executor.ExecuteScalarAsync<int>(new SqlQuery("SELECT COUNT(*) FROM Items")));
        Assert.Null(await _executor.ExecuteScalarAsync<int>(new SqlQuery("SELECT MAX(Id) FROM Items WHERE Id < 0")));

        var rows = await _executor.LoadListAsync<ItemRow>(new SqlQuery("SELECT Id, Name, Note, 'x' AS Unmapped FROM Items ORDER BY Id"));
        Assert.Equal(new[] { "alpha", "beta" }, rows.Select(r => r.Name));
        Assert.All(rows, r => Assert.Null(r.Note));
        Assert.Equal(2L, rows[1].Id);

        Assert.Equal("beta", (await _executor.LoadAsync<ItemRow>(new SqlQuery("SELECT Name FROM Items WHERE Id = @id").AddParameter("id", 2L)))!.Name);
        Assert.Null(await _executor.LoadAsync<ItemRow>(new SqlQuery("SELECT Name FROM Items WHERE Id = 9")));
        var mapped = await _executor.LoadListAsync(new SqlQuery("SELECT Name FROM Items ORDER BY Id DESC"), dr => new ItemRow { Name = dr.GetString(0).ToUpperInvariant() });
        Assert.Equal(new[] { "BETA", "ALPHA" }, mapped.Select(r => r.Name));
        var total = await _executor.ExecuteReaderAsync(new SqlQuery("SELECT Id FROM Items"), async (dr, ct) =>
        {
            long sum = 0;
            while (await dr.ReadAsync(ct)) sum += dr.GetInt64(0);
            return sum;
        });
        Assert.Equal(3L, total);
    }

    /// <summary>
    /// Null values take their DB type from the declared type, keys go as their own value, strings
    /// get a fixed size unless longer, and an explicit type wins over the value's.
    /// </summary>
    [Fact]
    public async Task ParametersAreBuiltFromValuesDeclaredTypesAndExplicitTypes()
    {
        var longText = new string('x', 4001);
        var query = new SqlQuery("SELECT @nothing, @key, @short, @long, @exact, @raw")
            .AddParameter<int?>("nothing", null)
            .AddParameter("key", (KeyValue)7L)
            .AddParameter("short", "abc")
            .AddParameter("long", longText)
            .AddParameter("exact", 2.5m, new DbTypeInfo { DbType = DbType.Decimal, Precision = 10, Scale = 2 })
            .AddParameter(new SqliteParameter("@raw", "as given"));

        using var connection = new SqliteConnection(_connectionString);
        var command = CommandBuilder.Build(query, new DbConnectionData(connection, null));
        var p = command.Parameters.Cast<DbParameter>().ToDictionary(x => x.ParameterName);
        Assert.Equal((DbType.Int32, DBNull.Value), (p["@nothing"].DbType, p["@nothing"].Value));
        Assert.Equal(7L, p["@key"].Value);
        Assert.Equal(4000, p["@short"].Size);
        Assert.Equal(-1, p["@long"].Size);
        // SQLite's parameters keep no precision or scale; SQL Server's take them from the type.
        Assert.Equal(DbType.Decimal, p["@exact"].DbType);
        Assert.Equal("as given", p["@raw"].Value);

        var row = await _executor.ExecuteReaderAsync(query, async (dr, ct) =>
        {
            await dr.ReadAsync(ct);
            return new object[] { dr.GetValue(0), dr.GetValue(1), dr.GetString(3).Length, dr.GetString(5) };
        });
        Assert.Equal(new object[] { DBNull.Value, 7L, 4001, "as given" }, row);

        // A null whose declared type has no DB type can't be sent.
        var unknown = new SqlQuery("SELECT @o").AddParameter<object>("o", null);
        await Assert.ThrowsAsync<ArgumentException>(() => _executor.ExecuteScalarAsync(unknown));
    }

    /// <summary>
    /// A set of keys goes through the caller's parameter builder, as a table-valued parameter
    /// would on SQL Server; here the builder sends them as a JSON array that SQLite unpacks.
    /// </summary>
    [Fact]
    public async Task KeySetsGoThroughTheirOwnParameterBuilder()
    {
        foreach (var name in new[] { "a", "b", "c" }) await InsertAsync(name);
        string builtFor = null;
        var tvp = new TvpSqlObject(typeof(long), (name, keys) =>
        {
            builtFor = name;
            return new SqliteParameter("@" + name, "[" + string.Join(",", keys.Select(k => k.ToString())) + "]");
        });

        var query = new SqlQuery("SELECT Id, Name FROM Items WHERE Id IN (SELECT value FROM json_each(@ids)) ORDER BY Id")
            .AddParameter("ids", new KeyValue[] { 1L, 3L }, tvp.OnBuildParam);

        var rows = await _executor.LoadListAsync<ItemRow>(query);
        Assert.Equal(new[] { "a", "c" }, rows.Select(r => r.Name));
        Assert.Equal("ids", builtFor);
    }

    /// <summary>
    /// Executor calls inside a unit of work share its connection and transaction: nothing stays
    /// unless the owning unit completes, and completion handlers wait for the owner.
    /// </summary>
    [Fact]
    public async Task ExecutorCallsJoinTheCurrentUnitOfWorkTransaction()
    {
        var handled = new List<string>();
        using (var uow = _provider.Create())
        {
            await InsertAsync("rolled back");
            Assert.Equal(new[] { "rolled back" }, await NamesAsync());
            uow.RunOnUowCompleted(() => handled.Add("never"));
        }
        Assert.Empty(await NamesAsync());

        using (var outer = _provider.Create())
        {
            using (var inner = _provider.Create(TransactionOption.Required))
            {
                await InsertAsync("kept");
                inner.RunOnUowCompleted(() => handled.Add("after outer"));
                await inner.CompleteAsync();
            }
            Assert.Empty(handled);
            await outer.CompleteAsync();
        }
        Assert.Equal(new[] { "after outer" }, handled);
        Assert.Equal(new[] { "kept" }, await NamesAsync());
    }

    /// <summary>
    /// RequiresNew and Suppress units don't take the outer unit's transactional connection: their
    /// work stays when the outer unit rolls back, and the outer unit may no longer be retried.
    /// </summary>
    [Fact]
    public async Task RequiresNewAndSuppressUnitsKeepTheirWorkWhenTheOuterUnitRollsBack()
    {
        using (var outer = (UnitOfWork)_provider.Create())
        {
            var outerConnection = await outer.GetDbConnectionDataAsync(_connectionString);
            Assert.True(outer.SafeToRetry);

            using (var inner = _provider.Create(TransactionOption.RequiresNew))
            {
                var own = await inner.GetDbConnectionDataAsync(_connectionString);
                Assert.NotSame(outerConnection.Connection, own.Connection);
                Assert.True(own.OwnTransaction);
                await InsertAsync("requires new");
                await inner.CompleteAsync();
            }
            Assert.False(outer.SafeToRetry);

            using (var suppressed = _provider.Create(TransactionOption.Suppress))
            {
                Assert.Null((await suppressed.GetDbConnectionDataAsync(_connectionString)).Transaction);
                await InsertAsync("suppressed");
            }

            await InsertAsync("outer");
            Assert.Equal(new[] { "requires new", "suppressed", "outer" }, await NamesAsync());
        }
        Assert.Equal(new[] { "requires new", "suppressed" }, await NamesAsync());
    }

    /// <summary>
    /// The execution strategy joins a current unit unless a new one is asked for, leaves
    /// completion to the caller without autoComplete, and always releases the units it creates.
    /// </summary>
    [Fact]
    public async Task ExecutionStrategyJoinsCreatesAndReleasesUnitsOfWork()
    {
        var strategy = new DefaultUnitOfWorkExecutionStrategy(_provider);
        using (var outer = _provider.Create())
        {
            Assert.Same(outer, await strategy.ExecuteWithUowAsync(uow => Task.FromResult(uow)));
            Assert.NotSame(outer, await strategy.ExecuteWithUowAsync(uow => Task.FromResult(uow), requiresNew: true));
            Assert.Same(outer, _provider.Current);
        }

        await strategy.ExecuteWithTransactionAsync(_ => InsertAsync("not completed"), autoComplete: false);
        await Assert.ThrowsAsync<InvalidOperationException>(() => strategy.ExecuteWithTransactionAsync(async _ =>
        {
            await InsertAsync("failed");
            throw new InvalidOperationException();
        }));
        Assert.Null(_provider.Current);
        await strategy.ExecuteWithTransactionAsync(_ => InsertAsync("completed"));
        Assert.Equal(new[] { "completed" }, await NamesAsync());
    }

    /// <summary>
    /// A unit of work that the execution strategy makes has the isolation level of the options it
    /// was given.
    /// </summary>
    [Fact]
    public async Task ExecutionStrategyKeepsTheIsolationLevelOfItsOptions()
    {
        var strategy = new DefaultUnitOfWorkExecutionStrategy(_provider);

        var level = await strategy.ExecuteWithUowAsync(uow => Task.FromResult(uow.Options.IsolationLevel),
            new UnitOfWorkOptions { IsolationLevel = System.Transactions.IsolationLevel.Serializable });

        Assert.Equal(System.Transactions.IsolationLevel.Serializable, level);
    }

    /// <summary>
    /// Column types come from the declared type names, in any case; unknown names give Object.
    /// (The sized names, such as nvarchar(50) from SQL Server's byte sizes, need SQL Server.)
    /// </summary>
    [Fact]
    public async Task ColumnTypesAreReadFromTheResultSchema()
    {
        await _executor.ExecuteNonQueryAsync(new SqlQuery("CREATE TABLE Typed(A BIGINT, B uniqueidentifier, C money, D mystery)"));

        var types = await _executor.GetColumnTypesAsync(new SqlQuery("SELECT * FROM Typed"));

        Assert.Equal(new[] { DbType.Int64, DbType.Guid, DbType.Decimal, DbType.Object }, new[] { "A", "B", "C", "D" }.Select(c => types[c].DbType));
        Assert.Equal("BIGINT", types["A"].ToString());
    }

    [Fact]
    public async Task UnitOfWorkTakesOneConnectionPerConnectionString()
    {
        using var uow = _provider.Create(TransactionOption.None);
        var given = new DbConnectionData(new SqliteConnection(_connectionString), null);
        await uow.UseConnectionDataAsync(given, _connectionString);
        await uow.UseConnectionDataAsync(new DbConnectionData(given), _connectionString);
        Assert.Same(given, await uow.GetDbConnectionDataAsync(_connectionString));
        Assert.Throws<NotSupportedException>(() =>
            uow.UseConnectionData(new DbConnectionData(new SqliteConnection(_connectionString), null), _connectionString));
        given.Connection.Dispose();
    }

    /// <summary>Builds a command the way the executor does, to look at its parameters.</summary>
    private sealed class CommandBuilder : SqlQueryExecutor
    {
        private CommandBuilder() : base(null, (IUnitOfWorkExecutionStrategy)null)
        {
        }

        public static DbCommand Build(SqlQuery query, DbConnectionData connectionData) => BuildCommandFromQuery(query, connectionData);
    }
}
