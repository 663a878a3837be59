using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Orchestrator.Core.Extensions.Queryable
{
    /// <summary>
    /// Asynchronous query operators over any query provider: a source that can be enumerated
    /// asynchronously (such as an EF Core query) is read that way, any other source in place.
    /// </summary>
    public static class AsyncQueryableExtensions
    {
        public static async Task<Dictionary<TKey, T>> ToDictionaryAsync<T, TKey>(this IQueryable<T> source, Func<T, TKey> keySelector, CancellationToken token = default)
            => (await source.ToListAsync(token).ConfigureAwait(false)).ToDictionary(keySelector);

        public static async Task<Dictionary<TKey, TValue>> ToDictionaryAsync<T, TKey, TValue>(this IQueryable<T> source, Func<T, TKey> keySelector, Func<T, TValue> valueSelector, CancellationToken token = default)
            => (await source.ToListAsync(token).ConfigureAwait(false)).ToDictionary(keySelector, valueSelector);

        public static async Task<T> FirstOrDefaultAsync<T>(this IQueryable<T> source, Expression<Func<T, bool>> predicate, CancellationToken token)
            => (await System.Linq.Queryable.Take(System.Linq.Queryable.Where(source, predicate), 1).ToListAsync(token).ConfigureAwait(false)).FirstOrDefault();

        /// <summary>
        /// The one element, or default when there is none; throws when there are more.
        /// </summary>
        public static async Task<T> SingleOrDefaultAsync<T>(this IQueryable<T> source, CancellationToken token = default)
            => (await System.Linq.Queryable.Take(source, 2).ToListAsync(token).ConfigureAwait(false)).SingleOrDefault();

        public static async Task<T> FirstOrDefaultAsync<T>(this IQueryable<T> source, Expression<Func<T, bool>> predicate)
        {
            var query = System.Linq.Queryable.Take(System.Linq.Queryable.Where(source, predicate), 1);
            if (query is IAsyncEnumerable<T> asyncQuery)
            {
                await foreach (var item in asyncQuery)
                {
                    return item;
                }

                return default;
            }

            return query.FirstOrDefault();
        }

        public static async Task<T> MaxAsync<T>(this IQueryable<T> source)
        {
            if (source is IAsyncEnumerable<T> asyncQuery)
            {
                var items = new List<T>();
                await foreach (var item in asyncQuery)
                {
                    items.Add(item);
                }

                return items.Max();
            }

            return source.Max();
        }

        public static async Task<List<T>> ToListAsync<T>(this IQueryable<T> source, CancellationToken token = default)
        {
            token.ThrowIfCancellationRequested();

            if (source is IAsyncEnumerable<T> asyncSource)
            {
                var list = new List<T>();
                await foreach (var item in asyncSource.WithCancellation(token).ConfigureAwait(false))
                {
                    list.Add(item);
                }

                return list;
            }

            return source.ToList();
        }

        public static async Task<T[]> ToArrayAsync<T>(this IQueryable<T> source, CancellationToken token = default)
            => (await source.ToListAsync(token).ConfigureAwait(false)).ToArray();

        public static async Task<T> FirstOrDefaultAsync<T>(this IQueryable<T> source, CancellationToken token = default)
            => (await source.Take(1).ToListAsync(token).ConfigureAwait(false)).FirstOrDefault();

        public static async Task<bool> AnyAsync<T>(this IQueryable<T> source, CancellationToken token = default)
            => (await source.Select(x => 1).Take(1).ToListAsync(token).ConfigureAwait(false)).Count > 0;

        public static Task<int> CountAsync<T>(this IQueryable<T> source, CancellationToken token = default)
        {
            token.ThrowIfCancellationRequested();
            return Task.FromResult(source.Count());
        }
    }
}
