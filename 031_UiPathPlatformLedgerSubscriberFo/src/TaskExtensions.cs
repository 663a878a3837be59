/*
 * Awaits a set of tasks with a timeout, 30 seconds by default.
 */
namespace UiPath.Platform.Ledger.SubscriberForwarders.Sql.RabbitMQ;

public static class TaskExtensions
{
    public static async Task WhenAll(this IEnumerable<Task> tasks, TimeSpan? timeout = null)
    {
        using var cts = new CancellationTokenSource();
        using var delayTask = Task.Delay(timeout ?? TimeSpan.FromSeconds(30), cts.Token);

        var allTask = Task.WhenAll(tasks);
        // On timeout a TimeoutException is thrown while the tasks keep running; otherwise the
        // delay is cancelled and awaiting allTask rethrows any task failure.
        if (await Task.WhenAny(allTask, delayTask) == delayTask)
        {
            throw new TimeoutException();
        }

        cts.Cancel();
        await allTask;
    }
}
