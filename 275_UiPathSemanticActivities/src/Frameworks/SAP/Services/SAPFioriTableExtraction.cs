/*
 * Builds a grid for an SAP Fiori table from the child elements the cache returns for it. Elements
 * whose raw type is sap.m.Column give the column headers. Elements whose driver nodes report
 * integer UI5 cell column and row attributes become cells. Cells are reduced to one per position
 * and grouped into rows padded across the observed column range. HTMLTableExtractor then generates
 * the table's ExtractedTable, the raw grid is stored in SAPTableFrameworkInfo, and all child
 * elements are marked ignored.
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
using UiPath.UIAutomationNext.Models;

namespace UiPath.Semantic.Activities.Frameworks.SAP.Services
{
    internal class SAPFioriTableExtraction
    {
        private readonly IDriverService _driverService;

        public SAPFioriTableExtraction(IDriverService driverService)
        {
            _driverService = driverService;
        }

        public async Task ExtractTables(DOMCache cache, SapMatchData sapMatchData,
            WebElementData table,
            CancellationToken token)
        {
            var allTableChildElements = cache.GetChildren(table).ToList();

            var elementsWithDriverNode = allTableChildElements
                .Where(ce => ce.Node != null)
                .ToList();

            var columns = GetTableColumns(allTableChildElements);

            // With no Column elements the table is left untouched and its children are not
            // ignored.
            if (!columns.Any())
            {
                return;
            }

            // Groups cells by column and row and keeps, for each position, the one with the lowest
            // ElementExtractionId.
            var cells = (await GetTableCells(elementsWithDriverNode, token))
                .GroupBy(g => $"{g.Column},${g.Row}")
                .SelectMany(g => g.ToList().OrderBy(v => v.Cell.ElementExtractionId).Take(1))
                .ToList();

            // The grid spans the columns actually seen in cells. With no cells the range defaults
            // to 0 through columns.Count.
            var minColumn = cells.Any() ? cells.Min(c => c.Column) : 0;
            var maxColumn = cells.Any() ? cells.Max(c => c.Column) : columns.Count;

            var htmlTable = new DOMTableData()
            {
                Table = table,
                Rows = cells?.GroupBy(c => c.Row).Select(group => ExtractCellsForRow(group, minColumn, maxColumn)).ToList(),
                ColumnLabels = ExtractColumnNames(columns, Math.Min(maxColumn + 1 - minColumn, columns.Count)),
            };

            table.ExtractedTable = await HTMLTableExtractor.GenerateTableAsync(_driverService, htmlTable,
                new GenerateTableSettings()
                {
                    ValueProvider = HTMLTableExtractor.DefaultValueProvider,
                });

            table.FrameworkInfo = new SAPTableFrameworkInfo()
            {
                TableData = htmlTable,
            };

            // Marked ignored once the table has absorbed them.
            allTableChildElements.ForEach(e => e.Ignore());
        }

        private List<WebElementData> GetTableColumns(IEnumerable<WebElementData> elements)
        {
            // Columns are recognized only through SAPFrameworkInfo. Elements without it are
            // excluded.
            var columns = elements.Where(e => (e.FrameworkInfo as SAPFrameworkInfo)?.RawElementType == "sap.m.Column").ToList();
            return columns;
        }

        private async Task<List<SAPTableCell>> GetTableCells(List<WebElementData> elementsWithDriverNode,
            CancellationToken token)
        {
            // Two batched attribute reads, with cancellation checked after each.
            var ui5CellColumns = await _driverService.GetAttributeAsync<string>(
                elementsWithDriverNode.Select(ce => ce.Node),
                UiNodeAttribute.Ui5CellColumn);

            token.ThrowIfCancellationRequested();

            var ui5CellRows = await _driverService.GetAttributeAsync<string>(
                elementsWithDriverNode.Select(ce => ce.Node),
                UiNodeAttribute.Ui5CellRow);

            token.ThrowIfCancellationRequested();

            var elements = new List<SAPTableCell>();

            // An element becomes a cell only when both attributes are present and parse as
            // integers. Iterating in ElementExtractionId order keeps the output order stable.
            foreach (var e in elementsWithDriverNode.OrderBy(c => c.ElementExtractionId))
            {
                if (ui5CellColumns?.TryGetValue(e.Node, out var column) == true && !string.IsNullOrWhiteSpace(column) && int.TryParse(column, out var cellColumn))
                {
                    if (ui5CellRows is not null && ui5CellRows.TryGetValue(e.Node, out var row)
                       && !string.IsNullOrWhiteSpace(row) && int.TryParse(row, out var cellRow))
                    {
                        elements.Add(new SAPTableCell()
                        {
                            Cell = e,
                            Column = cellColumn,
                            Row = cellRow,
                        });
                    }
                }
            }

            return elements;
        }

        private static List<WebElementData> ExtractCellsForRow(IEnumerable<SAPTableCell> group,
            int minCell, int maxCell)
        {
            var cells = group.ToList();
            var rowCells = new List<WebElementData>();

            // Adds one slot per column index from minCell to maxCell inclusive. A null fills any
            // column with no cell, so the rows stay aligned with the labels.
            for (var currentCellIdx = minCell; currentCellIdx <= maxCell; currentCellIdx++)
            {
                var currentCell = cells.FirstOrDefault(c => c.Column == currentCellIdx);
                rowCells.Add(currentCell?.Cell);
            }

            return rowCells;
        }

        /// <summary>
        /// Requires count to be no larger than columns.Count, which the caller's Math.Min
        /// guarantees. A null column entry repeats the previous column's text, or null if there is
        /// none yet.
        /// </summary>
        private static List<string> ExtractColumnNames(List<WebElementData> columns, int count)
        {
            var labels = new List<string>();
            WebElementData previousElement = null;

            for (var columnIndex = 0; columnIndex < count; columnIndex++)
            {
                var currentColumn = columns[columnIndex];

                if (currentColumn is not null)
                {
                    labels.Add(currentColumn.InnerText);
                    previousElement = currentColumn;
                    continue;
                }

                if (previousElement is null)
                {
                    labels.Add(null);
                    continue;
                }

                labels.Add(previousElement.InnerText);
            }

            return labels;
        }
    }
}
