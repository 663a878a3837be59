/*
 * Converts between objects and JSON strings with DataContractJsonSerializer, using an in-memory
 * UTF-8 stream. Both directions write into a MemoryStream and rewind it before reading, because
 * reading starts at the current position and would otherwise find nothing.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace UiPath.Integration.OfficeExtensions.Utils
{
    internal class JsonSerializer : IJsonSerializer
    {
        public T Deserialize<T>(string serializedObject)
        {
            using (Stream stream = new MemoryStream())
            {
                var data = Encoding.UTF8.GetBytes(serializedObject);
                stream.Write(data, 0, data.Length);
                stream.Position = 0;
                // ReadObject maps JSON keys to the DataMember names of T; for example, "text" maps
                // to ToolMessage.Text.
                var deserializer = new DataContractJsonSerializer(typeof(T));
                return (T) deserializer.ReadObject(stream);
            }
        }

        public string Serialize(object targetObject)
        {
            if (targetObject == null)
            {
                throw new ArgumentNullException(nameof(targetObject));
            }

            using (var memoryStream = new MemoryStream())
            using (var reader = new StreamReader(memoryStream))
            {
                // The runtime type, not the declared object type, selects the contract, so a
                // ToolResponse is written using its DataMember names.
                new DataContractJsonSerializer(targetObject.GetType())
                    .WriteObject(memoryStream, targetObject);
                memoryStream.Position = 0;

                return reader.ReadToEnd();
            }
        }
    }
}
