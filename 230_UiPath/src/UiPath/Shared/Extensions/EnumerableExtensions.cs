/*
 * Splits a sequence lazily into arrays of batchSize items, with the last array holding the
 * remainder; for example, seven items with size three give batches of 3, 3 and 1.
 */
namespace UiPath.Shared.Extensions;

internal static class EnumerableExtensions
{
    public static IEnumerable<IEnumerable<T>> Batch<T>(this IEnumerable<T> enumerable, int batchSize)
    {
        T[] bucket = null;
        int count = 0;

        foreach (var item in enumerable)
        {
            // Each batch gets a fresh array, so batches already handed out are never overwritten;
            // a batchSize of zero or less throws on the first item.
            bucket ??= new T[batchSize];
            bucket[count++] = item;

            if (count == batchSize)
            {
                yield return bucket;
                bucket = null;
                count = 0;
            }
        }

        // return the last portion
        if (bucket != null && count > 0)
        {
            yield return bucket.Take(count).ToArray();
        }
    }
}
