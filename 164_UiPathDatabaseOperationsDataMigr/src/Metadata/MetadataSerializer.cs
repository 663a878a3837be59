/*
 * Builds the export metadata JSON as an ordered, lazily generated sequence of async writer steps
 * rather than writing it directly. The caller enumerates the serializer and must invoke and await
 * each step in turn against one JsonTextWriter, because every step writes one token and only the
 * full sequence yields balanced JSON. GenerateWriterActions writes the root object and pulls in
 * SerializeTablesMetadata, which calls SerializeExportFiles for each table, which calls
 * SerializeLocation for each file. Property values are read from the captured metadata when a step
 * runs, not when it is yielded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace UiPath.DatabaseOperations.DataMigration.Metadata
{
    /// <summary>
    /// Each enumeration yields a fresh sequence of steps, so enumerating twice writes the whole
    /// document twice.
    /// </summary>
    public class MetadataSerializer : IEnumerable<Func<JsonTextWriter, CancellationToken, Task>>
    {
        /// <summary>
        /// Read by the root steps at invocation time, so changing its properties between
        /// enumeration and invocation changes the output.
        /// </summary>
        private readonly ExportMetadata _exportMetadata;
        public MetadataSerializer(ExportMetadata exportMetadata)
        {
            _exportMetadata = exportMetadata;
        }

        /// <summary>
        /// Restarts the iterator on every call, so no state is shared between separate
        /// enumerations.
        /// </summary>
        public IEnumerator<Func<JsonTextWriter, CancellationToken, Task>> GetEnumerator() => GenerateWriterActions().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>
        /// Emits the root object: Identifier, Checksum and Version, then the ExportedData array.
        /// The property name and the opening bracket of that array come from
        /// SerializeTablesMetadata, while the closing bracket is written here.
        /// </summary>
        private IEnumerable<Func<JsonTextWriter, CancellationToken, Task>> GenerateWriterActions()
        {
            // { "Identifier": "0093ad4ab8454def8357331a902e86dc", "Checksum": "d41d8cd98f00b204e9800998ecf8427e", "Version": "1.0", "ExportedData": [ ...
            yield return (JsonTextWriter writer, CancellationToken ct) => writer.WriteStartObjectAsync(ct);
            yield return (JsonTextWriter writer, CancellationToken ct) => writer.WritePropertyNameAsync(nameof(ExportMetadata.Identifier), ct);
            yield return (JsonTextWriter writer, CancellationToken ct) => writer.WriteValueAsync(_exportMetadata.Identifier, ct);
            yield return (JsonTextWriter writer, CancellationToken ct) => writer.WritePropertyNameAsync(nameof(ExportMetadata.Checksum), ct);
            yield return (JsonTextWriter writer, CancellationToken ct) => writer.WriteValueAsync(_exportMetadata.Checksum, ct);
            yield return (JsonTextWriter writer, CancellationToken ct) => writer.WritePropertyNameAsync(nameof(ExportMetadata.Version), ct);
            yield return (JsonTextWriter writer, CancellationToken ct) => writer.WriteValueAsync(_exportMetadata.Version, ct);

            foreach (var action in SerializeTablesMetadata(_exportMetadata.ExportedData))
            {
                yield return action;
            }

            // Closes the ExportedData array opened in SerializeTablesMetadata; dropping or moving
            // either side leaves the writer's token state unbalanced.
            yield return (JsonTextWriter writer, CancellationToken ct) => writer.WriteEndArrayAsync(ct);
            yield return (JsonTextWriter writer, CancellationToken ct) => writer.WriteEndObjectAsync(ct);
        }

        /// <summary>
        /// A table with no export or external files takes 16 steps: one start, four name/value
        /// pairs (8), two empty arrays of three steps each (6) and one end.
        /// </summary>
        private IEnumerable<Func<JsonTextWriter, CancellationToken, Task>> SerializeTablesMetadata(IEnumerable<ExportTableMetadata> tablesMetadata)
        {
            yield return (JsonTextWriter writer, CancellationToken ct) => writer.WritePropertyNameAsync(nameof(ExportMetadata.ExportedData), ct);
            yield return (JsonTextWriter writer, CancellationToken ct) => writer.WriteStartArrayAsync(ct);
            // { "Checksum": "9b153e588f62b87ef5936626f7eba0b6", "Schema": "dbo", "TableName": "database2SyncOperation2", "EntitiesCount": 100, "ExportFiles": [ {
            foreach (var tableMetadata in tablesMetadata)
            {
                // The loop variable is scoped to each iteration, so every lambda reads its own
                // table's values.
                yield return (JsonTextWriter writer, CancellationToken ct) => writer.WriteStartObjectAsync(ct);
                yield return (JsonTextWriter writer, CancellationToken ct) => writer.WritePropertyNameAsync(nameof(ExportTableMetadata.Checksum), ct);
                yield return (JsonTextWriter writer, CancellationToken ct) => writer.WriteValueAsync(tableMetadata.Checksum, ct);
                yield return (JsonTextWriter writer, CancellationToken ct) => writer.WritePropertyNameAsync(nameof(ExportTableMetadata.Schema), ct);
                yield return (JsonTextWriter writer, CancellationToken ct) => writer.WriteValueAsync(tableMetadata.Schema, ct);
                yield return (JsonTextWriter writer, CancellationToken ct) => writer.WritePropertyNameAsync(nameof(ExportTableMetadata.TableName), ct);
                yield return (JsonTextWriter writer, CancellationToken ct) => writer.WriteValueAsync(tableMetadata.TableName, ct);
                yield return (JsonTextWriter writer, CancellationToken ct) => writer.WritePropertyNameAsync(nameof(ExportTableMetadata.EntitiesCount), ct);
                yield return (JsonTextWriter writer, CancellationToken ct) => writer.WriteValueAsync(tableMetadata.EntitiesCount, ct);

                // { "Location": { "Bucket": { "Name": "my-test-bucket" }, "ContentPrefix": { "Levels": [ "folder", "data", "table.csv" ], "IsEmpty": false }, "Key": "folder/data/table.csv", "IsRootContainer": false }, "Identifier": "0093ad4ab8454def8357331a902e86dc", "Checksum": "d41d8cd98f00b204e9800998ecf8427e" } ] , "ExternalFiles": [] }, {
                foreach (var action in SerializeExportFiles(tableMetadata.ExportFiles, nameof(ExportTableMetadata.ExportFiles)))
                {
                    yield return action;
                }

                // Uses the same helper as ExportFiles with only the property name changed, so both
                // arrays have the same element shape; ExportFiles is always written first.
                foreach (var action in SerializeExportFiles(tableMetadata.ExternalFiles, nameof(ExportTableMetadata.ExternalFiles)))
                {
                    yield return action;
                }

                // Closes the table object only after both file arrays, so the arrays stay inside
                // it.
                yield return (JsonTextWriter writer, CancellationToken ct) => writer.WriteEndObjectAsync(ct);

            }
        }

        /// <summary>
        /// exportType is written as the property name. An empty collection still produces the name
        /// followed by an empty array.
        /// </summary>
        private IEnumerable<Func<JsonTextWriter, CancellationToken, Task>> SerializeExportFiles(IEnumerable<ExportFile> exportFiles, string exportType)
        {
            yield return (JsonTextWriter writer, CancellationToken ct) => writer.WritePropertyNameAsync(exportType, ct);
            yield return (JsonTextWriter writer, CancellationToken ct) => writer.WriteStartArrayAsync(ct);
            foreach (var exportFile in exportFiles)
            {
                yield return (JsonTextWriter writer, CancellationToken ct) => writer.WriteStartObjectAsync(ct);
                // Location is the first property of each file object, followed by Identifier and
                // Checksum.
                foreach (var action in SerializeLocation(exportFile.Location))
                {
                    yield return action;
                }
                yield return (JsonTextWriter writer, CancellationToken ct) => writer.WritePropertyNameAsync(nameof(ExportFile.Identifier), ct);
                yield return (JsonTextWriter writer, CancellationToken ct) => writer.WriteValueAsync(exportFile.Identifier, ct);
                yield return (JsonTextWriter writer, CancellationToken ct) => writer.WritePropertyNameAsync(nameof(ExportFile.Checksum), ct);
                yield return (JsonTextWriter writer, CancellationToken ct) => writer.WriteValueAsync(exportFile.Checksum, ct);
                yield return (JsonTextWriter writer, CancellationToken ct) => writer.WriteEndObjectAsync(ct);
            }
            // Closes the array even when no files were written.
            yield return (JsonTextWriter writer, CancellationToken ct) => writer.WriteEndArrayAsync(ct);
        }

        /// <summary>
        /// Produces 20 + n steps for n levels; with three levels, 7 for the bucket part, 4 to open
        /// ContentPrefix and its array, 3 level values, 4 to close the array, write IsEmpty and
        /// close ContentPrefix, 4 for Key and IsRootContainer, and 1 to close Location, giving 23.
        /// </summary>
        private IEnumerable<Func<JsonTextWriter, CancellationToken, Task>> SerializeLocation(UiPath.Storage.Client.StorageLocation location)
        {
            yield return (JsonTextWriter writer, CancellationToken ct) => writer.WritePropertyNameAsync(nameof(ExportFile.Location), ct);
            // { "Location": { "Bucket": { "Name": "my-test-bucket" }, "ContentPrefix": { "Levels": [ "folder", "data", "table.csv" ], "IsEmpty": false }, "Key": "folder/data/table.csv", "IsRootContainer": false }, ...
            yield return (JsonTextWriter writer, CancellationToken ct) => writer.WriteStartObjectAsync(ct);
            // nameof yields only the last member, so nameof(location.Bucket.Name) writes "Name";
            // the outer "Bucket" and "Levels" names are string literals.
            yield return (JsonTextWriter writer, CancellationToken ct) => writer.WritePropertyNameAsync("Bucket", ct);
            yield return (JsonTextWriter writer, CancellationToken ct) => writer.WriteStartObjectAsync(ct);
            yield return (JsonTextWriter writer, CancellationToken ct) => writer.WritePropertyNameAsync(nameof(location.Bucket.Name), ct);
            yield return (JsonTextWriter writer, CancellationToken ct) => writer.WriteValueAsync(location.Bucket.Name, ct);
            yield return (JsonTextWriter writer, CancellationToken ct) => writer.WriteEndObjectAsync(ct);
            yield return (JsonTextWriter writer, CancellationToken ct) => writer.WritePropertyNameAsync(nameof(location.ContentPrefix), ct);
            yield return (JsonTextWriter writer, CancellationToken ct) => writer.WriteStartObjectAsync(ct);
            yield return (JsonTextWriter writer, CancellationToken ct) => writer.WritePropertyNameAsync("Levels", ct);
            yield return (JsonTextWriter writer, CancellationToken ct) => writer.WriteStartArrayAsync(ct);
            // Levels is enumerated while the steps are being generated, but each level value is
            // written only when its step runs.
            foreach (var level in location.ContentPrefix.Levels)
            {
                yield return (JsonTextWriter writer, CancellationToken ct) => writer.WriteValueAsync(level, ct);
            }

            yield return (JsonTextWriter writer, CancellationToken ct) => writer.WriteEndArrayAsync(ct);
            yield return (JsonTextWriter writer, CancellationToken ct) => writer.WritePropertyNameAsync(nameof(location.ContentPrefix.IsEmpty), ct);
            yield return (JsonTextWriter writer, CancellationToken ct) => writer.WriteValueAsync(location.ContentPrefix.IsEmpty, ct);
            yield return (JsonTextWriter writer, CancellationToken ct) => writer.WriteEndObjectAsync(ct);
            yield return (JsonTextWriter writer, CancellationToken ct) => writer.WritePropertyNameAsync(nameof(location.Key), ct);
            yield return (JsonTextWriter writer, CancellationToken ct) => writer.WriteValueAsync(location.Key, ct);
            yield return (JsonTextWriter writer, CancellationToken ct) => writer.WritePropertyNameAsync(nameof(location.IsRootContainer), ct);
            yield return (JsonTextWriter writer, CancellationToken ct) => writer.WriteValueAsync(location.IsRootContainer, ct);
            // Closes the Location object opened after the Location property name.
            yield return (JsonTextWriter writer, CancellationToken ct) => writer.WriteEndObjectAsync(ct);
        }
    }
}
