using System.Threading.Tasks;

namespace UiPath.Shared.Threading
{
    public static class TaskExtensions
    {
        /// <summary>
        /// Traces the task's failure, if any, without waiting for it (ExceptionMethods.TraceError
        /// with no label).
        /// </summary>
        public static Task TraceError(this Task task) => ExceptionMethods.TraceError(task);
    }
}
