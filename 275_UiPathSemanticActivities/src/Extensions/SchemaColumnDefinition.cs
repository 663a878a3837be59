using UiPath.Semantic.Activities.Models;

namespace UiPath.Semantic.Activities.Extensions
{
    /// <summary>
    /// A simple & durable way of identifying a table column without referring to actual element!
    /// </summary>
    internal record SchemaColumnDefinition
    {
        public string? ColumnName { get; init; }
        public string? TableIdentifier { get; init; }

        /// <summary>
        /// As a record, two definitions with the same ColumnName and TableIdentifier compare equal,
        /// whatever element they came from.
        /// </summary>
        public static SchemaColumnDefinition From(ISchemaElement schemaElement)
        {
            return new SchemaColumnDefinition
            {
                ColumnName = schemaElement.GetColumnName(),
                TableIdentifier = schemaElement.GetTableIdentifier(),
            };
        }
    }
}
