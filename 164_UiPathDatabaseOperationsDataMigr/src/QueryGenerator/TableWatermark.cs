/*
 * Tracks the position of a table export as an ordered list of column/value pairs, one for each
 * primary key. ForTable starts every key at its type's default value. GenerateNextWatermark builds
 * a new watermark from the last exported record and leaves the current one unchanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UiPath.Platform.DatabaseOperations.DatabaseExplorer.Explorer;
using UiPath.Platform.DatabaseOperations.DatabaseExplorer.Extensions;
namespace UiPath.DatabaseOperations.DataMigration.QueryGenerator
{
    public class TableWatermark : IEnumerable<ColumnWatermark>
    {
        private readonly List<ColumnWatermark> _watermarks;
        internal TableWatermark(List<ColumnWatermark> watermarks)
        {
            _watermarks = watermarks;
        }

        public int Count => _watermarks.Count;

        public ColumnWatermark this[int i] => _watermarks[i];

        public TableWatermark GenerateNextWatermark(Dictionary<string, object> lastRecord)
        {
            var nextWatermarksColumns = new List<ColumnWatermark>();

            foreach (var columnWatermark in _watermarks)
            {
                // Every watermark column must appear in the record; a missing key aborts the call
                // instead of producing a partial watermark.
                if (!lastRecord.TryGetValue(columnWatermark.ColumnName, out var nextValue))
                {
                    throw new ArgumentException("Record doesn't contain the watermark columns");
                }
                nextWatermarksColumns.Add(new ColumnWatermark
                {
                    ColumnName = columnWatermark.ColumnName,
                    Value = nextValue,
                });
            }
            return new TableWatermark(nextWatermarksColumns);
        }
        public static TableWatermark ForTable(TableDescription tableDescription)
        {
            // Keys keep the order in which PrimaryKeys() returns them, which is also the order the
            // indexer and enumerator expose.
            return new TableWatermark(tableDescription.PrimaryKeys().Select(x => new ColumnWatermark
            {
                ColumnName = x.Name,
                Value = GetDefaultValue(x.Type.ClrType)
            }).ToList());
        }
        public IEnumerator<ColumnWatermark> GetEnumerator()
        {
            return _watermarks.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        internal static object? GetDefaultValue(Type columnType)
        {
            // Reference types such as string start at null; value types get their zero value, for
            // example 0 for int.
            if (!columnType.IsValueType) return null;
            return Activator.CreateInstance(columnType);
        }
    }
}
