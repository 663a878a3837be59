/*
 * Describes the regex settings for a field and reads them from JSON. Both configuration classes
 * route deserialization through FieldExpressionConfigurationConverter, which builds a
 * TableFieldExpressionConfiguration when the JSON has a ColumnConfigurations key and a plain
 * FieldExpressionConfiguration otherwise. For a table, RegexExtractorCore uses Expression to
 * select table regions, RowConfiguration to split them into rows, and each column configuration to
 * extract one cell per row. The converter does not handle writing.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Text.RegularExpressions;

namespace UiPath.IntelligentOCR.Activities.DataExtraction.Regex.Configuration
{
    [JsonConverter(typeof(FieldExpressionConfigurationConverter))]
    internal class FieldExpressionConfiguration
    {
        public string FieldId { get; set; }

        public string Expression { get; set; }

        public RegexOptions Options { get; set; }

        public string Model { get; set; }
    }

    [JsonConverter(typeof(FieldExpressionConfigurationConverter))]
    internal class TableFieldExpressionConfiguration : FieldExpressionConfiguration
    {
        public ExpressionConfiguration RowConfiguration { get; set; }

        /// <summary>
        /// Getter-only and pre-created, so the converter fills it with AddRange instead of
        /// assigning it.
        /// </summary>
        public System.Collections.Generic.List<FieldExpressionConfiguration> ColumnConfigurations { get; } = new System.Collections.Generic.List<FieldExpressionConfiguration>();
    }

    class FieldExpressionConfigurationConverter : JsonConverter<FieldExpressionConfiguration>
    {
        /// <summary>
        /// With CanWrite false the serializer does not call WriteJson when writing, so the throwing
        /// body is not reached.
        /// </summary>
        public override bool CanWrite => false;

        public override void WriteJson(JsonWriter writer, FieldExpressionConfiguration value, JsonSerializer serializer)
        {
            throw new NotImplementedException();
        }

        public override FieldExpressionConfiguration ReadJson(JsonReader reader, Type objectType, FieldExpressionConfiguration existingValue,
                                                        bool hasExistingValue, JsonSerializer serializer)
        {
            JObject obj = JObject.Load(reader);

            // Keys are matched ignoring case. FieldId, Expression, Model and Options must each be
            // present: GetValue returns null for a missing key, and the ToObject call on it then
            // fails.
            var fieldId = obj.GetValue(nameof(FieldExpressionConfiguration.FieldId), StringComparison.InvariantCultureIgnoreCase).ToObject<string>();
            var expression = obj.GetValue(nameof(FieldExpressionConfiguration.Expression), StringComparison.InvariantCultureIgnoreCase).ToObject<string>();
            var model = obj.GetValue(nameof(FieldExpressionConfiguration.Model), StringComparison.InvariantCultureIgnoreCase).ToObject<string>();
            var options = obj.GetValue(nameof(FieldExpressionConfiguration.Options), StringComparison.InvariantCultureIgnoreCase).ToObject<RegexOptions>();
            var rowConfiguration = obj.TryGetValue(nameof(TableFieldExpressionConfiguration.RowConfiguration), StringComparison.InvariantCultureIgnoreCase,
                                                   out var expressionRow)
                ? expressionRow.ToObject<ExpressionConfiguration>()
                : null;
            // Columns are read as the base type, so each element goes through this converter again
            // and may itself carry column configurations.
            var columnConfiguration = obj.TryGetValue(nameof(TableFieldExpressionConfiguration.ColumnConfigurations), StringComparison.InvariantCultureIgnoreCase,
                                                      out var expressionCols)
                ? expressionCols.ToObject<FieldExpressionConfiguration[]>()
                : null;

            // A missing ColumnConfigurations key, or one whose value is JSON null, yields a plain
            // field, and RowConfiguration is then ignored.
            if (columnConfiguration == null)
            {
                return new FieldExpressionConfiguration
                {
                    FieldId = fieldId,
                    Expression = expression,
                    Options = options,
                    Model = model
                };
            }
            var tableExpressionConfiguration = new TableFieldExpressionConfiguration
            {
                FieldId = fieldId,
                Expression = expression,
                Options = options,
                Model = model,
                RowConfiguration = rowConfiguration
            };
            // An empty ColumnConfigurations array still produces a table configuration, just with
            // no columns.
            tableExpressionConfiguration.ColumnConfigurations.AddRange(columnConfiguration);
            return tableExpressionConfiguration;
        }
    }
}
