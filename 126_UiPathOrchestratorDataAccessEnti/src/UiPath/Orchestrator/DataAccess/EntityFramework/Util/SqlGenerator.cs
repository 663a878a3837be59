using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Util
{
    /// <summary>
    /// Turns a parameterized command into one self-contained statement that a batch of commands
    /// can carry: the command runs through sp_executesql with its parameters declared and their
    /// values written as literals.
    /// </summary>
    public class SqlGenerator
    {
        public string CreateExecutableSqlStatement(string sql, CommandType commandType, params SqlParameter[] parameters)
        {
            if (commandType != CommandType.Text)
            {
                throw new NotSupportedException($"Only text commands can be batched, not {commandType}.");
            }

            if (parameters == null || parameters.Length == 0)
            {
                return sql;
            }

            var declarations = string.Join(", ", parameters.Select(p => $"{ParameterName(p)} {TypeName(p)}"));
            var values = string.Join(", ", parameters.Select(p => $"{ParameterName(p)} = {Literal(p.Value)}"));
            return $"EXEC sp_executesql N'{sql.Replace("'", "''")}', N'{declarations}', {values};";
        }

        private static string ParameterName(SqlParameter parameter) =>
            parameter.ParameterName.StartsWith("@", StringComparison.Ordinal) ? parameter.ParameterName : "@" + parameter.ParameterName;

        private static string TypeName(SqlParameter parameter)
        {
            switch (parameter.SqlDbType)
            {
                case SqlDbType.VarBinary:
                case SqlDbType.VarChar:
                case SqlDbType.NVarChar:
                    // One statement may be built per row, so the declared size never limits a value.
                    return $"{parameter.SqlDbType.ToString().ToLowerInvariant()}(max)";
                default:
                    return parameter.SqlDbType.ToString().ToLowerInvariant();
            }
        }

        private static string Literal(object value)
        {
            switch (value)
            {
                case null:
                case DBNull _:
                    return "NULL";
                case byte[] bytes:
                    return "0x" + Convert.ToHexString(bytes);
                case bool b:
                    return b ? "1" : "0";
                case DateTime dateTime:
                    return $"'{dateTime.ToString("yyyy-MM-ddTHH:mm:ss.fffffff", CultureInfo.InvariantCulture)}'";
                case Guid guid:
                    return $"'{guid}'";
                case string text:
                    return $"N'{text.Replace("'", "''")}'";
                case IFormattable number:
                    return number.ToString(null, CultureInfo.InvariantCulture);
                default:
                    return $"N'{value.ToString().Replace("'", "''")}'";
            }
        }
    }
}
