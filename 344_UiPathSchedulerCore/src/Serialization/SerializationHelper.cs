using System;
using Newtonsoft.Json;

namespace UiPath.Scheduler.Core.Serialization
{
    /// <summary>
    /// JSON form of task arguments, options, configurations and results as they are stored.
    /// </summary>
    public static class SerializationHelper
    {
        public static string Serialize(object value) => JsonConvert.SerializeObject(value);

        /// <summary>
        /// A null or blank string gives the type's default value.
        /// </summary>
        public static T Deserialize<T>(string value) =>
            string.IsNullOrWhiteSpace(value) ? default : JsonConvert.DeserializeObject<T>(value);

        public static object Deserialize(string value, Type type) =>
            string.IsNullOrWhiteSpace(value) ? null : JsonConvert.DeserializeObject(value, type);
    }
}
