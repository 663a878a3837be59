/*
 * Packs (long, int) pairs into a structured SqlParameter of the table type Int64Int32Tuple. Its
 * rows are produced lazily as SqlDataRecords with columns Value1 and Value2, when SqlClient
 * enumerates the value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Microsoft.SqlServer.Server;
using UiPath.Orchestrator.DataAccess.Common.Helpers;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.EntityFramework.Repositories.Tvp
{
    public static class TupleTvpCollection
    {
        public const string Value1ColumnName = "Value1";

        public const string Value2ColumnName = "Value2";

        public static SqlParameter CreateAsSqlParameter(IEnumerable<Tuple<long, int>> source, string name = "@tvp")
        {
            var tvpCollection = new TupleTvpCollection<long, int>(source);
            // An empty source is sent as a null value, because SqlClient rejects an empty
            // SqlDataRecord enumeration. As a result, the source is enumerated once here by Any
            // and again when the parameter is sent.
            var result = new SqlParameter(name, SqlDbType.Structured)
            {
                TypeName = "Int64Int32Tuple",
                Value = source.Any() ? tvpCollection : null,
            };

            return result;
        }
    }

    public class TupleTvpCollection<T1, T2> : IEnumerable<SqlDataRecord>
    {
        private readonly IEnumerable<Tuple<long, int>> _records;

        public TupleTvpCollection(IEnumerable<Tuple<long, int>> records)
        {
            _records = records;
        }

        public IEnumerator<SqlDataRecord> GetEnumerator()
        {
            // The column SQL types are mapped from T1 and T2 by SqlDbTypeConverter. The metadata
            // array is built once per enumeration and shared by every row.
            var sqlMetaData = new[]
            {
                new SqlMetaData(TupleTvpCollection.Value1ColumnName, SqlDbTypeConverter.GetSqlDbType(typeof(T1))),
                new SqlMetaData(TupleTvpCollection.Value2ColumnName, SqlDbTypeConverter.GetSqlDbType(typeof(T2)))
            };

            foreach (var record in _records)
            {
                var i = 0;
                // A new record per pair, filled by ordinal: Item1 into column 0, then Item2 into
                // column 1.
                var row = new SqlDataRecord(sqlMetaData);
                row.SetValue(i++, record.Item1);
                row.SetValue(i++, record.Item2);
                yield return row;
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
