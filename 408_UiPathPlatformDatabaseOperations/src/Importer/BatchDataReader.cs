/*
 * Exposes an in-memory list of rows, each a dictionary from column name to value, as a
 * forward-only IDataReader. Column ordinals come from each column's position in the table
 * description. A shared cursor index selects the current row for every getter, so Read must return
 * true before any value is requested. The typed getters and the ordinal indexer go through one
 * lookup that converts the stored value to the column's declared CLR type.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using UiPath.Platform.DatabaseOperations.DatabaseExplorer.Explorer;
using UiPath.DatabaseOperations.DataMigration;
using UiPath.DatabaseOperations.DataMigration.Utility;
using UiPath.Platform.DatabaseOperations.DataMigration.Utility;

namespace UiPath.Platform.DatabaseOperations.DataMigration.Importer
{
    public class BatchDataReader : IDataReader
    {
        private readonly TableDescription _tableDescription;
        private readonly IList<Dictionary<string,object>> _batch;
        /// <summary>
        /// Maps each ordinal to its column in the order the table description lists them, so
        /// ordinal 0 is the first described column.
        /// </summary>
        private readonly Dictionary<int, ColumnDescription> _columns;
        /// <summary>
        /// Starts before the first row; Read moves it forward, so no value can be read until Read
        /// has returned true once.
        /// </summary>
        private int _currentIndex = -1;
        public BatchDataReader(TableDescription tableDescription, IList<Dictionary<string,object>> batch)
        {
            _tableDescription = tableDescription ?? throw new ArgumentNullException(nameof(tableDescription));
            _batch = batch ?? throw new ArgumentNullException(nameof(batch));
            _columns = _tableDescription.Columns.Select((c, i) => (i, c)).ToDictionary(x => x.i, x => x.c);

            // Only the first row is checked, and only for containing every described column name;
            // extra keys pass. With columns Id and Name, a first row {Id, Name, Extra} is accepted
            // while {Id} throws.
            if (batch.Count > 0)
            {
                var first = batch.First();
                if (_columns.Values.Any(column => !first.ContainsKey(column.Name)))
                {
                    throw new ArgumentException("Table description doesn't match the data batch");
                }
            }
        }
        
        #region Get methods
        
        public bool GetBoolean(int i) => (bool)GetValueFromColumnOrdinal(i);
        
        public byte GetByte(int i) => (byte)GetValueFromColumnOrdinal(i);

        private byte[] GetByteArray(int i) => (byte[])GetValueFromColumnOrdinal(i);

        public char GetChar(int i) => (char)GetValueFromColumnOrdinal(i);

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

        /// <summary>
        /// Copies the current row's stored values in dictionary enumeration order, without the
        /// conversion GetValue applies. It stops at the shorter of the target array and the row and
        /// returns how many values were copied.
        /// </summary>
        public int GetValues(object[] values)
        {
            var i = 0;
            var valuesToCopy = _batch[_currentIndex].Values.ToArray();
            for (; i < values.Length && i < valuesToCopy.Length; i++)
            {
                values[i] = valuesToCopy[i];
            }

            return i;
        }

        /// <summary>
        /// For value "hello", fieldoffset 1, bufferoffset 0 and length 10 on a ten-slot buffer,
        /// length_new is min(10, 4) = 4, so "ello" is written and 4 returned. An offset equal to
        /// the string length copies nothing. GetBytes works the same way over a byte array column.
        /// </summary>
        public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length)
        {
            if (buffer == null)
                return 0;
            if (bufferoffset + length > buffer.Length)
                throw new System.IndexOutOfRangeException();
            var value = GetString(i);
            if (fieldoffset > value.Length)
                return 0;
            var skip = (int) fieldoffset;
            var length_new = Math.Min(length, value.Length - skip);

            int j = 0;
            for (; j < length_new; j++)
            {
                buffer[bufferoffset + j] = value[skip + j];
            }

            return j;
        }

        public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
        {
            if (buffer == null)
                return 0;
            if (bufferoffset + length > buffer.Length)
                throw new System.IndexOutOfRangeException();
            var value = GetByteArray(i);
            if (fieldOffset > value.Length)
                return 0;
            var skip = (int) fieldOffset;
            var length_new = Math.Min(length, value.Length - skip);

            int j = 0;
            for (; j < length_new; j++)
            {
                buffer[bufferoffset + j] = value[skip + j];
            }

            return j;
        }

        /// <summary>
        /// A stored null is returned before any conversion, so this is true when the row holds null
        /// for that column.
        /// </summary>
        public bool IsDBNull(int i) => GetValueFromColumnOrdinal(i) == null;

        /// <summary>
        /// Matches names case-insensitively, unlike the string indexer, and throws
        /// IndexOutOfRangeException when no column matches.
        /// </summary>
        public int GetOrdinal(string name)
        {
            var valuePair = _columns.FirstOrDefault(x => string.Compare(name, x.Value.Name, StringComparison.InvariantCultureIgnoreCase) == 0);
            if (valuePair.Value == null)
            {
                throw new IndexOutOfRangeException();
            }

            return valuePair.Key;
        }

        public string GetName(int i) => GetColumn(i).Name;

        public Type GetFieldType(int i) => GetColumn(i).Type.ClrType;

        /// <summary>
        /// Wraps only the current row in a new reader with the same table description; that reader
        /// starts before its single row, so Read must be called on it first.
        /// </summary>
        public IDataReader GetData(int i)
        {
            var currentState = _batch[_currentIndex];
            return new BatchDataReader(_tableDescription, new List<Dictionary<string, object>> { currentState });
        }

        #endregion
        
        #region Properties

        public int FieldCount => _columns.Count;

        public object this[int i] => GetValueFromColumnOrdinal(i);

        public object this[string name] => GetValueFromColumnName(name);

        public void Dispose()
        {
            Close();
        }

        public void Close()
        {
            IsClosed = true;
        }

        public DataTable GetSchemaTable() => throw new NotSupportedException();

        /// <summary>
        /// Read delegates here, so each call moves to the next dictionary in the batch and returns
        /// false once past the last one.
        /// </summary>
        public bool NextResult()
        {
            _currentIndex++;
            return _currentIndex < _batch.Count;
        }

        public bool Read() => NextResult();

        public int Depth => 0;

        public bool IsClosed { get; private set; }

        public int RecordsAffected => _batch.Count;
        #endregion

        #region Private methods

        /// <summary>
        /// Reads the current row's value under this ordinal's column name and passes null through
        /// unchanged. Any other value is converted to the column's CLR type, and
        /// InvalidCastException is thrown when TryConvertObject fails.
        /// </summary>
        private object GetValueFromColumnOrdinal(int i)
        {
            if (i < 0 || i > FieldCount)
            {
                throw new IndexOutOfRangeException();
            }

            var value = _batch[_currentIndex][_columns[i].Name];
            if (value == null)
            {
                return null;
            }

            var targetType = _columns[i].Type.ClrType;
            if (value.TryConvertObject(targetType, out var convertedValue))
            {
                return convertedValue;
            }

            throw new InvalidCastException($"Cannot convert the value at ordinal {i} from {value.GetType().FullName} to {targetType.FullName}");
        }

        private ColumnDescription GetColumn(int i)
        {
            if (i < 0 || i > FieldCount)
            {
                throw new IndexOutOfRangeException();
            }

            return _columns[i];
        }

        /// <summary>
        /// Compares names exactly and returns the stored value without converting it to the column
        /// type.
        /// </summary>
        private object GetValueFromColumnName(string name)
        {
            if (_columns.All(x => x.Value.Name != name))
            {
                throw new IndexOutOfRangeException();
            }

            return _batch[_currentIndex][name];
        }

        #endregion
    }
}
