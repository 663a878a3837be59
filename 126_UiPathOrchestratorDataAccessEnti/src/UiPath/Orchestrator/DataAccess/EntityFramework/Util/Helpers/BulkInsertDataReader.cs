using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using UiPath.Orchestrator.DataAccess.EntityFramework.EntityFramework.EntitySchema;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Util.Helpers
{
    /// <summary>
    /// Streams entities to a bulk copy as rows: one field per mapped column of the entity, read
    /// from the entity as the copy asks for it; a null value goes as DBNull.
    /// </summary>
    public class BulkInsertDataReader<TEntity> : DbDataReader
    {
        private readonly IEnumerator<TEntity> _entities;
        private readonly IEntitySchema<TEntity> _schema;
        private readonly List<string> _columns;
        private bool _closed;

        public BulkInsertDataReader(IEnumerator<TEntity> entities)
        {
            _entities = entities;
            _schema = EntitySchemaManager.GetSchema<TEntity>();
            _columns = _schema.AllColumns.ToList();
        }

        public override int FieldCount => _columns.Count;

        public override object this[int ordinal] => GetValue(ordinal);

        public override object this[string name] => GetValue(GetOrdinal(name));

        public override bool Read() => _entities.MoveNext();

        public override string GetName(int ordinal) => _columns[ordinal];

        public override int GetOrdinal(string name)
        {
            var ordinal = _columns.FindIndex(c => string.Equals(c, name, StringComparison.OrdinalIgnoreCase));
            return ordinal >= 0 ? ordinal : throw new IndexOutOfRangeException(name);
        }

        public override object GetValue(int ordinal)
        {
            var property = _schema.GetPropertySchemaByColumnName(_columns[ordinal]);
            return _schema.GetPropertyValue(_entities.Current, property.PropertyName) ?? DBNull.Value;
        }

        public override Type GetFieldType(int ordinal)
        {
            var type = _schema.GetPropertySchemaByColumnName(_columns[ordinal]).PropertyType;
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsEnum ? Enum.GetUnderlyingType(type) : type;
        }

        public override string GetDataTypeName(int ordinal) => GetFieldType(ordinal).Name;

        public override int GetValues(object[] values)
        {
            var count = Math.Min(values.Length, FieldCount);
            for (var i = 0; i < count; i++)
            {
                values[i] = GetValue(i);
            }

            return count;
        }

        public override bool IsDBNull(int ordinal) => GetValue(ordinal) == DBNull.Value;

        public override bool GetBoolean(int ordinal) => (bool)GetValue(ordinal);

        public override byte GetByte(int ordinal) => (byte)GetValue(ordinal);

        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) => throw new NotSupportedException();

        public override char GetChar(int ordinal) => (char)GetValue(ordinal);

        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) => throw new NotSupportedException();

        public override DateTime GetDateTime(int ordinal) => (DateTime)GetValue(ordinal);

        public override decimal GetDecimal(int ordinal) => Convert.ToDecimal(GetValue(ordinal));

        public override double GetDouble(int ordinal) => Convert.ToDouble(GetValue(ordinal));

        public override float GetFloat(int ordinal) => Convert.ToSingle(GetValue(ordinal));

        public override Guid GetGuid(int ordinal) => (Guid)GetValue(ordinal);

        public override short GetInt16(int ordinal) => Convert.ToInt16(GetValue(ordinal));

        public override int GetInt32(int ordinal) => Convert.ToInt32(GetValue(ordinal));

        public override long GetInt64(int ordinal) => Convert.ToInt64(GetValue(ordinal));

        public override string GetString(int ordinal) => (string)GetValue(ordinal);

        public override int Depth => 0;

        public override bool HasRows => true;

        public override bool IsClosed => _closed;

        public override int RecordsAffected => -1;

        public override bool NextResult() => false;

        public override void Close()
        {
            _closed = true;
            _entities.Dispose();
        }

        public override System.Collections.IEnumerator GetEnumerator() => new DbEnumerator(this);
    }
}
