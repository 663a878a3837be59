/*
 * One table row holding cell names mapped to ItemData; ItemConverter reads the row and passes the
 * finished dictionary to the constructor.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UiPath.DocumentUnderstanding.ML.Converters;

namespace UiPath.DocumentUnderstanding.ML.DataModels
{
    [JsonObject(MemberSerialization.OptIn)]
    [JsonConverter(typeof(ItemConverter))]
    internal class Item
    {
        public Item(Dictionary<string, ItemData> fields)
        {
            Fields = fields;
        }

        public Dictionary<string, ItemData> Fields { get; }
    }
}
