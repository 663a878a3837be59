using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Orchestrator.Core.Extensions.Queryable
{
    /// <summary>
    /// Runs a query asynchronously where its provider enumerates asynchronously (a database
    /// query), and in place otherwise (a query over objects in memory).
    /// </summary>
    public static class AsyncQueryableExtensions
    {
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
