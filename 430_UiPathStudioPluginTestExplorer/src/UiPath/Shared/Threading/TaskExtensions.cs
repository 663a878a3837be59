using System.Threading.Tasks;

namespace UiPath.Shared.Threading;

internal static class TaskExtensions
{
    /// <summary>Waits for the task and returns its result, throwing its own exception on failure.</summary>
    public static T GetResult<T>(this Task<T> task) => task.GetAwaiter().GetResult();
}
