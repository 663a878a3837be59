/*
 * Turns one JSON row object into an Item whose dictionary maps each property name to an ItemData
 * parsed from its value; ItemData is aliased as Field here. An entry that fails to parse is
 * skipped without error, so the Item holds only the cells that converted. Writing throws
 * NotSupportedException, and CanConvert accepts only Item.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UiPath.DocumentUnderstanding.ML.DataModels;
using Field = UiPath.DocumentUnderstanding.ML.DataModels.ItemData;

namespace UiPath.DocumentUnderstanding.ML.Converters
{
    [SuppressMessage("ReSharper", "ClassNeverInstantiated.Global", Justification = "Used for serialization")]
    internal class ItemConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new System.NotSupportedException();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
            JsonSerializer serializer)
        {
            var fieldsDict = new Dictionary<string, ItemData>();

            foreach (JToken listItem in JObject.Load(reader).Children().Children())
            {
                try
                {
                    var item = listItem
                        .ToObject<Field>(serializer);
                    // Parent.Path is the property's name, so a cell under the property total is
                    // stored under the key total.
                    fieldsDict.Add(listItem.Parent.Path, item);
                }
                catch (Exception)
                {
                }
            }

            var fields = new Item(fieldsDict);
            return fields;
        }


        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(Item);
        }
    }
}
