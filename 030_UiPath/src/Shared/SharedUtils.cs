using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace UiPath.Shared
{
    internal static class TraceUtils
    {
        /// <summary>Traces go to the agent's log file in the temporary folder, with their time.</summary>
        public static void Initialize()
        {
            Trace.AutoFlush = true;
            Trace.Listeners.Add(new TextWriterTraceListener(Path.Combine(Path.GetTempPath(), "UiPath.RemoteDebugging.Agent.log")) { TraceOutputOptions = TraceOptions.DateTime });
        }
    }

    /// <summary>
    /// Raises an async event: awaits each subscriber in turn; one that throws is traced and the
    /// others still run.
    /// </summary>
    internal static class AsyncEventInvoker
    {
        public static async System.Threading.Tasks.Task SafeInvokeAsync<TArgs>(UiPath.Executor.Debugger.Client.Services.AsyncEventHandler<TArgs> handler, object sender, TArgs args)
        {
            if (handler == null) return;
            foreach (UiPath.Executor.Debugger.Client.Services.AsyncEventHandler<TArgs> subscriber in handler.GetInvocationList())
            {
                try
                {
                    await subscriber(sender, args);
                }
                catch (Exception e)
                {
                    System.Diagnostics.Trace.TraceError(e.ToString());
                }
            }
        }
    }

    internal static class JsonParser
    {
        public static T DeserializeFromBase64<T>(string base64) =>
            JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(Convert.FromBase64String(base64)));
    }

}

namespace UiPath.Shared.Extensions
{
    internal static class PathExtensions
    {
        /// <summary>True for a rooted Unix path, a drive path or a UNC path, whatever machine reads it.</summary>
        public static bool IsPathAbsolute(this string path) =>
            !string.IsNullOrEmpty(path) && (path[0] == '/' || path[0] == '\\' || (path.Length > 2 && path[1] == ':' && (path[2] == '\\' || path[2] == '/')));

        /// <summary>True when path lies beneath basePath (either separator, case ignored); a path is not its own base.</summary>
        public static bool IsPathBaseOf(this string basePath, string path)
        {
            if (string.IsNullOrEmpty(basePath) || path == null)
                return false;
            var root = Unify(basePath).TrimEnd('/') + "/";
            return Unify(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>The part of path below basePath, without a leading separator, in path's own separators.</summary>
        public static string GetPathRelativeTo(this string path, string basePath) =>
            basePath.IsPathBaseOf(path) ? path.Substring(Unify(basePath).TrimEnd('/').Length).TrimStart('/', '\\') : path;

        private static string Unify(string path) => path.Replace('\\', '/');
    }

    internal static class EnumerableExtensions
    {
        /// <summary>Runs the action on each item in turn, each awaited before the next.</summary>
        public static async Task ForEachAsync<T>(this IEnumerable<T> items, Func<T, Task> action)
        {
            foreach (var item in items)
            {
                await action(item);
            }
        }
    }
}

namespace UiPath.Shared.Threading
{
    internal static class TaskExtensions
    {
        /// <summary>Lets a task run on without waiting; its failure is traced.</summary>
        public static void DoNotAwait(this Task task) =>
            task.ContinueWith(t => System.Diagnostics.Trace.TraceError(t.Exception?.ToString()), TaskContinuationOptions.OnlyOnFaulted);
    }
}
