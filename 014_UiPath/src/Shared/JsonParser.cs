using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UiPath.Shared
{
    /// <summary>
    /// The JSON form of what the robot service and its clients exchange. The full form carries
    /// the .NET type of objects whose declared type is not their own (workflow arguments); the
    /// simple form is plain JSON.
    /// </summary>
    public static class JsonParser
    {
        static readonly JsonSerializerSettings s_typed = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Simple
        };

        public static string SerializeObject(object value)
        {
            return JsonConvert.SerializeObject(value, s_typed);
        }

        public static T DeserializeObject<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, s_typed);
        }

        public static T SimpleDeserializeObject<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        /// <summary>
        /// A value read from plain JSON (a number, a string or a JSON object or array) as the
        /// argument type that it stands for.
        /// </summary>
        public static object DeserializeArgument(this object value, Type argumentType)
        {
            var token = value as JToken ?? JToken.FromObject(value);
            return token.ToObject(argumentType);
        }

        /// <summary>The full JSON form as a UTF-8 stream, as the service's StartJob reads it.</summary>
        public static Stream SerializeObjectToStream(this object value)
        {
            return new MemoryStream(Encoding.UTF8.GetBytes(SerializeObject(value)));
        }

        /// <summary>Lets a fire-and-forget task fail quietly: its failure is traced, not thrown.</summary>
        public static Task IgnoreExceptions(this Task task)
        {
            return task.ContinueWith(t => System.Diagnostics.Trace.TraceError(t.Exception.ToString()), TaskContinuationOptions.OnlyOnFaulted);
        }
    }

    /// <summary>Names of the trace sources that the workflows log to.</summary>
    public static class TraceSourceNames
    {
        public const string WorkflowDefault = "Workflow";
        public const string WorkflowUser = "WorkflowUser";
    }
}
