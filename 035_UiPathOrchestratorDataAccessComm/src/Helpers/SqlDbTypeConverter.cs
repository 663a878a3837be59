using System;
using System.Data;

namespace UiPath.Orchestrator.DataAccess.Common.Helpers
{
    /// <summary>
    /// The SQL Server type of a CLR type (nullable and enum types by their underlying type), as the
    /// database operations core maps it.
    /// </summary>
    public static class SqlDbTypeConverter
    {
        public static SqlDbType GetSqlDbType(Type type) => global::UiPath.Platform.DatabaseOperations.Core.DataAccess.SqlDbTypeConverter.GetSqlDbType(type);
    }
}
