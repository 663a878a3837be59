/*
 * Groups schema cells into rows under a key and presents them as a rectangular grid. Rows added
 * through AddRow, or through the JSON Rows setter, get each cell's Table pointed back at this
 * table. GetColumns derives the column names from all rows and caches them, and GetRow fills the
 * gaps with placeholder cells for columns a row lacks. The column cache is built on the first
 * GetColumns call and afterwards changed only by RemoveColumn, so rows added after that call add
 * no new columns. Columns follow the cells' on-screen positions when every cell has real bounds.
 */
using System.Collections.Generic;
using System.Drawing;
using Newtonsoft.Json;
using System.Linq;
using System;
using System.Collections;
using UiPath.Semantic.Activities.Extensions;

namespace UiPath.Semantic.Activities.Models;

internal class SchemaElementTable : ICloneableByKey<SchemaElementTable>
{
    /// <summary>
    /// Cached column names in display order; null until GetColumns first runs.
    /// </summary>
    private List<string>? _columns;
    private readonly List<SchemaElementRow> _rows = new();

    public SchemaElementTable(string key, IRawElement? rawElement = null)
    {
        Key = key;
        RawElement = rawElement;
    }

    // Indicates the key of the table.
    public string Key { get; init; }

    [JsonProperty("Rows")]
    public List<SchemaElementRow> RawRows
    {
        get => _rows;
        // Deserialized rows go through AddRow so their cells get linked to this table; a null
        // value adds nothing.
        init => value?.ForEach(AddRow);
    }
    
    [JsonIgnore]
    public IRawElement? RawElement { get; }
    public Rectangle? Bounds { get; set; }

    public void AddRow(SchemaElementRow row)
    {
        _rows.Add(row);

        foreach (var cell in row.Elements)
        {
            // A row added to a second table has its cells pointed at that later table.
            cell.Table = this;
        }
    }

    public void AddRows(IEnumerable<SchemaElementRow> rows)
    {
        foreach (var row in rows)
        {
            AddRow(row);
        }
    }

    public IEnumerable<SchemaElementCell> GetRow(int rowNumber)
    {
        var row = new List<SchemaElementCell>();
        // A row number past the end gives a row made only of placeholder cells.
        IEnumerable<SchemaElementCell> schemaElements = rowNumber >= _rows.Count ?
            Array.Empty<SchemaElementCell>() : _rows[rowNumber].Elements;
        
        foreach (var column in GetColumns())
        {
            var schemaElement = schemaElements.FirstOrDefault(e => e.GetColumnName() == column);
            // A column the row lacks gets a new empty cell, so each returned row has one cell per
            // column, in GetColumns order. Example: columns [A,B,C] and a row holding only B give
            // [new A, B, new C].
            row.Add(schemaElement ?? new SchemaElementCell(column){Table = this});
        }

        return row.ToArray();
    }
    
    public IEnumerable<SchemaElementCell[]> GetRows()
    {
        for (var i = 0; i < GetRowCount(); i++)
        {
            yield return GetRow(i).ToArray();
        }
    }
    
    public int GetRowCount() => _rows.Count;
    /// <summary>
    /// Drops the column from every row, and from the cached list when it was already built.
    /// </summary>
    public void RemoveColumn(string columnName)
    {
        _rows.ForEach(r => r.Remove(columnName));
        _columns?.Remove(columnName);
    }

    public IEnumerable<string> GetColumns()
    {
        if (_columns is not null)
        {
            return _columns;
        }

        // The first cell seen for each column name stands for that column when ordering; rows are
        // scanned top to bottom and cells in row order.
        var columnSet = new HashSet<string>();
        var columns = new List<SchemaElementCell>();

        foreach (var row in _rows)
        {
            foreach (var cell in row.Elements)
            {
                if (!columnSet.Contains(cell.GetColumnName()))
                {
                    columns.Add(cell);
                    columnSet.Add(cell.GetColumnName());
                }
            }
        }

        columns = GetOrderedByPosition(columns);

        _columns = columns.Select(e => e.GetColumnName()).ToList();

        return _columns;
    }

    public SchemaElementTable CloneByKey(string key)
    {
        // The clone holds the same row objects, not copies, and AddRow repoints every cell's Table
        // at the clone. The column cache is not carried over and is rebuilt when first needed.
        var clone = new SchemaElementTable(key, RawElement);
        clone.AddRows(_rows);
        clone.Bounds = Bounds;

        return clone;
    }
    
    /// <summary>
    /// Sorts the cells by left edge, then places each one with a 10-pixel tolerance. A cell
    /// starting at or beyond the last placed cell's right edge minus 10 is appended. An overlapping
    /// cell whose top lies above the last cell's bottom minus 10 is inserted before that cell, and
    /// any other overlapping cell is appended. Example: last cell Left 0, Right 100, Bottom 30; the
    /// next cell has Left 50 and Top 0. Since 90 &gt; 50 and 20 &gt; 0, it is inserted before the
    /// last cell.
    /// </summary>
    private static List<SchemaElementCell> GetOrderedByPosition(List<SchemaElementCell> elements)
    {
        // If some elements have empty rectangles (not actual coordinates) than work only with the raw elements
        if (elements.Any(e => e.Bounds == Rectangle.Empty))
        {
            return elements;
        }
        
        var sortedElements = new List<SchemaElementCell>();

        foreach (var element in elements.OrderBy(c => c.Bounds.Left))
        {
            if (sortedElements.Count == 0)
            {
                sortedElements.Add(element);
                continue;
            }

            if (sortedElements[sortedElements.Count - 1].Bounds.Right - 10 <= element.Bounds.Left)
            {
                sortedElements.Add(element);
            }
            else if (sortedElements[sortedElements.Count - 1].Bounds.Bottom - 10 > element.Bounds.Top)
            {
                // These are in the same column
                sortedElements.Insert(sortedElements.Count - 1, element);
            }
            else
            {
                sortedElements.Add(element);
            }
        }

        return sortedElements;
    }
}
