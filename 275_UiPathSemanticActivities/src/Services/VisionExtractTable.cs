/*
 * Matches tables found by computer vision on a screenshot with HTML table elements in a DOMCache,
 * and extracts their contents into DataTables. For each detected table, CollectTablesByCVAsync
 * picks the DOM table element that best covers it and finds a usable cell inside. It hands that
 * cell's node to ExtractDataTableAsync, which gets metadata and page data from the data extraction
 * service. A matched element receives the extracted table, and its type is changed to Table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.Semantic.Activities.Services.Js;
using UiPath.UIAutomationNext;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Logger;

namespace UiPath.Semantic.Activities.Services;

internal class DOMTableData
{
    public WebElementData Table { get; set; }
    public List<WebElementData> Columns { get; set; }
    public List<string> ColumnLabels { get; set; }
    public List<List<WebElementData>> Rows { get; set; }

    public int RowsCount => Rows?.Count ?? 0;
    /// <summary>
    /// Falls back from Columns to ColumnLabels and then to the longest row. The nullable Max
    /// returns null for an empty Rows list, which gives 0.
    /// </summary>
    public int ColumnsCount => Columns?.Count ?? ColumnLabels?.Count ?? Rows?.Max(r => (int?)r.Count) ?? 0;
}

internal class DOMTableExtractionService : IDOMTableExtractionService
{
    private readonly IDataExtractionService _dataExtractionService;
    private readonly ITelemetryService _telemetryService;
    private readonly ITaggedLogger _logger;

    public DOMTableExtractionService(IDataExtractionService dataExtractionService, ITelemetryService telemetryService, ITaggedLoggerFactory factory)
    {
        _dataExtractionService = dataExtractionService;
        _telemetryService = telemetryService;
        _logger = factory.Create<DOMTableExtractionService>();
    }

    public async Task CollectTablesByCVAsync(DOMCache cache, CancellationToken token)
    {
        if (cache.CVData?.Tables == null)
        {
            return;
        }
        var cvTables = cache.CVData.Tables.Where(t => t.Rows.Count > 0);
        foreach (var cvTable in cvTables)
        {
            var center = cvTable.Area.Center();
            WebElementData tableCandidate = null;
            // Candidates are DOM tables whose region contains the detected table's center,
            // smallest first. The region is clipped to the image area. A candidate replaces the
            // previous one when it lies inside the detected area or is similar to it at 0.7, so
            // the largest qualifying one wins. The scan stops at the first region that encloses
            // the whole detected area.
            foreach (var element in cache.Elements.Where(e => e.IsTableByTag() && e.AbsoluteRegion.Contains(center)).OrderBy(e => e.AbsoluteRegion.Area()))
            {
                var region = element.AbsoluteRegion;
                region.Intersect(cache.CVData.ImageArea);
                if (cvTable.Area.Contains(region) || cvTable.Area.IsSimilar(region, 0.7))
                {
                    tableCandidate = element;
                }
                if (region.Contains(cvTable.Area))
                {
                    break;
                }
            }
            if (tableCandidate != null)
            {
                // Extraction starts from the first cell larger than 5 by 5 pixels that has text
                // itself or has a visible text or input descendant.
                var tableDataCell = cache.GetChildren(tableCandidate,
                    td => td.IsTableCellByTag() && td.AbsoluteRegion is var r && r.Width > 5 && r.Height > 5 && (td.IsValidTextElement() ||
                        cache.GetChildren(td, e => !e.IsHidden && (e.IsValidTextElement() || e.IsInputElement())).FirstOrDefault() != null)).FirstOrDefault();
                if (tableDataCell?.Node != null)
                {
                    tableCandidate.ExtractedTable = await ExtractDataTableAsync(tableDataCell.Node, token);
                    tableCandidate.ElementType = UIElementType.Table;
                    tableCandidate = null;
                }
            }
        }
    }

    /// <summary>
    /// Returns null when metadata is missing, the token is cancelled, or no table metadata is
    /// produced. It also returns null when extraction fails or no rows or columns remain after
    /// empty ones are removed. Exceptions are sent to telemetry, and null is returned.
    /// </summary>
    private async Task<DataTable> ExtractDataTableAsync(IUiNodeX table, CancellationToken token)
    {
        try
        {
            var column = new SemanticDataSourceColumn { Nodes = [table] };
            var metadata = await _dataExtractionService.GetMetadataAsync([column], true);
            if (metadata == null || token.IsCancellationRequested)
            {
                return null;
            }

            var dataContainer = _dataExtractionService.GetNativeTableContainer(metadata);
            var tableMetadata = _dataExtractionService.GetNativeTableMetadata(metadata);
            if (string.IsNullOrWhiteSpace(tableMetadata))
            {
                return null;
            }

            var dataTable = new DataTable();
            var result = await _dataExtractionService.ExtractPageDataAsync(dataContainer, dataTable, tableMetadata, TimeoutToken.FromCancellationToken(token));
            if (!result)
            {
                return null;
            }

            dataTable.RemoveEmptyColumns().RemoveEmptyRows();
            if (dataTable.Columns.Count > 0 && dataTable.Rows.Count > 0)
            {
                return dataTable;
            }
        }
        catch (Exception e)
        {
            _telemetryService.SendException(e);
        }
        return null;
    }
}
