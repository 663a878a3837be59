using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.Common.Repository;

/// <summary>
/// Deletes in batches with a statement that takes @batchSize and skips locked rows: it runs the
/// statement until a round deletes nothing, or until deleteMaximumSkippedCounter rounds have
/// deleted fewer rows than a batch. Returns the rounds run and the rows deleted in all.
/// </summary>
public static class ReadUncommitedPreferredDataService
{
    public static async ValueTask<(int, int)> DeleteEntitiesAsync(
        ISqlCommandExecutor sqlCommandExecutor,
        string deleteSql,
        int batchSize,
        (string name, object value) parameter,
        Func<int, object> trace,
        int deleteMaximumSkippedCounter,
        CancellationToken ct)
    {
        var parameters = new Dictionary<string, object> { ["batchSize"] = batchSize, [parameter.name] = parameter.value };
        int rounds = 0, deleted = 0, skipped = 0;
        while (!ct.IsCancellationRequested)
        {
            var batchDeleted = await sqlCommandExecutor.ExecuteNonQuery(deleteSql, parameters, ct);
            rounds++;
            deleted += batchDeleted;
            Trace.WriteLine(trace?.Invoke(batchDeleted));
            if (batchDeleted <= 0 || (batchDeleted < batchSize && ++skipped >= deleteMaximumSkippedCounter))
            {
                break;
            }
        }

        return (rounds, deleted);
    }
}
