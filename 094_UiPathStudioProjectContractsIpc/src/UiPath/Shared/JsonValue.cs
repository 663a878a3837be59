using System;
using Newtonsoft.Json;

namespace UiPath.Shared
{
    /// <summary>
    /// A value sent between processes as JSON text; the concrete type travels with it, so a value
    /// declared as a base type comes back as the type it was created from.
    /// </summary>
    [Serializable]
    public sealed class JsonValue<T>
    {
        internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto };

        public string Json { get; set; }

        /// <summary>
        /// A wrapper with no JSON unwraps to the default value.
        /// </summary>
        public T Unwrap()
        {
            return Json == null ? default : JsonConvert.DeserializeObject<T>(Json, Settings);
        }
    }

    public static class JsonValueFactory
    {
        public static JsonValue<T> Create<T>(T value)
        {
            return new JsonValue<T> { Json = JsonConvert.SerializeObject(value, typeof(T), JsonValue<T>.Settings) };
        }
    }
}
