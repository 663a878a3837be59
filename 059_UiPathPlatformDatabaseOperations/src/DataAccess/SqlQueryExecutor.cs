/*
 * Runs SqlQuery objects against a database and maps the results to row counts, scalars, lists or
 * single objects. Every public method goes through ExecuteDbActionAsync, which resolves the
 * connection string, gets and opens connection data inside a unit of work, and hands it to a
 * callback. The callback builds the command with BuildCommandFromQuery and consumes the reader
 * before returning. It writes its result to a captured local, which the method returns after the
 * callback completes. Property metadata for mapped result types is cached in a static map shared
 * by all instances.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Platform.DatabaseOperations.Core.Transactions;

namespace UiPath.Platform.DatabaseOperations.Core.DataAccess;

public class SqlQueryExecutor : ISqlQueryExecutor
{
    private readonly ISqlConnectionStringResolver _connectionStringResolver;
    private readonly IUnitOfWorkExecutionStrategy _unitOfWorkExecutionStrategy;
    /// <summary>
    /// Shared by all executors. Keyed by result type, each entry maps public instance property
    /// names to their PropertyInfo.
    /// </summary>
    private static readonly ConcurrentDictionary<Type, Dictionary<string, PropertyInfo>> _typePropertyMap = new();

    /// <summary>
    /// Wraps the fixed connection string in a static resolver and the provider in the default
    /// unit-of-work strategy.
    /// </summary>
    public SqlQueryExecutor(string connectionString, IUnitOfWorkProvider unitOfWorkProvider)
        : this(new StaticSqlConnectionStringResolver(connectionString), new DefaultUnitOfWorkExecutionStrategy(unitOfWorkProvider))
    {
    }

    public SqlQueryExecutor(ISqlConnectionStringResolver connectionStringResolver, IUnitOfWorkExecutionStrategy unitOfWorkExecutionStrategy)
    {
        _connectionStringResolver = connectionStringResolver;
        _unitOfWorkExecutionStrategy = unitOfWorkExecutionStrategy;
    }

    /// <summary>
    /// Executes a Transact-SQL statement against the resolved connection.
    /// Returns the number of rows affected.
    /// </summary>
    /// <returns>The number of rows affected.</returns>
    public async Task<int> ExecuteNonQueryAsync(SqlQuery query, CancellationToken ct = default)
    {
        var ret = 0;
        await ExecuteDbActionAsync(async (connState, c) =>
        {
            ret = await BuildCommandFromQuery(query, connState).ExecuteNonQueryAsync(c);
        }, ct);
        return ret;
    }

    /// <summary>
    /// Executes the query, and returns the first column of the first row in the result set returned by the query. Extra columns or rows are ignored.
    /// </summary>
    /// <returns>The first column of the first row in the result set, or an empty reference if the result set is empty.</returns>
    public async Task<object> ExecuteScalarAsync(SqlQuery query, CancellationToken ct = default)
    {
        object ret = null;
        await ExecuteDbActionAsync(async (connState, c) =>
        {
            ret = await BuildCommandFromQuery(query, connState).ExecuteScalarAsync(c);
        }, ct);
        return ret;
    }

    /// <summary>
    /// Executes the query, and returns the first column of the first row in the result set returned by the query. Extra columns or rows are ignored.
    /// </summary>
    /// <returns>The first column of the first row in the result set, or an empty reference if the result set is empty.</returns>
    public async Task<T?> ExecuteScalarAsync<T>(SqlQuery query, CancellationToken ct = default)
        where T : struct
    {
        var o = await ExecuteScalarAsync(query, ct);
        // A missing row (null) and a SQL NULL (DBNull) both become null. Otherwise the value is
        // converted, so a long 42 read with T = int yields 42.
        if (o == null || o == DBNull.Value)
        {
            return null;
        }
        return (T)Convert.ChangeType(o, typeof(T));
    }


    public async Task<List<TDecl>> LoadListAsync<T, TDecl>(SqlQuery query, CancellationToken ct = default)
        where T : class, TDecl, new()
    {
        List<TDecl> ret = null;

        await ExecuteDbActionAsync(async (connState, c) =>
        {
            var command = BuildCommandFromQuery(query, connState);

            await using var dr = await command.ExecuteReaderAsync(c);

            ret = new List<TDecl>();

            // Column metadata and the property map are computed once per call and reused for every
            // row.
            var columns = dr.GetReaderColumns();
            var properties = GetPropertyMap<T>();

            while (await dr.ReadAsync(c))
            {
                ret.Add(dr.Load<T>(columns, properties));
            }
        }, ct);

        return ret;
    }

#pragma warning disable AZC0107 // DO NOT call public asynchronous method in synchronous scope.
    public Task<List<T>> LoadListAsync<T>(SqlQuery query, CancellationToken ct = default)
        where T : class, new()
        => LoadListAsync<T, T>(query, ct);
#pragma warning restore AZC0107

    /// <summary>
    /// Lets the caller map rows itself: func is called once per row, with the reader already
    /// positioned on that row.
    /// </summary>
    public async Task<List<T>> LoadListAsync<T>(SqlQuery query, Func<DbDataReader, T> func, CancellationToken ct = default)
        where T : class, new()
    {
        List<T> ret = null;

        await ExecuteDbActionAsync(async (connState, c) =>
        {
            var command = BuildCommandFromQuery(query, connState);

            await using var dr = await command.ExecuteReaderAsync(c);

            ret = new List<T>();

            while (await dr.ReadAsync(c))
            {
                ret.Add(func(dr));
            }
        }, ct);

        return ret;
    }

    public async Task<T> LoadAsync<T>(SqlQuery query, CancellationToken ct = default)
        where T: class, new()
    {
        T ret = null;

        await ExecuteDbActionAsync(async (connState, c) =>
        {
            var command = BuildCommandFromQuery(query, connState);

            await using var dr = await command.ExecuteReaderAsync(c);

            var columns = dr.GetReaderColumns();
            var properties = GetPropertyMap<T>();
            // Reads only the first row and ignores any further rows. An empty result leaves the
            // return value null.
            if (await dr.ReadAsync(c))
            {
                ret = dr.Load<T>(columns, properties);
            }

        }, ct);

        return ret;
    }

    public async Task<T> LoadAsync<T>(SqlQuery query, Func<DbDataReader, T> func, CancellationToken ct = default)
        where T : class, new()
    {
        T ret = null;

        await ExecuteDbActionAsync(async (connState, c) =>
        {
            var command = BuildCommandFromQuery(query, connState);

            await using var dr = await command.ExecuteReaderAsync(c);

            if (await dr.ReadAsync(c))
            {
                ret = func(dr);
            }
        }, ct);

        return ret;
    }

    /// <summary>
    /// Gives the callback the open reader and disposes it only after the callback's task completes,
    /// so all reading has to finish inside the callback.
    /// </summary>
    public async Task<T> ExecuteReaderAsync<T>(SqlQuery query, Func<DbDataReader, CancellationToken, Task<T>> dataReaderAction,
        CommandBehavior commandBehavior = CommandBehavior.Default, CancellationToken ct = default)
    {
        T ret = default;
        await ExecuteDbActionAsync(async (connState, c) =>
        {
            DbDataReader reader = await BuildCommandFromQuery(query, connState).ExecuteReaderAsync(commandBehavior, c);
            await using (reader)
            {
                ret = await dataReaderAction(reader, c);
            }
        }, ct);
        return ret;
    }

    public async Task<Dictionary<string, DbTypeInfo>> GetColumnTypesAsync(SqlQuery query, CancellationToken ct = default)
    {
        Dictionary<string, DbTypeInfo> ret = null;
        await ExecuteDbActionAsync(async (connState, c) =>
        {
            using var dataReader = await BuildCommandFromQuery(query, connState).ExecuteReaderAsync(c);
            ret = dataReader.GetColumnTypes();
        }, ct);

        return ret;
    }

    /// <summary>
    /// Asks for a new unit of work (requiresNew: true) with no options on each call.
    /// </summary>
    protected async Task ExecuteDbActionAsync(Func<DbConnectionData, CancellationToken, Task> doExecute, CancellationToken ct = default)
    {
        var connectionString = _connectionStringResolver.GetConnectionString();

        await _unitOfWorkExecutionStrategy.ExecuteWithUowAsync(async uow =>
        {
            // The connection data comes from the unit of work and is opened before doExecute runs,
            // so the callback can execute commands right away.
            var connectionData = await uow.GetDbConnectionDataAsync(connectionString, ct);
            await connectionData.OpenAsync(ct);
            await doExecute(connectionData, ct);
        }, UnitOfWorkOptionsValues.None, requiresNew: true, ct: ct);
    }

    protected static DbCommand BuildCommandFromQuery(SqlQuery query, DbConnectionData connectionData)
    {
        // The command is bound to the unit of work's transaction, if there is one.
        var command = connectionData.Connection.CreateCommand();
        command.CommandType = CommandType.Text;
        command.CommandText = query.CommandText;
        command.Transaction = connectionData.Transaction;

        foreach (var param in query.CommandParams)
        {
            if (param is SqlQueryParam sqlQueryParam)
            {
                DbParameter dbParameter = null;
                // A custom builder, set through the IEnumerable<KeyValue> overload of
                // AddParameter, produces the whole parameter from the name and values. None of the
                // prefix, null, size, type, precision or scale handling below applies to it.
                if (sqlQueryParam.OnBuildParam != null)
                    dbParameter = sqlQueryParam.OnBuildParam(sqlQueryParam.Name, (IEnumerable<KeyValue>)sqlQueryParam.Value);
                else
                {
                    dbParameter = command.CreateParameter();
                    dbParameter.ParameterName = "@" + sqlQueryParam.Name;

                    // A null value needs an explicit DbType because DBNull carries none. The
                    // explicit DbType wins, otherwise the type comes from the declared CLR type,
                    // so a null string gives DbType.String. For a non-null value, DbType is not
                    // set at this point.
                    if (sqlQueryParam.Value is null)
                    {
                        dbParameter.DbType = sqlQueryParam.DbType ?? SqlDbTypeConverter.GetDbType(sqlQueryParam.Type);
                        dbParameter.Value = DBNull.Value;
                    }
                    else
                    {
                        dbParameter.Value = sqlQueryParam.Value;
                    }

                    // Runs before the explicit DbType below is applied, so the size rule sees the
                    // DbType the parameter has at this point. A later explicit DbType changes the
                    // type but leaves the size set here.
                    SetFixedVariableSizedParameter(dbParameter);

                    if (sqlQueryParam.DbType is not null)
                    {
                        dbParameter.DbType = sqlQueryParam.DbType.Value;
                        if (sqlQueryParam.Precision is not null)
                        {
                            // Precision and scale are applied only when an explicit DbType was
                            // given, and both are cast to byte.
                            dbParameter.Precision = (byte)sqlQueryParam.Precision.Value;
                        }

                        if (sqlQueryParam.Scale is not null)
                        {
                            dbParameter.Scale = (byte)sqlQueryParam.Scale.Value;
                        }
                    }
                }

                command.Parameters.Add(dbParameter);
            }
            else
            {
                // Any entry that is not a SqlQueryParam is added to the command's parameter
                // collection as it is.
                command.Parameters.Add(param);
            }
        }

        return command;
    }

    /// <summary>
    /// Sets a fixed size for string parameters: 8000 for AnsiString and 4000 for String. For
    /// example, a 5000-character String value exceeds 4000 and gets size -1, while a 300-character
    /// one stays at 4000. Other DbTypes keep their size unchanged.
    /// </summary>
    private static void SetFixedVariableSizedParameter(DbParameter dbParameter)
    {
        var fixedVariableSizedParameterDbTypeToSize = new Dictionary<DbType, int>
        {
            { DbType.AnsiString, 8000 },
            { DbType.String, 4000 }
        };

        if (fixedVariableSizedParameterDbTypeToSize.TryGetValue(dbParameter.DbType, out var fixedParamSize))
        {
            dbParameter.Size = fixedParamSize;
            // In our database off the form VARCHAR(MAX), has a size of -1, if there is a column with
            // more than 8000, we need to set its size to -1
            if ((dbParameter.Value as string)?.Length > fixedParamSize)
            {
                dbParameter.Size = -1;
            }
        }
    }

    /// <summary>
    /// Built once per type on first use through GetOrAdd. ToDictionary throws if two public
    /// properties share a name.
    /// </summary>
    protected static Dictionary<string, PropertyInfo> GetPropertyMap<T>()
        => _typePropertyMap.GetOrAdd(typeof(T), _t => _t.GetProperties(BindingFlags.Instance | BindingFlags.Public)
                                                        .ToDictionary(pi => pi.Name, pi => pi));
}
