/*
 * Reads a JSON object of fields into a Fields instance, sorting each entry into a table dictionary
 * or a simple dictionary keyed by the entry's property name. Entries named items are read as lists
 * of Item rows, page_size is skipped, and every other entry is read as text. Any failure while
 * reading an entry is rethrown as FieldsDeserializationException tagged with the field's id and
 * type. Writing always throws NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UiPath.DocumentProcessing.Contracts.Taxonomy;
using UiPath.DocumentUnderstanding.ML.DataModels;
using Field = UiPath.DocumentUnderstanding.ML.DataModels.Field;
using Taxonomy = UiPath.DocumentProcessing.Contracts.Taxonomy;

namespace UiPath.DocumentUnderstanding.ML.Converters
{
    [SuppressMessage("ReSharper", "ClassNeverInstantiated.Global", Justification = "Used for serialization")]
    internal class FieldsConverter : JsonConverter
    {
        /// <summary>
        /// Lists the known entries; only items is read as a table, and because the match ignores
        /// case, Items or ITEMS also go to TableFields.
        /// </summary>
        private readonly Taxonomy.Field[] _taxonomyFields = new[]
        {
            new Taxonomy.Field
            {
                FieldId = "items",
                FieldName = "items",
                Type = FieldType.Table
            }
        };

        /// <summary>
        /// Lists the entries to skip; the match uses ==, so it is case-sensitive and only the exact
        /// name page_size is skipped.
        /// </summary>
        private readonly Taxonomy.Field[] _ignoredFields = new[]
        {
            new Taxonomy.Field
            {
                FieldId = "page_size",
                FieldName = "page_size"
            }
        };

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new System.NotSupportedException();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
            JsonSerializer serializer)
        {
            var simpleFieldDict = new Dictionary<string, Field[]>();
            var tableFieldDict = new Dictionary<string, IEnumerable<Item>>();

            // The first Children call yields the object's properties and the second yields their
            // values, so a value under the root property items has the Path items.
            foreach (JToken listItem in JObject.Load(reader).Children().Children())
            {
                if (_ignoredFields.Any(f => f.FieldId == listItem.Path))
                {
                    continue;
                }

                var field = _taxonomyFields.FirstOrDefault(tf => tf.FieldId.Equals(listItem.Path, System.StringComparison.InvariantCultureIgnoreCase));
                // Any other entry becomes a single-valued text field with no FieldId, so a failure
                // on it reports a null FieldId.
                field ??= new Taxonomy.Field { Type = FieldType.Text };

                try
                {
                    if (field.Type == FieldType.Table)
                    {
                        var item = listItem
                            .ToObject<List<Item>>(serializer);
                        tableFieldDict.Add(
                            // parent of items list (buckets) since each item doesn't have the sub 'items'
                            // path has to be unique!!
                            listItem.Parent.Path, item);
                    }
                    else
                    {
                        if (field.IsMultiValue)
                        {
                            // An array of values is tried first; if that throws, the value is read
                            // as a single object and wrapped in a one-element array.
                            Field[] item;
                            try
                            {
                                item = listItem
                                    .ToObject<Field[]>(serializer);
                                simpleFieldDict.Add(listItem.Parent.Path, item);
                            }
                            catch (Exception)
                            {
                                var t = listItem
                                    .ToObject<Field>(serializer);
                                simpleFieldDict.Add(listItem.Parent.Path, new[] { t });
                            }
                        }
                        else
                        {
                            // Wrapped in an array so that every SimpleFields entry has the same
                            // shape as the multi-valued ones.
                            var item = listItem
                                .ToObject<Field>(serializer);
                            simpleFieldDict.Add(listItem.Parent.Path, new[] { item });
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The message is left empty; the field's id, its type and the original
                    // exception carry the detail.
                    throw new Exceptions.FieldsDeserializationException(string.Empty, ex)
                    {
                        FieldId = field.FieldId,
                        FieldType = field.Type.ToString()
                    };
                }

            }

            var fields = new Fields(simpleFieldDict, tableFieldDict);
            return fields;
        }


        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(Fields);
        }
    }
}
