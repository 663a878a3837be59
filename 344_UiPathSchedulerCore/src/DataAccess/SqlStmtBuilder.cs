using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace UiPath.Scheduler.Core.DataAccess
{
    /// <summary>
    /// Builds pieces of SQL statements from the members of the stored types.
    /// </summary>
    public static class SqlStmtBuilder
    {
        /// <summary>
        /// One count column per value of an enum column, named after the value with a "Count"
        /// suffix, e.g. SUM(CASE WHEN t.[Status] = 5 THEN 1 ELSE 0 END) AS [ReadyCount].
        /// </summary>
        public static string GetEnumCountsStmt<T>(string tableAlias, Expression<Func<T, Enum>> enumProperty)
        {
            var body = enumProperty.Body is UnaryExpression unary ? unary.Operand : enumProperty.Body;
            var property = (PropertyInfo)((MemberExpression)body).Member;
            var enumType = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;

            return string.Join("," + Environment.NewLine, Enum.GetValues(enumType).Cast<Enum>().Select(value =>
                $"SUM(CASE WHEN {tableAlias}.[{property.Name}] = {Convert.ToInt32(value)} THEN 1 ELSE 0 END) AS [{value}Count]"));
        }
    }
}
