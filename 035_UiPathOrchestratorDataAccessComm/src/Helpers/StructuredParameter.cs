using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Microsoft.SqlServer.Server;

namespace UiPath.Orchestrator.DataAccess.Common.Helpers
{
    /// <summary>
    /// A table-valued parameter of one [Key] column, of the table types the migrations create:
    /// Int32StructuredType, Int64StructuredType, GuidStructuredType, NVarcharStructuredType
    /// (200 characters), else VariantStructuredType. The type's key is its primary key, so each
    /// value is sent once.
    /// </summary>
    public static class StructuredParameter
    {
        public const string KeyColumnName = "Key";

        public const int NVarcharKeyLength = 200;

        public static SqlParameter CreateAsSqlParameter<T>(string parameterName, IEnumerable<T> values, string typeName = null, string defaultSchema = "dbo")
        {
            var records = CreateRecords(values);
            return new SqlParameter(parameterName, SqlDbType.Structured)
            {
                TypeName = $"[{defaultSchema ?? "dbo"}].[{typeName ?? GetTypeName(typeof(T))}]",
                // A table-valued parameter without rows must be sent as null.
                Value = records.Count > 0 ? records : null,
            };
        }

        public static string GetTypeName(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsEnum || type == typeof(int))
            {
                return "Int32StructuredType";
            }

            if (type == typeof(long))
            {
                return "Int64StructuredType";
            }

            if (type == typeof(Guid))
            {
                return "GuidStructuredType";
            }

            return type == typeof(string) ? "NVarcharStructuredType" : "VariantStructuredType";
        }

        private static List<SqlDataRecord> CreateRecords<T>(IEnumerable<T> values)
        {
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            var metaData = GetTypeName(type) switch
            {
                "NVarcharStructuredType" => new SqlMetaData(KeyColumnName, SqlDbType.NVarChar, NVarcharKeyLength),
                "VariantStructuredType" => new SqlMetaData(KeyColumnName, SqlDbType.Variant),
                _ => new SqlMetaData(KeyColumnName, SqlDbTypeConverter.GetSqlDbType(type)),
            };

            var records = new List<SqlDataRecord>();
            foreach (var value in (values ?? Enumerable.Empty<T>()).Where(v => v != null).Distinct())
            {
                var record = new SqlDataRecord(metaData);
                record.SetValue(0, type.IsEnum ? Convert.ToInt32(value) : value);
                records.Add(record);
            }

            return records;
        }
    }
}
