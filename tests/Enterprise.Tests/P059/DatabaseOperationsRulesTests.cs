using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Transactions;
using Microsoft.Data.Sqlite;
using UiPath.Platform.DatabaseOperations.Core;
using UiPath.Platform.DatabaseOperations.Core.DataAccess;
using UiPath.Platform.DatabaseOperations.Core.Extensions;
using UiPath.Platform.DatabaseOperations.Core.Transactions;
using Xunit;
using IsolationLevel = System.Transactions.IsolationLevel;

namespace Enterprise.Tests.P059;

public class ScheduleRow
{
    public string Name { get; set; }
    public DateTime Created { get; set; }
    public DayOfWeek? Day { get; set; }
    public string Missing { get; set; } = "default";
}

[Description("described component")]
public class DescribedComponent
{
}

public class DerivedComponent : DescribedComponent
{
}

public class DatabaseOperationsRulesTests
{
    private const string ConnectionString = "Data Source=:memory:";

    [Fact]
    public void KeyValuesTakeSupportedTypesAndCompareByValueAndUnderlyingType()
    {
        Assert.Throws<NotSupportedException>(() => new KeyValue(1.5));
        Assert.Throws<NotSupportedException>(() => new KeyValue(null));
        Assert.Equal(new KeyValue(null, typeof(int?)), new KeyValue(null, typeof(int)));
        Assert.NotEqual((KeyValue)5, (KeyValue)5L);
        Assert.False(new KeyValue(null, typeof(Guid?)).HasValue());

        int? number = (KeyValue)5;
        string text = (KeyValue)(string)null;
        Assert.Equal(5, number);
        Assert.Null(text);
        Assert.Throws<InvalidCastException>(() => { long? wider = (KeyValue)5; });
        Assert.Throws<InvalidOperationException>(() => new KeyValue(null, typeof(int)).As<int>());

        KeyValue cached = null;
        var first = KeyValue.Get(3L, ref cached);
        Assert.Same(first, KeyValue.Get(3L, ref cached));
        Assert.NotSame(first, KeyValue.Get(4L, ref cached));
        Assert.Equal(4L, cached.Value);
    }

    [Fact]
    public void SqlTypesAreMappedFromClrTypesAndNames()
    {
        Assert.Equal(SqlDbType.Int, SqlDbTypeConverter.GetSqlDbType<DayOfWeek?>());
        Assert.Equal(SqlDbType.Money, SqlDbTypeConverter.GetSqlDbType(typeof(decimal)));
        Assert.Equal(DbType.Decimal, SqlDbTypeConverter.GetDbType<decimal?>());
        Assert.Equal(DbType.Single, SqlDbTypeConverter.GetDbType(typeof(float?)));
        Assert.Equal(DbType.String, SqlDbTypeConverter.GetDbTypeFromName("NVARCHAR"));
        Assert.Equal(DbType.Object, SqlDbTypeConverter.GetDbTypeFromName(null));

        Assert.Equal("NVARCHAR(50)", SqlDbTypeConverter.GetSqlDbTypeName(typeof(string), 50));
        Assert.Equal("BIGINT", SqlDbTypeConverter.GetSqlDbTypeName(typeof(long?)));
        Assert.Throws<ArgumentNullException>(() => SqlDbTypeConverter.GetSqlDbTypeName(typeof(string)));
        Assert.Throws<NotSupportedException>(() => SqlDbTypeConverter.GetSqlDbTypeName(typeof(bool)));

        Assert.Equal(typeof(long), SqlDbTypeConverter.GetClrTypeFromName("BigInt"));
        Assert.Null(SqlDbTypeConverter.GetClrTypeFromName("sql_variant"));
        Assert.Throws<ArgumentException>(() => SqlDbTypeConverter.GetClrTypeFromName(" "));
    }

    [Fact]
    public void ComponentNamesComeFromTheAttributeOrTheTypeName()
    {
        Assert.Equal("described component", typeof(DerivedComponent).GetComponentNameFromAttribute<DescriptionAttribute>(a => a.Description));
        Assert.Equal("System.String, System.Private.CoreLib", typeof(string).GetComponentNameFromAttribute<DescriptionAttribute>(a => a.Description));
        Assert.Equal(typeof(DescribedComponent), typeof(DerivedComponent).GetTypeMatchInClassHierarchy(t => t.IsDefined(typeof(DescriptionAttribute), false)));
        Assert.Null(typeof(string).GetTypeMatchInClassHierarchy(t => t == typeof(int)));
    }

    /// <summary>
    /// A reader without a column schema is read through its schema table; SQL NULL keeps the
    /// property's default, unspecified times become UTC and integers fill nullable enums.
    /// </summary>
    [Fact]
    public void RowsAreLoadedByColumnNameIntoProperties()
    {
        var table = new DataTable();
        table.Columns.Add("Name", typeof(string));
        table.Columns.Add("Created", typeof(DateTime));
        table.Columns.Add("Day", typeof(int));
        table.Columns.Add("Missing", typeof(string));
        table.Columns.Add("Extra", typeof(string));
        table.Rows.Add("weekly", new DateTime(2030, 1, 2, 3, 4, 5, DateTimeKind.Unspecified), 2, DBNull.Value, "ignored");

        using var reader = table.CreateDataReader();
        var columns = reader.GetReaderColumns();
        Assert.True(reader.Read());
        var row = reader.Load<ScheduleRow>(columns, typeof(ScheduleRow).GetProperties().ToDictionary(p => p.Name));

        Assert.Equal(new[] { "Name", "Created", "Day", "Missing", "Extra" }, columns);
        Assert.Equal(("weekly", DateTimeKind.Utc, DayOfWeek.Tuesday, "default"), (row.Name, row.Created.Kind, row.Day, row.Missing));
        Assert.Equal(new DateTime(2030, 1, 2, 3, 4, 5), row.Created);
    }

    /// <summary>
    /// A unit's transaction belongs to the outermost Required or RequiresNew unit up to a
    /// Suppress or RequiresNew boundary; Suppress makes the units around it unsafe to retry.
    /// </summary>
    [Fact]
    public void TransactionOwnersAndRetrySafetyFollowTheNesting()
    {
        var provider = new UnitOfWorkProvider(SqliteFactory.Instance, () => new DbTransactionStrategy());
        using var outer = (UnitOfWork)provider.Create();
        using var requiresNew = provider.Create(TransactionOption.RequiresNew);
        using var none = provider.Create(TransactionOption.None);
        using var required = (UnitOfWork)provider.Create(TransactionOption.Required);

        Assert.Same(requiresNew, required.GetTransactionOwner());
        Assert.Same(requiresNew, none.GetTransactionOwner());
        Assert.False(required.IsTransactionOwner());
        Assert.Equal(TransactionOption.RequiresNew, required.GetCurrentAmbientTransactionOption());
        Assert.True(outer.SafeToRetry && required.SafeToRetry);
        Assert.Equal(IsolationLevel.ReadCommitted, required.Options.IsolationLevel);

        using var suppress = (UnitOfWork)provider.Create(TransactionOption.Suppress);
        Assert.True(suppress.IsTransactionOwner());
        Assert.False(suppress.SafeToRetry || required.SafeToRetry || outer.SafeToRetry);
        Assert.Equal(TransactionOption.Required, UnitOfWorkOptionsValues.Required.TransactionOption);
        Assert.Equal(TransactionOption.Required, provider.DefaultOptions.TransactionOption);
    }

    [Fact]
    public void DbTransactionsTakeOnlyTheIsolationLevelsThatMapToSystemData()
    {
        var provider = new UnitOfWorkProvider(SqliteFactory.Instance, () => new DbTransactionStrategy(),
            new UnitOfWorkOptions { IsolationLevel = IsolationLevel.Serializable });

        using (var suppressed = provider.Create(TransactionOption.Suppress))
        {
            Assert.Null(suppressed.GetDbConnectionData(ConnectionString).Transaction);
        }
        using var required = provider.Create();
        Assert.Throws<NotImplementedException>(() => required.GetDbConnectionData(ConnectionString));
    }

    /// <summary>
    /// With the ambient-transaction strategy a unit opens a transaction scope: completing the
    /// unit commits it, disposing it first rolls it back, a nested Required unit shares the outer
    /// unit's connections and a Suppress unit runs outside the transaction. (Connections that
    /// enlist in the ambient transaction, as SQL Server's do, are needed to see it in the data;
    /// SQLite's don't enlist.)
    /// </summary>
    [Fact]
    public async Task TransactionScopeUnitsCommitOnCompletionAndRollBackOnDisposal()
    {
        var provider = new UnitOfWorkProvider(SqliteFactory.Instance, () => new TransactionScopeStrategy());

        Transaction committed;
        using (var uow = provider.Create())
        {
            committed = Transaction.Current.Clone();
            var connection = await uow.GetDbConnectionDataAsync(ConnectionString);
            using (var required = provider.Create(TransactionOption.Required))
            {
                Assert.Equal(committed, Transaction.Current);
                Assert.Same(connection.Connection, (await required.GetDbConnectionDataAsync(ConnectionString)).Connection);
                // A nested scope left without completion would abort the whole transaction.
                await required.CompleteAsync();
            }
            using (var suppress = provider.Create(TransactionOption.Suppress))
            {
                Assert.Null(Transaction.Current);
                Assert.NotSame(connection.Connection, (await suppress.GetDbConnectionDataAsync(ConnectionString)).Connection);
            }
            await uow.CompleteAsync();
        }
        Assert.Equal(TransactionStatus.Committed, committed.TransactionInformation.Status);

        Transaction rolledBack;
        using (provider.Create())
        {
            rolledBack = Transaction.Current.Clone();
        }
        Assert.Equal(TransactionStatus.Aborted, rolledBack.TransactionInformation.Status);
        Assert.Null(Transaction.Current);

        using (provider.Create(TransactionOption.None))
        {
            Assert.Null(Transaction.Current);
        }
    }
}
