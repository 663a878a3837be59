/*
 * LINQ-style helpers for null-tolerant enumeration, batching, keyed set difference, in-place list
 * edits and paging. Where the target is a concrete List<T>, the helpers call the list's own
 * methods; otherwise they loop item by item. Batch and Except are lazy, so their work runs only
 * when the result is enumerated.
 */
#nullable enable
namespace UiPath.Solutions.Core.Extensions;

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

public static class CollectionExtensions
{
    public static IEnumerable<T> EmptyIfNull<T>(this IEnumerable<T>? collection)
    {
        if (collection == null)
        {
            return [];
        }
        return collection;
    }

    public static bool IsNullOrEmpty<T>(this IEnumerable<T>? collection)
    {
        return collection == null || !collection.Any();
    }

    /// <summary>
    /// Full batches are yielded as the array itself, and the final partial batch as a Take over its
    /// array. For example, 5 items with size 2 yield [a,b], [c,d], then [e]. A size of zero or less
    /// throws once the first item arrives.
    /// </summary>
    public static IEnumerable<IEnumerable<TSource>> Batch<TSource>(this IEnumerable<TSource> source, int batchSize)
    {
        TSource[]? bucket = null;
        var bucketCount = 0;

        foreach (var item in source)
        {
            if (bucket == null)
                bucket = new TSource[batchSize];

            bucket[bucketCount++] = item;

            if (bucketCount != batchSize)
                continue;

            yield return bucket;

            // A fresh array is allocated for each batch, so batches already yielded are not
            // overwritten.
            bucket = null;
            bucketCount = 0;
        }

        // Return the last bucket with all remaining elements
        if (bucket != null && bucketCount > 0)
            yield return bucket.Take(bucketCount);
    }

    public static IEnumerable<TSource> Except<TSource, TProperty>(
        this IEnumerable<TSource> first,
        IEnumerable<TSource> second,
        Func<TSource, TProperty> propertySelector)
    {
        // Compares every pair, so the cost grows with the product of both sizes, and second is
        // re-enumerated for each element of first.
        return first.Where(x => !second.Any(y => Equals(propertySelector(x), propertySelector(y))));
    }
    
    [System.Diagnostics.DebuggerStepThrough]
    public static void ForEach<T>(this IEnumerable<T> list, Action<T> action)
    {
        ArgumentNullException.ThrowIfNull(list);
        ArgumentNullException.ThrowIfNull(action);

        if (list is List<T> typedList)
        {
            typedList.ForEach(action);
        }
        else
        {
            foreach (var item in list)
            {
                action(item);
            }
        }
    }

    public static void RemoveAll<T>(this IList<T> list, Func<T, bool> predicate)
    {
        // Walks backwards so that removing an item doesn't shift the indexes still to be visited.
        for (var i = list.Count - 1; i >= 0; i--)
        {
            if (predicate(list[i]))
            {
                list.RemoveAt(i);
            }
        }
    }

    public static void AddRange<T>(this IList<T> list, IEnumerable<T> items)
    {
        ArgumentNullException.ThrowIfNull(list);
        ArgumentNullException.ThrowIfNull(items);

        if (list is List<T> typedList)
        {
            typedList.AddRange(items);
        }
        else
        {
            foreach (var item in items)
            {
                list.Add(item);
            }
        }
    }

    public static void AddRange<T>(this HashSet<T> set, IEnumerable<T> items)
    {
        ArgumentNullException.ThrowIfNull(set);
        ArgumentNullException.ThrowIfNull(items);

        foreach (var item in items)
            set.Add(item);
    }

    /// <summary>
    /// Copies the list into an array one element longer and puts value last. For example, [1,2]
    /// with 3 gives [1,2,3], and the input list is unchanged.
    /// </summary>
    public static T[] ConcatToNewArray<T>(
        this IList<T> list,
        T value)
    {
            var result = new T[list.Count + 1];
            list.CopyTo(result, 0);
            result[^1] = value;
            return result;
        }

    /// <summary>
    /// Inverts a value-to-keys map, so {A: [x, y]} becomes {x: A, y: A}. A key listed under two
    /// values makes ToDictionary throw on the duplicate.
    /// </summary>
    public static Dictionary<TKey, TValue> ReverseDictionary<TKey, TValue>(
        this Dictionary<TValue, List<TKey>> input)
    {
        return input.SelectMany(kv => kv.Value.Select(ws => (Key: ws, Value: kv.Key))).ToDictionary(kv => kv.Key,
            kv => kv.Value);
    }
    
    /// <summary>
    /// Null or empty input gives a new empty list. Sorting happens before skip and take, and
    /// OrderBy is stable, so tied items keep their input order.
    /// </summary>
    public static List<T> ApplyPagination<T>(this IList<T>? resources,
        Func<T, object> orderBySelector,
        int skip, int take)
    {
        if (resources is null || resources.Count == 0)
            return [];

        return resources
            .OrderBy(orderBySelector)
            .Skip(skip)
            .Take(take)
            .ToList();
    }

   
}
