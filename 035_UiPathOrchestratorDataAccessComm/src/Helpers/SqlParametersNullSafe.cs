using System;
using System.Data.SqlClient;

namespace UiPath.Orchestrator.DataAccess.Common.Helpers
{
    /// <summary>
    /// Typed SQL parameters whose null values go to the server as DBNull, typed by the declared
    /// type, so that a null is never left without a type.
    /// </summary>
    public static class SqlParametersNullSafe
    {
        public static SqlParameter Create<T>(string parameterName, T value) => Create(parameterName, typeof(T), value);

        public static SqlParameter Create<T>(string parameterName, T? value) where T : struct => Create(parameterName, typeof(T), value);

        private static SqlParameter Create(string parameterName, Type type, object value)
        {
            var declaredType = Nullable.GetUnderlyingType(type) ?? type;
            var valueType = value?.GetType() ?? declaredType;
            var clrType = declaredType == typeof(object) ? valueType : declaredType;
            return new SqlParameter(parameterName, SqlDbTypeConverter.GetSqlDbType(clrType))
            {
                Value = value ?? DBNull.Value,
            };
        }
    }
}
