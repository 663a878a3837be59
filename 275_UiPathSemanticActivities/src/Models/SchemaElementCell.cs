/*
 * A schema element that is a table cell: it adds a column name and a link to its table, falls back
 * to the table's raw element, and stays a cell through Clone.
 */
using Newtonsoft.Json;
using System.Diagnostics;
using UiPath.Semantic.Activities.Extensions;
using UiPath.UIAutomationCore;

namespace UiPath.Semantic.Activities.Models;

#nullable enable

[DebuggerDisplay("Key={Key}, Column={ColumnName}, Table={Table.Key}, Value={Value}, Area={Bounds}")]
internal class SchemaElementCell : SchemaElement
{
    public SchemaElementCell()
    {
    }

    /// <summary>
    /// Uses the key as the column name as well.
    /// </summary>
    public SchemaElementCell(string key) : this(key, key)
    {
    }

    public SchemaElementCell(string key, string columnName) : base(key)
    {
        this.ColumnName = columnName;
    }

    public string ColumnName { get; init; }

    [JsonIgnore]
    public SchemaElementTable? Table { get; set; }

    [JsonIgnore]
    public string? TableKey => this.Table?.Key;

    /// <summary>
    /// When the cell has no raw element of its own, it uses the table's; it is null when there is
    /// no table.
    /// </summary>
    public override IRawElement? RawElement => base.RawElement ?? this.Table?.RawElement;

    /// <summary>
    /// RawElement is read through the override, so a cell without its own raw element passes the
    /// table's to the clone as its own, and the clone keeps the same Table.
    /// </summary>
    public override ISchemaElement Clone(string? key = null,
        Optional<string?> value = null,
        Optional<string?> transformation = null,
        Optional<string?> dateFormat = null)
    {
        return new SchemaElementCell(key ?? Key!, ColumnName)
        {
            Value = value == null ? Value : value.Value,
            RawValue = RawValue,
            Transformation = transformation == null ? Transformation : transformation.Value,
            DateFormat = dateFormat == null ? DateFormat : dateFormat.Value,
            Bounds = Bounds,
            RawElement = RawElement,
            RawLabel = RawLabel,
            PossibleDateFormats = PossibleDateFormats,
            RawKey = RawKey,
            KeyBounds = KeyBounds,
            PageIndex = PageIndex,
            Index = Index,
            Table = Table
        };
    }

    /// <summary>
    /// The column name comes from GetColumnName for an element already part of a table, and from
    /// its RawKey otherwise; the new cell is linked to the given table.
    /// </summary>
    public static SchemaElementCell? From(ISchemaElement element, SchemaElementTable table)
    {
        return new SchemaElementCell(
            element.Key!,
            columnName: element.IsPartOfTable() ? element.GetColumnName() : element.RawKey!)
        {
            Bounds = element.Bounds,
            DateFormat = element.DateFormat,
            RawElement = element.RawElement,
            RawLabel = element.RawLabel,
            PossibleDateFormats = element.PossibleDateFormats,
            RawKey = element.RawKey,
            KeyBounds = element.KeyBounds,
            PageIndex = element.PageIndex,
            RawValue = element.RawValue,
            Transformation = element.Transformation,
            Value = element.Value,
            Table = table
        };
    }
}
