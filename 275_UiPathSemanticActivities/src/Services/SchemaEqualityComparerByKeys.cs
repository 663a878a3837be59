/*
 * Compares Schema instances as equal when they have the same plain element keys and the same
 * tables by column names, ignoring order. Element keys are compared case-insensitively, while
 * column names are compared as written. Hashing is delegated to the schema's own key hash.
 */
using UiPath.Semantic.Activities.Models;
using UiPath.UIAutomationNext.Extensions;

namespace UiPath.Semantic.Activities.Services;

internal class SchemaEqualityComparerByKeys : IEqualityComparer<Schema>
{
    /// <summary>
    /// Shared instance; the private constructor means callers use this one.
    /// </summary>
    public static IEqualityComparer<Schema> Default = new SchemaEqualityComparerByKeys();

    private SchemaEqualityComparerByKeys() { }

    /// <summary>
    /// Both the element check and the table check must pass.
    /// </summary>
    public bool Equals(Schema? schema1, Schema? schema2) =>
        EqualsByElements(schema1, schema2) && EqualsByTables(schema2, schema1);

    public int GetHashCode(Schema obj) => obj.GetKeysHashCode();

    private static bool EqualsByTables(Schema? schema1, Schema? schema2)
    {
        // Two missing table arrays are equal, while only one missing is unequal.
        if (schema1?.Tables is null && schema2?.Tables is null)
            return true;
        if (schema1?.Tables is null || schema2?.Tables is null)
            return false;
        if (schema1.Tables.Length != schema2.Tables.Length)
            return false;
        // Each table becomes its sorted column names joined by commas, and the resulting strings
        // are sorted, so table and column order do not matter. For example, tables [b,a] and [c]
        // versus [c] and [a,b] both give "a,b","c".
        var columns1 = schema1.Tables
                              .Select(e => string.Join(",", e.GetColumns()
                                                             .OrderBy(col => col)))
                              .OrderBy(e => e);
        var columns2 = schema2.Tables
                              .Select(e => string.Join(",", e.GetColumns()
                                                             .OrderBy(col => col)))
                              .OrderBy(e => e);

        return columns1.SequenceEqual(columns2);
    }


    private static bool EqualsByElements(Schema? schema1, Schema? schema2)
    {
        if (schema1?.PlainElements is null && schema2?.PlainElements is null)
            return true;
        if (schema1?.PlainElements is null || schema2?.PlainElements is null)
            return false;
        if (schema1.PlainElements.Length != schema2.PlainElements.Length)
            return false;
        // Keys are lowercased into a set, so "Name" and "name" match, and every key of the second
        // schema must appear in it.
        var elementKeys1 = schema1.PlainElements.Select(e => e.Key.ToLowerInvariant())
                                  .ToSet();
        return schema2.PlainElements.All(e => elementKeys1.Contains(e.Key.ToLowerInvariant()));
    }
}
