/*
 * Runs an async action over a collection in sequential chunks and logs progress as processed/total
 * after each chunk.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace UiPath.ResourceCatalogService.Tools.Core;

public static class CollectionExtensions
{
    public static async Task ExecuteInBatchesAsync<T>(this ICollection<T> source, int batchSize, Func<T[], Task> action, string actionName, ILogger logger, string logPrefix) 
    {
        logger.LogInformation("{} {}: {} to process", logPrefix, actionName, source.Count);
        var count = 0;
        // Chunk leaves the last batch short: 10 items with batchSize 4 give 4, 4 and 2, logged as
        // 4/10, 8/10 and 10/10.
        foreach (var batch in source.Chunk(batchSize))
        {
            await action(batch);
            count += batch.Length;
            logger.LogInformation("{} {}: {}/{}", logPrefix, actionName, count, source.Count);
        }
        logger.LogInformation("{} {}: DONE", logPrefix, actionName);
    }
}
