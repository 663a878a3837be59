/*
 * Runs a SqlQuery and shapes what comes back: an affected row count, a scalar, objects loaded from
 * rows, a custom reader callback, or column type info.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Scheduler.Core.DataAccess
{
    public interface ISqlQueryExecutor
    {
        Task<int> ExecuteNonQueryAsync(SqlQuery query, CancellationToken ct = default);

        Task<object> ExecuteScalarAsync(SqlQuery query, CancellationToken ct = default);

        /// <summary>
        /// Restricted to value types; the nullable result type leaves room for no value.
        /// </summary>
        Task<T?> ExecuteScalarAsync<T>(SqlQuery query, CancellationToken ct = default)
            where T : struct;

        /// <summary>
        /// Creates items as T but returns them as TDecl, which T must derive from or implement.
        /// </summary>
        Task<List<TDecl>> LoadListAsync<T, TDecl>(SqlQuery query, CancellationToken ct = default)
            where T : class, TDecl, new();

        Task<List<T>> LoadListAsync<T>(SqlQuery query, CancellationToken ct = default)
            where T : class, new();

        /// <summary>
        /// The callback builds each item from the reader instead of the default loading.
        /// </summary>
        Task<List<T>> LoadListAsync<T>(SqlQuery query, Func<DbDataReader, T> func, CancellationToken ct = default)
            where T : class, new();

        /// <summary>
        /// The concrete type is given at runtime, so this overload carries no new() constraint.
        /// </summary>
        Task<List<T>> LoadListAsync<T>(SqlQuery query, Type instanceType, CancellationToken ct = default);

        Task<T> LoadAsync<T>(SqlQuery query, CancellationToken ct = default)
            where T : class, new();

        Task<T> LoadAsync<T>(SqlQuery query, Func<DbDataReader, T> func, CancellationToken ct = default)
            where T : class, new();

        Task<T> LoadAsync<T>(SqlQuery query, Type instanceType, CancellationToken ct = default);

        /// <summary>
        /// Hands the reader to the async callback, whose result becomes the call's result; the
        /// command behavior defaults to Default.
        /// </summary>
        Task<T> ExecuteReaderAsync<T>(SqlQuery query, Func<DbDataReader, CancellationToken, Task<T>> dataReaderAction, CommandBehavior commandBehavior = CommandBehavior.Default, CancellationToken ct = default);

        Task<IDictionary<string, IDbTypeInfo>> GetColumnTypesAsync(SqlQuery query, CancellationToken ct = default);
    }
}
