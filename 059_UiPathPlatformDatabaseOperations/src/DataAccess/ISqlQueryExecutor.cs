/*
 * Declares the asynchronous query surface: non-query, scalar, list and single-row loads, raw
 * reader access and column type discovery, each driven by a SqlQuery and an optional cancellation
 * token. Row loads either build T through its parameterless constructor or use a caller-supplied
 * function that maps a DbDataReader to T.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Platform.DatabaseOperations.Core.DataAccess
{
    public interface ISqlQueryExecutor
    {
        Task<int> ExecuteNonQueryAsync(
            SqlQuery query, 
            CancellationToken ct = default);
        
        Task<object?> ExecuteScalarAsync(
            SqlQuery query, 
            CancellationToken ct = default);

        /// <summary>
        /// T is constrained to a struct, so T? here is Nullable&lt;T&gt; and the result can be
        /// null.
        /// </summary>
        Task<T?> ExecuteScalarAsync<T>(
            SqlQuery query, 
            CancellationToken ct = default)
            where T : struct;

        /// <summary>
        /// T is the concrete type built through new(), while the list is typed as TDecl, which T
        /// must derive from or implement.
        /// </summary>
        Task<List<TDecl>> LoadListAsync<T, TDecl>(
            SqlQuery query, 
            CancellationToken ct = default)
            where T : class, TDecl, new();
        
        Task<List<T>> LoadListAsync<T>(SqlQuery query, 
            CancellationToken ct = default)
            where T : class, new();
        
        Task<List<T>> LoadListAsync<T>(
            SqlQuery query, 
            Func<DbDataReader, T> func,
            CancellationToken ct = default)
            where T : class, new();
        
        Task<T?> LoadAsync<T>(
            SqlQuery query, 
            CancellationToken ct = default)
            where T : class, new();
        
        Task<T?> LoadAsync<T>(
            SqlQuery query, 
            Func<DbDataReader, T> func,
            CancellationToken ct = default)
            where T : class, new();

        /// <summary>
        /// The reader callback receives the cancellation token and produces the result;
        /// commandBehavior lets callers ask for reader modes such as SequentialAccess.
        /// </summary>
        Task<T?> ExecuteReaderAsync<T>(
            SqlQuery query,
            Func<DbDataReader, CancellationToken, Task<T>> dataReaderAction,
            CommandBehavior commandBehavior = CommandBehavior.Default,
            CancellationToken ct = default);

        Task<Dictionary<string, DbTypeInfo>> GetColumnTypesAsync(
            SqlQuery query,
            CancellationToken ct = default);
    }
}
