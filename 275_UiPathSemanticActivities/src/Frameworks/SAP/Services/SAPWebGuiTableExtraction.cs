/*
 * Builds a structured table from an SAP Web GUI table element. Header elements are the children
 * whose raw SAP type appears in the table-row matching rule, and their column index and tooltip
 * are read in batched driver calls. Each child with a driver node and non-negative row and column
 * attributes becomes a cell. Cells are grouped into rows and laid out along the distinct column
 * indexes, with header labels in the same order. HTMLTableExtractor turns the result into
 * ExtractedTable, the data is kept as SAP framework info, and the table's children are then
 * ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Frameworks.SAP.Models;
using UiPath.Semantic.Activities.Services;
using UiPath.Semantic.Activities.Services.Js;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Models;

namespace UiPath.Semantic.Activities.Frameworks.SAP.Services;

internal class SAPWebGuiTableExtraction
{
    private readonly IDriverService _driverService;

    public SAPWebGuiTableExtraction(IDriverService driverService)
    {
        _driverService = driverService;
    }

    public async Task ExtractTables(DOMCache cache, SapMatchData sapMatchData, WebElementData table, CancellationToken token)
    {
        var allTableChildElements = cache.GetChildren(table).ToList();
        var elementsWithDriverNode = allTableChildElements
            .Where(ce => ce.Node is not null).ToList();

        // Only the first rule whose ElementType is TableRow is used to recognise headers; without
        // such a rule no table is built.
        var columns = await GetTableColumns(allTableChildElements, sapMatchData.MatchingAttributes.FirstOrDefault(ma => ma.ElementType == UIElementType.TableRow));
        // On this early return the table gets no ExtractedTable and none of its children are
        // ignored.
        if (columns == null || !columns.Any())
        {
            return;
        }
        
        var tableCells = await GetTableCells(elementsWithDriverNode, token);
        // Distinct keeps first-seen order and the cells are sorted by extraction id, e.g. cells in
        // columns 3, 1, 3, 2 give the order 3, 1, 2; rows and labels both use this sequence, which
        // keeps them aligned.
        var tableCellColumns = tableCells.Select(cell => cell.Column).Distinct();

        var htmlTable = new DOMTableData
        {
            Table = table,
            Rows = tableCells
                .GroupBy(c => c.Row)
                .Select(group => ExtractCellsForRow(cache, group, tableCellColumns))
                .ToList(),
            ColumnLabels = ExtractColumnNames(columns, tableCellColumns)
        };
            
        table.ExtractedTable = await HTMLTableExtractor.GenerateTableAsync(_driverService, htmlTable, new GenerateTableSettings()
        {
            ValueProvider = HTMLTableExtractor.DefaultValueProvider,
            TextAttribute = UiNodeAttribute.Text,
        });
        table.FrameworkInfo = new SAPTableFrameworkInfo
        {
            TableData = htmlTable
        };
        // Every child, headers included, is ignored only after the table data has been built from
        // them.
        allTableChildElements.ForEach(e => e.Ignore());
    }
    
    /// <summary>
    /// Returns null when there is no rule or no header matches. A header's InnerText is replaced by
    /// its tooltip whenever one is returned, even if its column index is then rejected.
    /// </summary>
    private async Task<List<SAPWebGuiColumn>?> GetTableColumns(IEnumerable<WebElementData> elements, SapAttributeMatching? sapAttributeMatching)
    {
        if (sapAttributeMatching == null)
        {
            return null;
        }

        var columnElements = elements.Where(e =>
            e.FrameworkInfo is SAPFrameworkInfo si && sapAttributeMatching.Values.Contains(si.RawElementType)).ToList();

        if (!columnElements.Any())
        {
            return null;
        }

        var columnIndex =
            await _driverService.GetAttributeAsync<string>(columnElements.Select(ce => ce.Node), UiNodeAttribute.SAPWebCellColumn);
        var innerText = await _driverService.GetAttributeAsync<string>(columnElements.Select(ce => ce.Node), UiNodeAttribute.SAPWebColumnTooltip);

        var result = new List<SAPWebGuiColumn>();
        columnElements.ForEach(ce =>
        {
            if (innerText.TryGetValue(ce.Node, out var columnInnerText))
            {
                ce.InnerText = columnInnerText;
            }

            // Headers whose column attribute is missing, blank, non-numeric or negative are left
            // out of the result.
            if (columnIndex.TryGetValue(ce.Node, out var ci)
                && !string.IsNullOrWhiteSpace(ci) && int.TryParse(ci, out var columnIndexInt)
                && columnIndexInt >= 0)
            {
                result.Add(new SAPWebGuiColumn
                {
                    Element = ce,
                    Column = columnIndexInt
                });
            }
        });
        return result;
    }
    
    private async Task<List<SAPTableCell>> GetTableCells(IReadOnlyCollection<WebElementData> elementsWithDriverNode, CancellationToken token)
    {
        var cellColumns = await _driverService.GetAttributeAsync<string>(elementsWithDriverNode.Select(ce => ce.Node), UiNodeAttribute.SAPWebCellColumn);
        token.ThrowIfCancellationRequested();
        var cellRowIndexes = await _driverService.GetAttributeAsync<string>(elementsWithDriverNode.Select(ce => ce.Node), UiNodeAttribute.SAPWebCellRow);
        token.ThrowIfCancellationRequested();

        var tableCells = new List<SAPTableCell>();
        // Ordering by extraction id fixes the order in which rows and columns are first seen.
        foreach (var cell in elementsWithDriverNode.OrderBy(c => c.ElementExtractionId))
        {
            // A cell is kept only when both its row and column parse as non-negative integers; a
            // null dictionary from the driver also skips it.
            if (cellColumns?.TryGetValue(cell.Node, out var cellColumn) != true || string.IsNullOrWhiteSpace(cellColumn)
                || !int.TryParse(cellColumn, out var cellColumnInt))
            {
                continue;
            }

            if (cellRowIndexes?.TryGetValue(cell.Node, out var cellRow) != true || string.IsNullOrWhiteSpace(cellRow)
                || !int.TryParse(cellRow, out var cellRowInt) || cellColumnInt < 0 || cellRowInt < 0)
            {
                continue;
            }

            tableCells.Add(new SAPTableCell()
            {
                Cell = cell,
                Column = cellColumnInt,
                Row = cellRowInt,
            });
        }

        return tableCells;
    }

    /// <summary>
    /// Returns one entry per column index, with null where the row has no cell in that column, so
    /// all rows have the same width; when cells share a column, the first in extraction order wins.
    /// </summary>
    private static List<WebElementData?> ExtractCellsForRow(
        DOMCache cache, IEnumerable<SAPTableCell> group, IEnumerable<int> cellColumns)
    {
        var tableCellsInRow = group.ToList();
        var toReturn = new List<WebElementData?>();
        foreach (var columnIndex in cellColumns)
        {
            var rowCell = tableCellsInRow.FirstOrDefault(c => c.Column == columnIndex)?.Cell;
            // A non-input cell is replaced by its first input child if it has one; otherwise the
            // cell itself is kept.
            if (rowCell is not null && !rowCell.IsInputElement())
            {
                rowCell = cache.GetChildren(rowCell)?.FirstOrDefault(c => c.IsInputElement()) ?? rowCell;
            }
            toReturn.Add(rowCell);
        }

        return toReturn;
    }

    /// <summary>
    /// A column with no header reuses the label of the nearest earlier labelled column, e.g.
    /// headers for 0 and 2 with columns 0, 1, 2 give [h0, h0, h2]; an unlabelled first column gives
    /// null.
    /// </summary>
    private static List<string?> ExtractColumnNames(IReadOnlyList<SAPWebGuiColumn> columns, IEnumerable<int> cellColumns)
    {
        var toReturn = new List<string?>();
        WebElementData? lastElement = null;
        foreach (var columnIndex in cellColumns)
        {
            var column = columns.FirstOrDefault(c => c.Column == columnIndex);
            var element = column?.Element;
            if (element is not null)
            {
                toReturn.Add(element.InnerText);
                lastElement = element;
            }
            else if (lastElement is null)
            {
                toReturn.Add(null);
            }
            else
            {
                toReturn.Add(lastElement.InnerText);
            }
        }

        return toReturn;
    }

    /// <summary>
    /// Pairs a header element with its parsed column index.
    /// </summary>
    private class SAPWebGuiColumn
    {
        public WebElementData? Element { get; init; }
        public int Column { get; init; }
    }
}
