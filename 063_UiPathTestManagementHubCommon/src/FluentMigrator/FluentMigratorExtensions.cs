/*
 * Extends FluentMigrator's fluent builders. ToLowerInsert uses reflection to reach the insert
 * builder's private expression and rebuilds every queued row so that each column name is
 * lowercased, keeping the values and the row order. Include chains one Include call per column
 * name onto an index builder. The reflected field is cached in a static after its first use.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using FluentMigrator.Builders.Create.Index;
using FluentMigrator.Builders.Insert;
using FluentMigrator.Expressions;
using FluentMigrator.Model;
using FluentMigrator.SqlServer;

namespace FluentMigrator;

public static class FluentMigratorExtensions
{
    /// <summary>
    /// Non-public _expression field of InsertDataExpressionBuilder, looked up on the first
    /// ToLowerInsert call and reused after that; it is assigned without a lock.
    /// </summary>
    static FieldInfo _expressionFieldInfo;

    /// <summary>
    /// Forces insert lowercase column names in the database.
    /// </summary>
    public static IInsertDataSyntax ToLowerInsert(this IInsertDataSyntax data)
    {
        // Any other IInsertDataSyntax implementation is returned unchanged, with no rows touched.
        if (data is not InsertDataExpressionBuilder builder)
        {
            return data;
        }

        if (_expressionFieldInfo == null)
        {
            // Get cached field info
            _expressionFieldInfo = typeof(InsertDataExpressionBuilder).GetField("_expression", BindingFlags.Instance | BindingFlags.NonPublic);
        }

        InsertDataExpression expression = _expressionFieldInfo.GetValue(builder) as InsertDataExpression;
        // The rows are copied out and the list is cleared, so the rebuilt rows replace the old
        // ones in the same list; a row {Name: "a", Id: 1} comes back as {name: "a", id: 1}.
        InsertionDataDefinition[] items = new InsertionDataDefinition[expression.Rows.Count];
        expression.Rows.CopyTo(items);
        expression.Rows.Clear();
        foreach (InsertionDataDefinition insertDataRow in items)
        {
            InsertionDataDefinition insertionDataDefinition = new InsertionDataDefinition();
            foreach (var keyValue in insertDataRow)
            {
                insertionDataDefinition.Add(new KeyValuePair<string, object>(keyValue.Key.ToLower(), keyValue.Value));
            }
            expression.Rows.Add(insertionDataDefinition);
        }

        return builder;
    }

    /// <summary>
    /// Helper for migrations for creating a multi column INCLUDE index on ICreateIndexOnColumnSyntax.
    /// </summary>
    public static ICreateIndexNonKeyColumnSyntax Include(this ICreateIndexOnColumnSyntax expression,
        params string[] columnsToInclude)
    {
        // First() throws when no names are passed; the remaining names are folded onto the result,
        // so ("A", "B", "C") becomes .Include("A").Include("B").Include("C").
        var oneInclude = expression.Include(columnsToInclude.First());
        return columnsToInclude.Skip(1)
            .Aggregate(
                oneInclude,
                (ex, columnToInclude) => ex.Include(columnToInclude)
            );
    }
}
