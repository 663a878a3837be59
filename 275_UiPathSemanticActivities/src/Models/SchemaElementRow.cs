/*
 * Keeps one row of schema cells in a private list, built by passing the given cells through
 * FormatElements and casting the result back to cells. Elements exposes that same list, so later
 * removals show through it.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.Semantic.Activities.Extensions;

namespace UiPath.Semantic.Activities.Models;

internal class SchemaElementRow
{
    private readonly List<SchemaElementCell> _elements;

    public SchemaElementRow(IEnumerable<SchemaElementCell> elements)
    {
        _elements = elements.FormatElements().Cast<SchemaElementCell>().ToList();
    }

    public IEnumerable<SchemaElementCell> Elements => _elements;

    /// <summary>
    /// Only the first cell whose ColumnName equals the name exactly is removed; an unknown name
    /// leaves the row unchanged.
    /// </summary>
    public void Remove(string columnName)
    {
        var column = _elements.FirstOrDefault(e => e.ColumnName == columnName);
        if (column is not null)
        {
            _elements.Remove(column);
        }
    }
}
