using System;
using System.Collections.Generic;
using System.Globalization;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Util
{
    public static class SqlTextExtensions
    {
        /// <summary>
        /// The time as SQL Server reads a date-time literal in any language setting, without
        /// quotes (for example 2019-05-16T13:33:12.123).
        /// </summary>
        public static string ToSqlString(this DateTime dateTime) => dateTime.ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture);

        /// <summary>
        /// True for a null or empty list (of rows to rewrite, say).
        /// </summary>
        public static bool IsNullOrEmpty<T>(this ICollection<T> source) => source == null || source.Count == 0;
    }
}
