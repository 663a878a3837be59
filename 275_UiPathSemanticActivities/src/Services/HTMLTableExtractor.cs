/*
 * Turns an HTML table found in a DOMCache into a grid of header and row elements, then into a
 * DataTable. ExtractTable finds the table-tagged element; when it has table-tagged children and
 * inner extraction is on, each child is extracted separately and the results are merged side by
 * side. GenerateTableAsync can first load the text of header (and, with a value provider, cell)
 * nodes in one driver call. It then builds deduplicated column names and fills rows through the
 * value provider. Both stages read init-only settings records whose Default gives their stated
 * defaults.
 */
using System.Data;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Services.Js;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Extensions;
using UiPath.UIAutomationNext.Models;

namespace UiPath.Semantic.Activities.Services;

internal static class HTMLTableExtractor
{
    /// <summary>
    /// Used when RowFilter is null, so every TR row is kept.
    /// </summary>
    private static readonly Func<WebElementData, bool> s_defaultRowFilter = _ => true;
    /// <summary>
    /// Blank header names become this, followed by a counter suffix.
    /// </summary>
    private const string DefaultColumnName = "Column";

    public static DOMTableData ExtractTable(
        DOMCache cache,
        WebElementData tableElement,
        HTMLTableExtractorSettings? settings = null)
    {
        // Null settings mean inner table extraction on, no first-row header fallback and no row
        // filter.
        settings ??= HTMLTableExtractorSettings.Default;
        if (tableElement == null)
        {
            return null;
        }

        // When the element is not itself a table tag, the first table-tagged child is used; none
        // yields null.
        var tableByTag = tableElement.IsTableByTag()
            ? tableElement
            : cache.GetChildren(tableElement, child => child.IsTableByTag()).FirstOrDefault();

        if (tableByTag == null)
        {
            return null;
        }

        // Get internal tables of the table element
        var innerTablesData = cache.GetChildren(tableByTag, child => child.IsTableByTag()).ToList();

        // More complex scenario: table element has multiple inner tables elements
        // Extract each table individually then merge them to keep a consistent table structure
        if (settings.EnableInnerTableExtraction && innerTablesData.Any())
        {
            // Each inner table gets its own header detection and padding before merging.
            var tables = innerTablesData.Select(internalTable => ExtractTableInternal(cache, internalTable, settings)).ToList();
            var mergedTable = MergeTables(tables);
            if (mergedTable != null)
            {
                // The merged result points back at the element the caller passed in.
                mergedTable.Table = tableElement;
            }
            return mergedTable;
        }

        // With no inner tables, extraction runs on tableElement as passed.
        return ExtractTableInternal(cache, tableElement, settings);
    }

    /// <summary>
    /// Columns are concatenated and row i joins each table's row i, padding a shorter table with
    /// ColumnsCount nulls; for example, tables of 2 columns by 3 rows and 1 column by 1 row give 3
    /// columns, with rows 1 and 2 ending in null. Null, empty or any null-Columns input returns
    /// null.
    /// </summary>
    public static DOMTableData MergeTables(List<DOMTableData> tables)
    {
        if (tables == null)
        {
            return null;
        }

        if (!tables.Any() || tables.Any(table => table.Columns == null))
        {
            return null;
        }

        var header = tables.SelectMany(table => table.Columns).ToList();
        var rows = new List<List<WebElementData>>();

        var maxRows = tables.Max(t => t.RowsCount);
        for (var rIdx = 0; rIdx < maxRows; rIdx++)
        {
            var row = new List<WebElementData>();

            foreach (var currenTable in tables)
            {
                if (currenTable.Rows?.Count > rIdx)
                {
                    row.AddRange(currenTable.Rows[rIdx]);
                }
                else
                {
                    row.AddRange(Enumerable.Repeat<WebElementData>(null, currenTable.ColumnsCount));
                }
            }

            rows.Add(row);
        }

        return new DOMTableData
        {
            Columns = header,
            Rows = rows
        };
    }

    public static async Task<DataTable> GenerateTableAsync(
        IDriverService driverService,
        DOMTableData tableData,
        GenerateTableSettings? settings = null)
    {
        // Null is returned only when tableData is null or both Columns and ColumnLabels are null.
        if (tableData?.Columns == null && tableData?.ColumnLabels == null)
        {
            return null;
        }

        settings ??= GenerateTableSettings.Default;

        // Text is fetched before naming columns because GetColumnNames reads InnerText when there
        // is no value provider.
        if (settings.EnablePopulateInnerText)
        {
            await PopulateInnerText(driverService, tableData, settings.ValueProvider != null, settings.TextAttribute);
        }

        // create data table representation of the html table or of the list
        var table = new DataTable();
        GetColumnNames(tableData, settings.ValueProvider)
            .DeduplicateColumnNames()
            .ForEach(column => { table.Columns.Add(column); });

        // Without a value provider only the column header is built and no cleanup runs.
        if (settings.ValueProvider == null || tableData.Rows == null)
        {
            return table;
        }

        foreach (var rowData in tableData.Rows)
        {
            var dataRow = table.NewRow();
            // Cells map to columns by position; extraction pads every row to the column count, so
            // indices line up.
            rowData.ForEachWithIndex((value, idx) => { dataRow[idx] = settings.ValueProvider(value); });

            table.Rows.Add(dataRow);
        }

        return table.RemoveEmptyRows().RemoveEmptyColumns(true);
    }

    /// <summary>
    /// Checkbox and radio cells yield their selection state, others their text; null padding cells
    /// stay null.
    /// </summary>
    public static object? DefaultValueProvider(WebElementData? element)
    {
        if (element == null)
        {
            return null;
        }

        return element.ElementType switch
        {
            UIElementType.Checkbox or
            UIElementType.Radio =>
                element.IsSelected,
            _ =>
                element.InnerText,
        };
    }

    private static DOMTableData ExtractTableInternal(DOMCache cache, WebElementData tableElement, HTMLTableExtractorSettings settings)
    {
        var tableData = new DOMTableData { Table = tableElement };

        // Extract rows of the table element (TR elements)
        var rowsData = cache.GetChildren(tableElement, child => child.IsTableRowByTag() && (settings.RowFilter ?? s_defaultRowFilter)(child))
                             .Select(row => cache.GetChildren(row, cell => cell.IsTableCellByTag() || cell.IsTableCellHeaderByTag()).ToList())
                             .ToList();

        // The widest row sets the column count; no rows gives 0.
        var columnsCount = rowsData.Count > 0 ? rowsData.Max(cv => cv.Count) : 0;

        // Try and extract header row of the table data (THEAD or TH row)
        var headerRowIndex = rowsData.FindIndex(row => row.Count > 0 && row[0].IsTableCellHeaderByTag());
        if (headerRowIndex < 0 && settings.UseFirstRowAsHeaderRow && rowsData.Count > 0)
        {
            headerRowIndex = 0;
        }

        if (headerRowIndex >= 0)
        {
            // This is the same list held in rowsData, so padding below extends that row in place.
            tableData.Columns = rowsData[headerRowIndex];

            if (tableData.ColumnsCount < columnsCount)
            {
                tableData.Columns.AddRange(Enumerable.Repeat<WebElementData>(null, columnsCount - tableData.ColumnsCount));
            }
        }
        else
        {
            // Without a header, Columns holds one null per column.
            tableData.Columns = Enumerable.Repeat<WebElementData>(null, columnsCount).ToList();
        }

        var rows = new List<List<WebElementData>>();
        // Skip(0) keeps all rows when there is no header; otherwise the header and any rows above
        // it are dropped.
        foreach (var row in rowsData.Skip(headerRowIndex + 1))
        {
            // extract the row data.
            if (row.Count != columnsCount)
            {
                // Handle only missing data cases
                rows.Add(row.Concat(Enumerable.Repeat<WebElementData>(null, columnsCount - row.Count)).ToList());
                continue;
            }

            rows.Add(row);
        }

        tableData.Rows = rows;
        return tableData;
    }

    /// <summary>
    /// A name already seen gets its counter incremented as a suffix, and each emitted name is
    /// registered at 0. Tracing ["A","A",null,null] gives A, A1, Column1, Column2, since "Column"
    /// is pre-registered and a bare "Column" is never emitted.
    /// </summary>
    private static IEnumerable<string?> DeduplicateColumnNames(this IEnumerable<string?> columnNames)
    {
        var columnNameCounter = new Dictionary<string, int> { [DefaultColumnName] = 0 };
        var deduplicatedColumnNameList = new List<string>();

        foreach (var columnName in columnNames)
        {
            var colName = string.IsNullOrWhiteSpace(columnName) ? DefaultColumnName : columnName;
            if (columnNameCounter.ContainsKey(colName))
            {
                colName = $"{colName}{++columnNameCounter[colName]}";
            }

            columnNameCounter[colName] = 0;
            deduplicatedColumnNameList.Add(colName);
        }

        return deduplicatedColumnNameList;
    }

    private static async Task PopulateInnerText(IDriverService driverService, DOMTableData tableData, bool extractWithRows, UiNodeAttribute textAttribute)
    {
        // Header elements are always read; cells are added only when rows will be filled by a
        // value provider.
        var columnElements = tableData.Columns?.AsEnumerable() ?? Enumerable.Empty<WebElementData>();
        if (extractWithRows && tableData.Rows != null)
        {
            columnElements = columnElements.Concat(tableData.Rows.SelectMany(r => r));
        }

        // Null padding cells and elements without a Node are skipped, and the batched result is
        // looked up by node.
        var validElements = columnElements
            .Where(e => e?.Node != null)
            .ToList();

        var innerText = await driverService.GetAttributeAsync<string>(validElements.Select(e => e.Node), textAttribute);
        validElements.ForEach(element => element.InnerText = innerText[element.Node]);
    }
    private static IEnumerable<string?> GetColumnNames(DOMTableData tableData, Func<WebElementData, object?>? valueProvider)
    {
        // A value provider's result is converted with ToString; otherwise the already populated
        // InnerText is used.
        var columnValues = tableData.Columns?.Select(c => valueProvider == null ? c?.InnerText : valueProvider(c)?.ToString()).ToList();
        if (columnValues != null && columnValues.Any())
        {
            return columnValues;
        }

        // An empty or null header falls back to ColumnLabels, else to ColumnsCount null names that
        // deduplication turns into Column1, Column2 and so on.
        return tableData.ColumnLabels ?? Enumerable.Repeat<string?>(default, tableData.ColumnsCount);
    }
}

/// <summary>
/// Defaults populate text from the InnerText attribute and set no value provider, so
/// GenerateTableAsync then returns columns only.
/// </summary>
internal record GenerateTableSettings
{
    private readonly Func<WebElementData, object?>? _valueProvider;
    private readonly bool _enablePopulateInnerText = true;
    private readonly UiNodeAttribute _textAttribute = UiNodeAttribute.InnerText;

    public Func<WebElementData, object?>? ValueProvider
    {
        get
        {
            return _valueProvider;
        }

        init
        {
            _valueProvider = value;
        }
    }

    public bool EnablePopulateInnerText
    {
        get
        {
            return _enablePopulateInnerText;
        }

        init
        {
            _enablePopulateInnerText = value;
        }
    }

    public UiNodeAttribute TextAttribute
    {
        get
        {
            return _textAttribute;
        }

        init
        {
            _textAttribute = value;
        }
    }

    /// <summary>
    /// Each access builds a fresh instance.
    /// </summary>
    public static GenerateTableSettings Default => new();
}
