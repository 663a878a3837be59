using System;
using System.Reflection;
using System.Linq;
using System.ComponentModel.DataAnnotations.Schema;
using System.Collections.Generic;
using UiPath.Orchestrator.Core.Helpers;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Util
{
    public static class EntityExtensions
    {
        public const string INSERTED = "inserted";
        public const string DELETED = "deleted";

        /// <summary>
        /// Returns the full sql table name. When not specified, Schema is considered as 'dbo'. e.g 'dbo.Machines'
        /// </summary>
        /// <typeparam name="TEntity">Entity type</typeparam>
        /// <returns>Tuple of table name and schema</returns>
        public static (string TableName, string TableSchema) GetTableName<TEntity>()
        {
            return GetTableName(typeof(TEntity));
        }

        /// <summary>
        /// Returns the full sql table name. When not specified, Schema is considered as 'dbo'. e.g '[dbo].[Machines]'
        /// </summary>
        /// <typeparam name="TEntity">Entity type</typeparam>
        /// <returns>Bracketed schema and table name</returns>
        public static string GetFullyQualifiedTableName<TEntity>()
        {
            var (TableName, TableSchema) = GetTableName(typeof(TEntity));

            return $"[{TableSchema}].[{TableName}]";
        }

        /// <summary>
        /// Returns the full sql table name. When not specified, Schema is considered as 'dbo'. e.g 'dbo.Machines'
        /// </summary>
        /// <returns>Tuple of table name and schema</returns>
        public static (string TableName, string TableSchema) GetTableName(Type entityType)
        {
            var tableAttribute = entityType.GetCustomAttribute<TableAttribute>(true);
            if (tableAttribute == null)
            {
                // Without a TableAttribute the name is the class name plus "s", e.g. Machine gives
                // Machines in dbo.
                return (TableName: entityType.Name + "s", TableSchema: "dbo");
            }

            string tableName = tableAttribute.Name;
            string tableSchema = tableAttribute.Schema ?? "dbo";

            // A case-insensitive "Abp" prefix is removed, so a table attribute named AbpUsers
            // yields Users.
            if (tableName.StartsWith("Abp", StringComparison.OrdinalIgnoreCase))
            {
                return (tableName.Substring("Abp".Length), tableSchema);
            }

            return (tableName, tableSchema);
        }


        /// <summary>
        /// Creates the output string for a MERGE statement inserted/deleted columns. The Id column goes first.
        /// </summary>
        /// <param name="prefix">inserted or deleted prefix</param>
        /// <typeparam name="TEntity">Entity type</typeparam>
        /// <returns>Comma separated list of output columns</returns>
        public static string GetOutputString<TEntity>(string prefix = INSERTED)
        {
            // Sorting by descending (Key == "Id") puts true first, so only the Id column moves to
            // the front and the rest keep their property order, e.g. "inserted.[Id] AS [Id],
            // inserted.[Name] AS [Name]".
            return string.Join(", ", GetDatabaseProperties<TEntity>()
                .OrderByDescending(prop => prop.Key == "Id")
                .Select(prop => $"{prefix}.[{prop.Key}] AS [{prop.Value}]"));
        }

        /// <summary>
        /// Returns a dictionary of the mapped database properties. Where the key is the database property
        /// (attribute bound) and the value is the entity property.
        /// </summary>
        /// <typeparam name="TEntity">Entity type</typeparam>
        /// <returns>Dictionary of database property to entity property, not null</returns>
        public static Dictionary<string, string> GetDatabaseProperties<TEntity>()
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            foreach (PropertyInfo prop in GetEntityProperties<TEntity>())
            {
                // NotMapped properties are skipped so they never appear in generated column lists.
                if (prop.GetCustomAttributes(true).FirstOrDefault(x => x is NotMappedAttribute) is NotMappedAttribute)
                    continue;

                if (prop.GetCustomAttributes(true).FirstOrDefault(x => x is ColumnAttribute) is ColumnAttribute columnAttribute)
                {
                    // Two properties mapped to the same column name make Add throw an
                    // ArgumentException instead of silently dropping one.
                    dic.Add(columnAttribute.Name, prop.Name);
                }
                else
                {
                    dic.Add(prop.Name, prop.Name);
                }
            }
            return dic;
        }

        public static PropertyInfo[] GetEntityProperties<TEntity>() => GetEntityProperties(typeof(TEntity));

        public static PropertyInfo[] GetEntityProperties(this Type entityType)
        {
            // Only public instance properties that are not navigation properties count as columns.
            return entityType.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                        .Where(p => !ExpressionHelpers.IsNavigationProperty(p)).ToArray();
        }
    }
}
