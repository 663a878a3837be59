/*
 * Turns rows held as name-to-value dictionaries into a JSON array of objects, one object per row
 * and one property per entry. As with the metadata serializer, the caller must run the yielded
 * steps in order against one writer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace UiPath.DatabaseOperations.DataMigration.Metadata
{
    public class TableDataSerializer : IEnumerable<Func<JsonTextWriter, CancellationToken, Task>>
    {
        private readonly IEnumerable<Dictionary<string, object>> _tablesData;

        public TableDataSerializer(IEnumerable<Dictionary<string, object>> tablesData)
        {
            _tablesData = tablesData;
        }

        /// <summary>
        /// Empty input writes [] and an empty row writes {}. Property order follows each
        /// dictionary's enumeration order.
        /// </summary>
        private IEnumerable<Func<JsonTextWriter, CancellationToken, Task>> GenerateWriterActions()
        {
            yield return (JsonTextWriter writer, CancellationToken ct) => writer.WriteStartArrayAsync(ct);
            foreach (var tableData in _tablesData)
            {
                yield return (JsonTextWriter writer, CancellationToken ct) => writer.WriteStartObjectAsync(ct);
                foreach (var data in tableData)
                {
                    yield return (JsonTextWriter writer, CancellationToken ct) => writer.WritePropertyNameAsync(data.Key, ct);
                    // The value goes to the object overload, so Json.NET chooses the token from
                    // its runtime type.
                    yield return (JsonTextWriter writer, CancellationToken ct) => writer.WriteValueAsync(data.Value, ct);
                }
                yield return (JsonTextWriter writer, CancellationToken ct) => writer.WriteEndObjectAsync(ct);
            }
            yield return (JsonTextWriter writer, CancellationToken ct) => writer.WriteEndArrayAsync(ct);
        }

        public IEnumerator<Func<JsonTextWriter, CancellationToken, Task>> GetEnumerator() => GenerateWriterActions().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
