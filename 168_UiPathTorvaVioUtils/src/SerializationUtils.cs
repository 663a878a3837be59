using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace UiPath.TorvaVio.Utils
{
    /// <summary>
    /// JSON form of the objects that are stored or exchanged: the text form, and the same text
    /// written to a stream as UTF-8.
    /// </summary>
    internal static class SerializationUtils
    {
        public static string SerializeToString(this object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        public static T DeserializeFromString<T>(this string jsonString)
        {
            return JsonConvert.DeserializeObject<T>(jsonString);
        }

        /// <summary>
        /// Reads one object from the stream's UTF-8 JSON; the stream stays open.
        /// </summary>
        public static T Deserialize<T>(this Stream stream)
        {
            using (var reader = new StreamReader(stream, Encoding.UTF8, true, 1024, leaveOpen: true))
            using (var jsonReader = new JsonTextReader(reader))
            {
                return JsonSerializer.CreateDefault().Deserialize<T>(jsonReader);
            }
        }

        /// <summary>
        /// Writes the object at the stream's position; the stream stays open.
        /// </summary>
        public static void Serialize(Stream stream, object obj)
        {
            using (var writer = new StreamWriter(stream, new UTF8Encoding(false), 1024, leaveOpen: true))
            {
                JsonSerializer.CreateDefault().Serialize(writer, obj);
            }
        }

        /// <summary>
        /// The same, indented for a person to read (as in files that are edited by hand).
        /// </summary>
        public static void SerializeIndented(this Stream stream, object obj)
        {
            using (var writer = new StreamWriter(stream, new UTF8Encoding(false), 1024, leaveOpen: true))
            {
                var serializer = JsonSerializer.CreateDefault();
                serializer.Formatting = Formatting.Indented;
                serializer.Serialize(writer, obj);
            }
        }

        /// <summary>
        /// A deep copy made through the JSON form, so the copy shares nothing with the original.
        /// </summary>
        public static T Clone<T>(T obj)
        {
            return obj == null ? default(T) : JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(obj));
        }
    }
}
