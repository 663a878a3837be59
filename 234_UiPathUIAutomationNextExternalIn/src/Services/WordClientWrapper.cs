/*
 * Runs Word client calls on the thread pool to export to PDF, build a table schema from the
 * current selection, and write data tables back into the document. The factory creates one client
 * at construction, and every call reuses it. Detection stores the selection in WordDetectionData,
 * and WriteSchemaAsync takes it back. It then fills or replaces a single selected table, or
 * replaces the selection with new elements. Finally it moves the caret to the end of the resulting
 * range.
 */
using UiPath.Semantic.Activities.Models;
using UiPath.Word.Activities.Design.Client.Contracts;

namespace UiPath.UIAutomationNext.ExternalIntegrations.Services;

internal class WordClientWrapper
{
    private readonly IWordClient _wordClient;

    public WordClientWrapper(IWordClientFactory clientFactory) =>
        _wordClient = clientFactory.Create();

    /// <summary>
    /// Exports with a 0, 0 page range, then reads the selection to report the total page count and
    /// the visible page.
    /// </summary>
    public Task<PdfExportResult> ExportToPdfAsync(int windowHandle, string filePath, CancellationToken token) =>
        Task.Run(() =>
        {
            _wordClient.ExportToPdf(windowHandle, filePath, 0, 0);
            var selection = _wordClient.GetSelection(windowHandle, false);
            return new PdfExportResult
            {
                FilePath = filePath,
                PageCount = selection.TotalPageCount,
                CurrentPage = selection.VisiblePageNumber
            };

        }).WaitAsync(token);

    /// <summary>
    /// Page indexes are zero-based here and shifted by one for the client, so WordService's -1, -1
    /// becomes 0, 0.
    /// </summary>
    public Task ExportToPdfAsync(string wordFilePath, string filePath, int startPage, int endPage, CancellationToken token) =>
        Task.Run(() =>
        {
            _wordClient.ExportToPdf(wordFilePath, filePath, startPage + 1, endPage + 1);
        }, token);

    public Task<Schema> GetSchemaBySelectionAsync(int windowHandle, CancellationToken token) =>
    Task.Run(() =>
        {
            var selection = _wordClient.GetSelection(windowHandle, true);
            // Detection data is built once before the check, so both returned schemas carry the
            // same selection.
            var detectionData = new WordDetectionData { Selection = new WordDocumentRange { Range = selection } };

            if (selection.Elements.Count != 1 ||
                selection.Elements.First() is not IWordTableElement { Table.Rows.Count: > 0 } table ||
                table.Table.Rows[0].ItemArray.All(x => x.ToString().IsNullOrWhiteSpace()))// selection is not a single table element with a header row
            {
                return new Schema(
                    DetectionType.WordDocument,
                    Array.Empty<SchemaElement>(),
                    Array.Empty<SchemaElementTable>(),
                    null)
                {
                    DetectionData = detectionData
                };
            }

            // Only columns are created from the header row. The table's data rows are not copied.
            var structure = new DataTable();

            table.Table
                .GetFirstRowAsColumnNames()
                .ForEach(x => structure.Columns.Add(x));

            var schemaTable = structure.ToSchemaElementTable();
            return new Schema(
                DetectionType.WordDocument,
                Array.Empty<SchemaElement>(),
                new[] { schemaTable },
                null)
            {
                DetectionData = detectionData
            };
        }).WaitAsync(token);


    /// <summary>
    /// A wrong range type or a null Range throws before the try block, so the caret is not moved in
    /// those cases.
    /// </summary>
    public Task WriteSchemaAsync(int windowHandle, IDocumentRange selection, DataTable[] dataTables, CancellationToken token) =>
        Task.Run(() =>
        {
            if (selection is not WordDocumentRange r)
            {
                throw new ArgumentException("Selection is not valid.", nameof(selection));
            }

            if (r.Range == null)
            {
                throw new ArgumentNullException(nameof(r.Range));
            }

            try
            {
                if (r.Range.Elements.Count == 1 &&
                    r.Range.Elements[0] is IWordTableElement table) // exactly 1 table is selected in word, merge its columns with the first table
                {
                    // OrderBy on a bool sorts false first, so a non-plain table is preferred. An
                    // empty dataTables array makes First throw.
                    var sourceTable = dataTables.OrderBy(x => x is PlainElementsDataTable).First();

                    if (table.Table.Rows.Count > 0 && table.Table.Rows[0].ItemArray.Any(x => !x.ToString().IsNullOrWhiteSpace()))
                    {
                        var sourceTableColumns = sourceTable.Columns.OfType<DataColumn>().Select(x => x.ColumnName).ToHashSet();

                        var appendTable = new DataTable();
                        table.Table.GetFirstRowAsColumnNames().ForEach(x => appendTable.Columns.Add(x));

                        if (sourceTableColumns.Any())
                        {
                            var commonColumns = sourceTableColumns.Where(x => appendTable.Columns.Contains(x)).ToList();
                            // Select() with no filter returns every source row. Each row is copied
                            // into the Word table's header layout, and unmatched columns stay
                            // empty.
                            foreach (DataRow row in sourceTable.Select())
                            {
                                var newRow = appendTable.NewRow();
                                foreach (var sourceTableColumn in commonColumns)
                                {
                                    newRow[sourceTableColumn] = row[sourceTableColumn];
                                }
                                appendTable.Rows.Add(newRow);
                            }

                            // colCount holds the Word table's row count before the append.
                            var colCount = table.Table.Rows.Count;
                            // AppendToTable returns a new range. The loop then trims that range's
                            // table object back to colCount rows. For example, 3 rows before and 2
                            // appended gives 5, and RemoveAt(3) runs twice.
                            r.Range = _wordClient.AppendToTable(windowHandle, r.Range, appendTable);
                            var wordTable = ((IWordTableElement)r.Range.Elements[0]).Table;
                            while (wordTable.Rows.Count > colCount)
                            {
                                wordTable.Rows.RemoveAt(colCount);
                            }
                            return true;
                        }

                        // With no source columns nothing is appended. The finally block still
                        // runs.
                        return false;
                    }
                    else
                    {
                        // A table with an empty or blank header row is replaced by a new table
                        // whose first row holds the source column names.
                        var dtWithColumnNamesRow = sourceTable.UseColumnNamesAsFirstRow();
                        var element = _wordClient.CreateElement(dtWithColumnNamesRow);
                        r.Range = _wordClient.ReplaceRange(windowHandle, r.Range, new[] { element });
                        return true;
                    }
                }

                // Any other selection is replaced by new elements in dataTables order: text for
                // plain-elements tables, tables for the rest. This includes a table selected
                // together with other elements.
                var elements = new List<IWordElement>();

                foreach (var dataTable in dataTables)
                {
                    if (dataTable is PlainElementsDataTable plainElements)
                    {
                        var text = plainElements.GetTableAsText();
                        elements.Add(_wordClient.CreateElement(text));
                    }
                    else
                    {
                        var dtWithColumnNamesRow = dataTable.UseColumnNamesAsFirstRow();
                        elements.Add(_wordClient.CreateElement(dtWithColumnNamesRow));
                    }
                }

                // Storing the returned range lets the finally block use the new end position.
                r.Range = _wordClient.ReplaceRange(windowHandle, r.Range, elements);
                return true;
            }
            finally
            {
                // Runs after every return and after any client exception inside the try. It
                // collapses the selection to the end of whichever Range is current.
                _wordClient.Select(windowHandle, r.Range.SelectionEnd, r.Range.SelectionEnd);
            }

        }).WaitAsync(token);
}
