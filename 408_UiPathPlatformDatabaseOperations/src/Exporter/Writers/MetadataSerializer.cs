/*
 * Turns an ExportMetadata into JSON by queueing writer steps that the SequentialJsonSerializer
 * base replays, in chunks, when enumerated. The root object holds Version, ExportIdentifier,
 * Checksum and an ExportedData array. Each table entry holds its checksum, schema, name, entity
 * count and two arrays of file entries, and each file entry has a nested storage location and a
 * checksum. Property names come from nameof, so renaming a C# property changes the JSON keys that
 * readers of this file must expect.
 */
using System.Text;
using Newtonsoft.Json;
using UiPath.Platform.DatabaseOperations.DataMigration.Exporter.Metadata;
using UiPath.DatabaseOperations.DataMigration;
using UiPath.Platform.DatabaseOperations.DataMigration.Utility;

namespace UiPath.Platform.DatabaseOperations.DataMigration.Exporter.Writers;

public class MetadataSerializer : SequentialJsonSerializer
{
    private readonly ExportMetadata _exportMetadata;

    public MetadataSerializer(ExportMetadata exportMetadata)
        : this(exportMetadata, DefaultValues.Encoding)
    {
    }

    public MetadataSerializer(ExportMetadata exportMetadata, Encoding encoding)
        : base(encoding)
    {
        _exportMetadata = exportMetadata;
    }

    /// <summary>
    /// The queued lambdas read values only when they run during enumeration, not when they are
    /// queued. So the export checksum is computed at that moment if it is not already cached.
    /// </summary>
    protected override void InitializeWriterActions()
    {
        // Version is written first so it is part of the serialized metadata.
        AddWriterAction(x => x.WriteStartObject());
        AddWriterAction(x => x.WritePropertyName(nameof(ExportMetadata.Version)));
        AddWriterAction(x => x.WriteValue(_exportMetadata.Version));
        AddWriterAction(x => x.WritePropertyName(nameof(ExportMetadata.ExportIdentifier)));
        AddWriterAction(x => x.WriteValue(_exportMetadata.ExportIdentifier));
        AddWriterAction(x => x.WritePropertyName(nameof(ExportMetadata.Checksum)));
        AddWriterAction(x => x.WriteValue(_exportMetadata.Checksum));
        // This opens the ExportedData property and its array but leaves the array open. The
        // WriteEndArray below closes it, so the two calls must stay paired.
        SerializeTablesMetadata(_exportMetadata.ExportedData);
        AddWriterAction(x => x.WriteEndArray());
        AddWriterAction(x => x.WriteEndObject());
    }

    private void SerializeTablesMetadata(IEnumerable<TableMetadata> tablesMetadata)
    {
        AddWriterAction(x => x.WritePropertyName(nameof(ExportMetadata.ExportedData)));
        AddWriterAction(x => x.WriteStartArray());

        // The list itself is walked now, at queue time. Each lambda captures its own per-iteration
        // loop variable, so every queued action writes the table it was created for.
        foreach (var tableMetadata in tablesMetadata)
        {
            AddWriterAction(x => x.WriteStartObject());
            AddWriterAction(x => x.WritePropertyName(nameof(TableMetadata.Checksum)));
            AddWriterAction(x => x.WriteValue(tableMetadata.Checksum));
            AddWriterAction(x => x.WritePropertyName(nameof(TableMetadata.Schema)));
            AddWriterAction(x => x.WriteValue(tableMetadata.Schema));
            AddWriterAction(x => x.WritePropertyName(nameof(TableMetadata.TableName)));
            AddWriterAction(x => x.WriteValue(tableMetadata.TableName));
            AddWriterAction(x => x.WritePropertyName(nameof(TableMetadata.EntitiesCount)));
            AddWriterAction(x => x.WriteValue(tableMetadata.EntitiesCount));
            // Both arrays are always written, and an empty list becomes [].
            SerializeExportFiles(tableMetadata.ExportFiles, nameof(TableMetadata.ExportFiles));
            SerializeExportFiles(tableMetadata.ExternalFiles, nameof(TableMetadata.ExternalFiles));
            AddWriterAction(x => x.WriteEndObject());
        }
    }

    /// <summary>
    /// exportType is used directly as the JSON property name, so callers pass the nameof of the
    /// list being written.
    /// </summary>
    private void SerializeExportFiles(IEnumerable<ExportFile> exportFiles, string exportType)
    {
        AddWriterAction(x => x.WritePropertyName(exportType));
        AddWriterAction(x => x.WriteStartArray());

        foreach (var exportFile in exportFiles)
        {
            AddWriterAction(x => x.WriteStartObject());
            SerializeLocation(exportFile.Location);
            AddWriterAction(x => x.WritePropertyName(nameof(ExportFile.Checksum)));
            AddWriterAction(x => x.WriteValue(exportFile.Checksum));
            AddWriterAction(x => x.WriteEndObject());
        }

        AddWriterAction(x => x.WriteEndArray());
    }

    /// <summary>
    /// Writes Location as an object with Bucket { Name }, ContentPrefix { Levels [...], IsEmpty },
    /// Key and IsRootContainer, in that order. Levels is enumerated here at queue time, while the
    /// other values are read later when the actions run.
    /// </summary>
    private void SerializeLocation(Storage.Client.StorageLocation location)
    {
        AddWriterAction(x => x.WritePropertyName(nameof(ExportFile.Location)));
        AddWriterAction(x => x.WriteStartObject());
        AddWriterAction(x => x.WritePropertyName(nameof(Storage.Client.StorageLocation.Bucket)));
        AddWriterAction(x => x.WriteStartObject());
        AddWriterAction(x => x.WritePropertyName(nameof(Storage.Client.StorageBucket.Name)));
        AddWriterAction(x => x.WriteValue(location.Bucket.Name));
        AddWriterAction(x => x.WriteEndObject());
        AddWriterAction(x => x.WritePropertyName(nameof(Storage.Client.StorageLocation.ContentPrefix)));
        AddWriterAction(x => x.WriteStartObject());
        AddWriterAction(x => x.WritePropertyName(nameof(Storage.Client.StorageContentPrefix.Levels)));
        AddWriterAction(x => x.WriteStartArray());

        foreach (var level in location.ContentPrefix.Levels)
        {
            // For levels "a" and "b" this emits ["a","b"], one queued action per level.
            AddWriterAction(x => x.WriteValue(level));
        }

        AddWriterAction(x => x.WriteEndArray());
        AddWriterAction(x => x.WritePropertyName(nameof(Storage.Client.StorageContentPrefix.IsEmpty)));
        AddWriterAction(x => x.WriteValue(location.ContentPrefix.IsEmpty));
        AddWriterAction(x => x.WriteEndObject());
        AddWriterAction(x => x.WritePropertyName(nameof(Storage.Client.StorageLocation.Key)));
        AddWriterAction(x => x.WriteValue(location.Key));
        AddWriterAction(x => x.WritePropertyName(nameof(Storage.Client.StorageLocation.IsRootContainer)));
        AddWriterAction(x => x.WriteValue(location.IsRootContainer));
        AddWriterAction(x => x.WriteEndObject());
    }
}
