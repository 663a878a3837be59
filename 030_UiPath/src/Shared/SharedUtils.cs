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

    internal static class JsonParser
    {
        public static T DeserializeFromBase64<T>(string base64) =>
            JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(Convert.FromBase64String(base64)));
    }

    internal static class ExceptionExtensions
    {
        public static void Trace(this Exception exception) => System.Diagnostics.Trace.TraceError(exception?.ToString());
    }
}

namespace UiPath.Shared.Extensions
{
    internal static class PathExtensions
    {
        /// <summary>True for a rooted Unix path, a drive path or a UNC path, whatever machine reads it.</summary>
        public static bool IsPathAbsolute(this string path) =>
            !string.IsNullOrEmpty(path) && (path[0] == '/' || path[0] == '\\' || (path.Length > 2 && path[1] == ':' && (path[2] == '\\' || path[2] == '/')));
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
