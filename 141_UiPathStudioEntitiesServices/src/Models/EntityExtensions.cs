using System;
using System.Collections.Generic;
using UiPath.DataService.Core.Models;

namespace UiPath.Studio.Entities.Models
{
    public static class EntityExtensions
    {
        private static readonly Dictionary<string, string> DotNetTypeNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "NVARCHAR", "String" },
            { "VARCHAR", "String" },
            { "NTEXT", "String" },
            { "INT", "Int32" },
            { "BIGINT", "Int64" },
            { "DECIMAL", "Decimal" },
            { "FLOAT", "Double" },
            { "BIT", "Boolean" },
            { "DATE", "DateTime" },
            { "DATETIME2", "DateTime" },
            { "DATETIMEOFFSET", "DateTimeOffset" },
            { "UNIQUEIDENTIFIER", "Guid" },
        };

        /// <summary>
        /// The .NET type that the field's column type is read into; a column type without one is
        /// given by its own name, and a field without a type gives null.
        /// </summary>
        public static string GetDotNetTypeName(this EntityField field)
        {
            var sqlTypeName = field?.SqlType?.Name;
            if (string.IsNullOrEmpty(sqlTypeName))
            {
                return null;
            }

            return DotNetTypeNames.TryGetValue(sqlTypeName, out var typeName) ? typeName : sqlTypeName;
        }

        /// <summary>
        /// The text that a search of the entities looks in: the entity's name and its display name.
        /// </summary>
        public static string GetSearchableText(this Entity entity)
        {
            return string.Join(" ", entity.Name, entity.DisplayName);
        }
    }
}
