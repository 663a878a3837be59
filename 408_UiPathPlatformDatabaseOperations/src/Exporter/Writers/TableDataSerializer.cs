/*
 * Serializes a sequence of row dictionaries as a JSON array of objects, one object per dictionary.
 * Each key becomes a property name, and its value is written through
 * JsonTextWriter.WriteValue(object). All steps are queued when enumeration begins, so the input is
 * iterated in full up front. The base then replays the queue and hands out the bytes in chunks.
 */
using System.Text;
using Newtonsoft.Json;
using UiPath.DatabaseOperations.DataMigration;
using UiPath.Platform.DatabaseOperations.DataMigration.Utility;

namespace UiPath.Platform.DatabaseOperations.DataMigration.Exporter.Writers;

public class TableDataSerializer : SequentialJsonSerializer
{
    private readonly IEnumerable<Dictionary<string, object>> _tablesData;

    public TableDataSerializer(IEnumerable<Dictionary<string, object>> tablesData)
        : this(tablesData, DefaultValues.Encoding)
    {
    }

    public TableDataSerializer(IEnumerable<Dictionary<string, object>> tablesData, Encoding encoding)
        : base(encoding)
    {
        _tablesData = tablesData;
    }

    protected override void InitializeWriterActions()
    {
        AddWriterAction(x => x.WriteStartArray());
        // The input is enumerated here, and an empty sequence produces [].
        foreach (var tableData in _tablesData)
        {
            AddWriterAction(x => x.WriteStartObject());
            foreach (var data in tableData)
            {
                // Each lambda captures its own key-value pair, so every pair is written in
                // dictionary order within its object.
                AddWriterAction(x => x.WritePropertyName(data.Key));
                AddWriterAction(x => x.WriteValue(data.Value));
            }

            AddWriterAction(x => x.WriteEndObject());
        }

        AddWriterAction(x => x.WriteEndArray());
    }
}
