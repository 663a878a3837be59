using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace UiPath.Excel.Activities.Design.Services
{
    /// <summary>
    /// Uses DataContractJsonSerializer, so T must be serializable by data contract rules.
    /// </summary>
    internal class JsonWrapper : IJsonSerializer
    {
        /// <summary>
        /// Serializes any object into a json string
        /// </summary>
        /// <typeparam name="T"> the object type</typeparam>
        /// <param name="obj"> object instance</param>
        /// <returns> serialized json string</returns>
        public string Serialize<T>(T obj)
        {
            using (var stream = new MemoryStream())
            {
                var dataContractJsonSerializer = new DataContractJsonSerializer(typeof(T));
                dataContractJsonSerializer.WriteObject(stream, obj);
                // Rewinds after writing; otherwise the reader would start at the end and return an
                // empty string.
                stream.Seek(0, SeekOrigin.Begin);
                using (var textReader = new StreamReader(stream))
                {
                    return textReader.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// Deserialize a json into an object
        /// </summary>
        /// <typeparam name="T"> the object type</typeparam>
        /// <param name="input"> the json string</param>
        /// <returns> object instance</returns>
        public T Deserialize<T>(string input)
        {
            // Input is encoded as UTF-16, which the serializer detects from the bytes; a null
            // input throws here.
            using (var stream = new MemoryStream(Encoding.Unicode.GetBytes(input)))
            {
                var dataContractJsonSerializer = new DataContractJsonSerializer(typeof(T));
                return (T)dataContractJsonSerializer.ReadObject(stream);
            }
        }
    }
}
