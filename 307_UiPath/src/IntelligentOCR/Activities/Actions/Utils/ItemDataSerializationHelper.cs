/*
 * Converts action data to and from one JSON string stored under the ItemData entry of a
 * SerializationInfo, letting ISerializable classes reuse Json.NET for their payload.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UiPath.IntelligentOCR.Activities.Actions.Utils
{
    internal static class ItemDataSerializationHelper
    {
        /// <summary>
        /// IgnoreSerializableInterface makes Json.NET use the public-property contract even for
        /// ISerializable types. Without it, serializing a type whose GetObjectData calls back into
        /// this helper would recurse.
        /// </summary>
        static readonly JsonSerializerSettings s_jsonSerializerSettings = new JsonSerializerSettings
        {
            ContractResolver = new DefaultContractResolver { IgnoreSerializableInterface = true }
        };

        // serialization and deserialization methods
        private const string SerializationItemData = "ItemData";

        public static void Serialize<TDto>(TDto dto, SerializationInfo info) where TDto : class, new()
        {
            // A null dto adds no entry, and Deserialize later reports that as null.
            if (dto == null)
                return;

            var serializedInfo = InternalSerialize(dto);

            info.AddValue(SerializationItemData, serializedInfo, typeof(string));
        }

        public static TDto Deserialize<TDto>(SerializationInfo info) where TDto : class, new()
        {
            var infoEnumerator = info.GetEnumerator();
            while (infoEnumerator.MoveNext())
            {
                // get the SerializationEntry
                var currentEntry = infoEnumerator.Current;
                // Null values are read as empty and skipped like blank ones. The first non-blank
                // ItemData entry is parsed and returned, other names are ignored, and null is
                // returned when nothing matches.
                var value = (currentEntry.Value ?? string.Empty).ToString();
                if(string.IsNullOrWhiteSpace(value))
                    continue;

                // we only support one currentEntry for the moment
                if (currentEntry.Name != SerializationItemData)
                    continue;

                return InternalDeserialize<TDto>(value);
            }
            return null;
        }

        static string InternalSerialize(object o)
        {
            return JsonConvert.SerializeObject(o, Formatting.None, s_jsonSerializerSettings);
        }

        static T InternalDeserialize<T>(string serialized)
        {
            return JsonConvert.DeserializeObject<T>(serialized, s_jsonSerializerSettings);
        }
    }
}
