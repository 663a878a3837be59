/*
 * Helps with table names. It builds bracketed schema-qualified names such as [dbo].[Jobs], finds
 * the column named exactly TenantId (case-sensitive), and parses a two-part bracketed name back to
 * its table part.
 */
using System;
using System.Linq;
using UiPath.Orchestrator.Application.Dto.AdministrativeService;

namespace UiPath.Orchestrator.Application.Extensions;

public static class TableExtensions
{
    public static string TableFqn(this TableDto table)
    {
        return $"[{table.Schema}].[{table.Name}]";
    }

    public static ColumnDto TenantIdColumn(this TableDto table)
    {
        return table.Columns.FirstOrDefault(c => c.Name == "TenantId");
    }

    public static bool HasTenantIdColumn(this TableDto table)
    {
        return table.TenantIdColumn() is not null;
    }

    public static string CreateTableFqn(string schema, string name)
    {
        return $"[{schema}].[{name}]";
    }

    public static string ExtractTableName(this string name)
    {
        var matches = name.Split('.');
        if (matches.Length != 2)
        {
            throw new ArgumentException($"Invalid table name {name}");
        }

        var match = matches[1];
        // The second part must be at least three characters and wrapped in brackets.
        // "[dbo].[Jobs]" yields "Jobs", while "dbo.Jobs", "[dbo].[]" or "[a.b].[c]" throw.
        if (match.Length <= 2 || match[0] != '[' || match[match.Length - 1] != ']')
        {
            throw new ArgumentException($"Invalid table name {name}");
        }

        return match.Substring(1, match.Length - 2);
    }
}
