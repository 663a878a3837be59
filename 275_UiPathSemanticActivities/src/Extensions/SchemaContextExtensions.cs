/*
 * Disposes a schema context or a schema unless the other one carries the same schema Id, so an
 * object that is still equivalent to its replacement is kept. A null first argument does nothing.
 * A context is compared through its Schema's Id.
 */
using UiPath.Semantic.Activities.Models;

#nullable enable

namespace UiPath.Semantic.Activities.Extensions
{
    internal static class SchemaContextExtensions
    {
        public static void DisposeIfNotEquivalent(this ISchemaContext? context, ISchemaContext? other)
        {
            if (context == null)
                return;

            if (!IsEquivalent(context, other))
                context.Dispose();
        }

        public static void DisposeIfNotEquivalent(this Schema? schema, Schema? other)
        {
            if (schema == null)
                return;

            if (!IsEquivalent(schema, other))
                schema.Dispose();
        }

        private static bool IsEquivalent(ISchemaContext? context, ISchemaContext? other)
            => IsEquivalent(context?.Schema, other?.Schema);

        private static bool IsEquivalent(Schema? schema, Schema? other)
        {
            string? schemaId = schema?.Id;
            string? otherId = other?.Id;

            // Two blank Ids never count as equivalent, so a non-null object whose own Id is blank
            // is always disposed; e.g. Ids "x" and "x" keep it, while null and null dispose it.
            // The comparison is ordinal and case-sensitive.
            if (string.IsNullOrWhiteSpace(schemaId) && string.IsNullOrWhiteSpace(otherId))
                return false;

            return schemaId == otherId;
        }
    }
}
