/*
 * Exposes an in-memory list of rows, each a dictionary from column name to value, as an
 * IDataReader over the columns of a table description. Ordinals follow the order of the table
 * description's columns. Ordinal lookups read the row under a shared cursor and convert the value
 * to the column's CLR type with TryConvertObject. The cursor starts before the first row, so Read
 * must be called before any getter. The typed getters cast the converted value, and GetChars and
 * GetBytes copy slices of string or byte array values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using UiPath.DatabaseOperations.DataMigration.Utility;
using UiPath.Platform.DatabaseOperations.DatabaseExplorer.Explorer;

namespace UiPath.DatabaseOperations.DataMigration.Importer
{
    public class BatchDataReader : IDataReader
    {
        private readonly TableDescription _tableDescription;

        private readonly IList<Dictionary<string, object>> _batch;

        private readonly Dictionary<int, ColumnDescription> _columns;

        /// <summary>
        /// Row cursor into _batch; the first Read or NextResult moves it from -1 to row 0.
        /// </summary>
        private int _currentIndex = -1;

        public BatchDataReader(TableDescription tableDescription, IList<Dictionary<string, object>> batch)
        {
            _tableDescription = tableDescription ?? throw new ArgumentNullException(nameof(tableDescription));
            _batch = batch ?? throw new ArgumentNullException(nameof(batch));

            // Ordinals follow the table description's column order, e.g. columns [Id, Name] give 0
            // → Id and 1 → Name.
            _columns = _tableDescription.Columns.Select((c, i) => (i, c)).ToDictionary(x => x.i, x => x.c);

            // An empty batch has no row to check against the columns, so validation is skipped.
            if (batch.Count == 0)
            {
                return;
            }

            var firstRow = batch.First();

            // Only the first row is checked: every column name must be one of its keys, while
            // extra keys are allowed.
            if (_columns.Values.Any(column => !firstRow.ContainsKey(column.Name)))
            {
                throw new ArgumentException("Table description doesn't match the data batch");
            }
        }

        /// <summary>
        /// The typed getters unbox or cast the converted value, so the column's CLR type must match
        /// the requested type or the cast throws.
        /// </summary>
        public bool GetBoolean(int i) => (bool)GetValueFromColumnOrdinal(i);

        public byte GetByte(int i) => (byte)GetValueFromColumnOrdinal(i);

        private byte[] GetByteArray(int i) => (byte[])GetValueFromColumnOrdinal(i);

        public char GetChar(int i) => (char)GetValueFromColumnOrdinal(i);

        /// <summary>
        /// Returns the CLR type name, e.g. "Int64", not a database type name.
        /// </summary>
        public string GetDataTypeName(int i) => GetFieldType(i).Name;

        public DateTime GetDateTime(int i) => (DateTime)GetValueFromColumnOrdinal(i);

        public decimal GetDecimal(int i) => (decimal)GetValueFromColumnOrdinal(i);

        public double GetDouble(int i) => (double)GetValueFromColumnOrdinal(i);

        public float GetFloat(int i) => (float)GetValueFromColumnOrdinal(i);

        public Guid GetGuid(int i) => (Guid)GetValueFromColumnOrdinal(i);

        public short GetInt16(int i) => (short)GetValueFromColumnOrdinal(i);

        public int GetInt32(int i) => (int)GetValueFromColumnOrdinal(i);

        public long GetInt64(int i) => (long)GetValueFromColumnOrdinal(i);

        public string GetString(int i) => (string)GetValueFromColumnOrdinal(i);

        public object GetValue(int i) => GetValueFromColumnOrdinal(i);

        public int GetValues(object[] values)
        {
            var index = 0;
            // Copies values by ordinal, with the type conversion the typed getters apply.
            while (index < values.Length && index < FieldCount)
            {
                values[index] = GetValueFromColumnOrdinal(index);
                index++;
            }

            return index;
        }

        public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length)
        {
            // A null buffer returns 0 instead of the field length.
            if (buffer == null)
            {
                return 0;
            }

            // The destination range is checked before the value is read.
            if (bufferoffset + length > buffer.Length)
            {
                throw new IndexOutOfRangeException();
            }

            var input = GetString(i);

            // An offset past the end copies nothing; an offset equal to the length also returns 0,
            // through the loop bound.
            if (fieldoffset > input.Length)
            {
                return 0;
            }

            var from = (int)fieldoffset;
            int j;

            // Copying stops at length or at the end of the input, e.g. "abcdef" with offset 4 and
            // length 10 copies "ef" and returns 2.
            for (j = 0; j < length && from + j < input.Length; j++)
            {
                buffer[bufferoffset + j] = input[from + j];
            }

            return j;
        }

        public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
        {
            if (buffer == null)
            {
                return 0;
            }

            if (bufferoffset + length > buffer.Length)
            {
                throw new IndexOutOfRangeException();
            }

            // Uses the same bounds rules as GetChars, applied to the column's byte array.
            var input = GetByteArray(i);

            if (fieldOffset > input.Length)
            {
                return 0;
            }

            var from = (int)fieldOffset;
            int j;

            for (j = 0; j < length && from + j < input.Length; j++)
            {
                buffer[bufferoffset + j] = input[from + j];
            }

            return j;
        }

        /// <summary>
        /// Only a stored null counts as DBNull; other values still go through conversion, so a
        /// value that cannot be converted throws here too.
        /// </summary>
        public bool IsDBNull(int i) => GetValueFromColumnOrdinal(i) == null;

        /// <summary>
        /// The count comes from the table description, not from the row's keys.
        /// </summary>
        public int FieldCount => _columns.Count;

        public object this[int i] => GetValueFromColumnOrdinal(i);

        public object this[string name] => GetValueFromColumnName(name);

        /// <summary>
        /// Matches names case-insensitively with the invariant culture; a missing name leaves a
        /// default pair whose Value is null, which throws.
        /// </summary>
        public int GetOrdinal(string name)
        {
            var result = _columns.FirstOrDefault(x => string.Compare(name, x.Value.Name, StringComparison.InvariantCultureIgnoreCase) == 0);

            if (result.Value == null)
            {
                throw new IndexOutOfRangeException();
            }

            return result.Key;
        }

        public string GetName(int i) => GetColumn(i).Name;

        public Type GetFieldType(int i) => GetColumn(i).Type.ClrType;

        /// <summary>
        /// Ignores i and wraps the whole current row in a new one-row reader, which also needs Read
        /// before use.
        /// </summary>
        public IDataReader GetData(int i)
        {
            var row = _batch[_currentIndex];
            var singleRecordReader = new BatchDataReader(_tableDescription, new List<Dictionary<string, object>> { row });
            return singleRecordReader;
        }

        public void Dispose() => Close();

        /// <summary>
        /// Only sets the flag; the other members do not check it.
        /// </summary>
        public void Close() => IsClosed = true;

        public DataTable GetSchemaTable() => throw new NotSupportedException();

        /// <summary>
        /// Advances the same row cursor as Read instead of switching result sets, and returns false
        /// once it passes the last row.
        /// </summary>
        public bool NextResult()
        {
            _currentIndex++;
            return _currentIndex < _batch.Count;
        }

        public bool Read() => NextResult();

        public int Depth => 0;

        public bool IsClosed { get; private set; }

        /// <summary>
        /// Reports the number of rows in the batch.
        /// </summary>
        public int RecordsAffected => _batch.Count;

        private object GetValueFromColumnOrdinal(int i)
        {
            if (i < 0 || i >= FieldCount)
            {
                throw new IndexOutOfRangeException();
            }

            var column = _columns[i];
            // A row missing this column name throws KeyNotFoundException, because only the first
            // row was validated.
            var value = _batch[_currentIndex][column.Name];

            if (value == null)
            {
                return null;
            }

            // A failed conversion is reported with the ordinal and both type names.
            if (!value.TryConvertObject(column.Type.ClrType, out var converted))
            {
                throw new InvalidCastException($"Cannot convert the value at ordinal {i} from {value.GetType().FullName} to {column.Type.ClrType.FullName}");
            }

            return converted;
        }

        private ColumnDescription GetColumn(int i)
        {
            if (i < 0 || i >= FieldCount)
            {
                throw new IndexOutOfRangeException();
            }

            return _columns[i];
        }

        private object GetValueFromColumnName(string name)
        {
            // Unlike GetOrdinal, the name must match exactly, and the raw value is returned
            // without conversion.
            if (_columns.All(x => x.Value.Name != name))
            {
                throw new IndexOutOfRangeException();
            }

            return _batch[_currentIndex][name];
        }
    }
}
