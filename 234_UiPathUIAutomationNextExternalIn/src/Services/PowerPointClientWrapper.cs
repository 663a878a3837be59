/*
 * Runs PowerPoint client calls on the thread pool to export to PDF, build a table schema from the
 * current selection, and write data tables back into a slide. The factory creates one client at
 * construction, and every method reuses it. Schema detection stores the raw selection in its
 * detection data. WriteSchemaAsync expects that same range back and uses it to choose one of three
 * actions: fill a selected table, insert text into a selected text element, or add new elements to
 * the slide.
 */
using UiPath.Presentations.Activities.Design.Client;
using UiPath.Presentations.Activities.Design.Client.Contracts;
using UiPath.Semantic.Activities.Models;

namespace UiPath.UIAutomationNext.ExternalIntegrations.Services;

internal class PowerPointClientWrapper
{
    private readonly IPowerPointClient _pptClient;

    public PowerPointClientWrapper(IPowerPointClientFactory clientFactory) =>
        _pptClient = clientFactory.Create();

    /// <summary>
    /// Exports with a 0, 0 slide range, then reads the window's selection to report the slide count
    /// and current slide. WaitAsync only stops the await on cancellation, and the background call
    /// keeps running.
    /// </summary>
    public Task<PdfExportResult> ExportToPdfAsync(int windowHandle, string filePath, CancellationToken token) =>
        Task.Run(() =>
        {
            _pptClient.ExportToPdf(windowHandle, filePath, 0, 0);
            var selection = _pptClient.GetSelection(windowHandle);
            return new PdfExportResult
            {
                FilePath = filePath,
                PageCount = selection.SlideCount,
                CurrentPage = selection.SlideNumber
            };

        }).WaitAsync(token);

    /// <summary>
    /// Slide indexes arrive zero-based and are shifted by one for the client. The services' -1, -1
    /// therefore becomes 0, 0, the same range the window overload passes. The token only stops the
    /// task from starting.
    /// </summary>
    public Task ExportToPdfAsync(string pptFilePath, string filePath, int startSlide, int endSlide, CancellationToken token) =>
        Task.Run(() =>
        {
            _pptClient.ExportToPdf(pptFilePath, filePath, startSlide + 1, endSlide + 1);
        }, token);

    /// <summary>
    /// A table schema is produced only when the selection is exactly one table whose first row has
    /// at least one non-blank cell. The text of that row's cells becomes the column names.
    /// </summary>
    public Task<Schema> GetSchemaBySelectionAsync(int windowHandle, CancellationToken token) =>
    Task.Run(() =>
        {
            var selection = _pptClient.GetSelection(windowHandle);

            if (selection.Elements.Count != 1 ||
                selection.Elements.First() is not IPowerPointTableElement { Table.Rows.Count: > 0 } table ||
                table.Table.Rows[0].ItemArray.All(x => x.ToString().IsNullOrWhiteSpace()))
            {
                // Any other selection gives a schema with no tables. It still carries the
                // selection so a later WriteSchemaAsync can target it.
                return new Schema(
                    DetectionType.PowerPointDocument,
                    Array.Empty<SchemaElement>(),
                    Array.Empty<SchemaElementTable>(),
                    null)
                {
                    DetectionData = new PowerPointDetectionData
                    {
                        Selection = new PowerPointDocumentRange
                        {
                            Range = selection
                        }
                    }
                };
            }

            // Only columns are created. The slide table's data rows are not copied into the
            // schema.
            var structure = new DataTable();

            table.Table
                .GetFirstRowAsColumnNames()
                .ForEach(x => structure.Columns.Add(x));

            var schemaTable = structure.ToSchemaElementTable();
            return new Schema(
                DetectionType.PowerPointDocument,
                Array.Empty<SchemaElement>(),
                new[] { schemaTable },
                null)
            {
                DetectionData = new PowerPointDetectionData
                {
                    Selection = new PowerPointDocumentRange
                    {
                        Range = selection
                    }
                }
            };

        }).WaitAsync(token);


    /// <summary>
    /// The selection must be the PowerPointDocumentRange produced by GetSchemaBySelectionAsync. Any
    /// other type, or a null Range, throws and faults the returned task.
    /// </summary>
    public Task WriteSchemaAsync(int windowHandle, IDocumentRange selection, DataTable[] dataTables, CancellationToken token) =>
        Task.Run(() =>
        {
            if (selection is not PowerPointDocumentRange pptRange)
            {
                throw new ArgumentException("Selection is not valid.", nameof(selection));
            }

            if (pptRange.Range == null)
            {
                throw new ArgumentNullException(nameof(pptRange.Range));
            }

            // Gathers elements for the single Replace or Insert call that ends each path.
            List<IPowerPointElement> elements = new();

            if (pptRange.Range.Elements.Count == 1 &&
                pptRange.Range.Elements.First() is IPowerPointTableElement pptTable)
            {
                // exactly 1 table is selected in PowerPoint, merge its columns with the first table
                var sourceTable = dataTables.OrderBy(x => x is PlainElementsDataTable).First();

                // If the header row has text, the slide table is kept and rows are added under its
                // headers. Otherwise it is replaced by a new table built from the source.
                if (pptTable.Table.Rows.Count > 0 && pptTable.Table.Rows[0].ItemArray.Any(x => !x.ToString().IsNullOrWhiteSpace()))
                {
                    var sourceTableColumns = sourceTable.Columns.OfType<DataColumn>().Select(x => x.ColumnName).ToHashSet();

                    var insertTable = new DataTable();
                    pptTable.Table.GetFirstRowAsColumnNames().ForEach(x => insertTable.Columns.Add(x));

                    if (sourceTableColumns.Any())
                    {
                        // Source column names not among the slide table's header names are
                        // skipped.
                        var commonColumns = sourceTableColumns.Where(x => insertTable.Columns.Contains(x)).ToList();
                        // Each source row becomes one row in the slide table's layout, and slide
                        // columns missing from the source stay empty. For example, source {Name,
                        // Age} with slide headers {Name, City} gives rows with Name copied and
                        // City empty.
                        foreach (DataRow row in sourceTable.Rows)
                        {
                            var newRow = insertTable.NewRow();
                            foreach (var sourceTableColumn in commonColumns)
                            {
                                newRow[sourceTableColumn] = row[sourceTableColumn];
                            }
                            insertTable.Rows.Add(newRow);
                        }
                        _pptClient.Insert(windowHandle, pptRange.Range.SlideNumber, pptTable, insertTable);
                    }
                }
                else
                {
                    // The source column names become the first row, so the replacement table
                    // carries its own header.
                    var dtWithColumnNamesRow = sourceTable.UseColumnNamesAsFirstRow();
                    elements.Add(_pptClient.CreateTableElement(dtWithColumnNamesRow, pptTable));
                    _pptClient.Replace(windowHandle, pptRange.Range.SlideNumber, elements);
                }

                // The table path ends here, so the text-element and new-element steps below never
                // run for it.
                return true;
            }

            if (pptRange.Range.Elements.Count == 1 &&
                pptRange.Range.Elements.Single() is IPowerPointTextElement pptElement)
            {
                // exactly 1 text element is selected in PowerPoint, insert the plain text elements inside that element and the rest as elements
                var plainElementsTable = dataTables.OfType<PlainElementsDataTable>().FirstOrDefault();
                // Plain text goes inside the selected text element. That table is then dropped
                // from dataTables, so the loop below does not add it again.
                if (plainElementsTable is not null)
                {
                    var text = plainElementsTable.GetTableAsText();
                    _pptClient.Insert(windowHandle, pptRange.Range.SlideNumber, pptElement, text);
                    dataTables = dataTables.Where(x => !plainElementsTable.Equals(x)).ToArray();
                }
            }

            // add text elements and tables as a new element on the slide
            foreach (var dataTable in dataTables)
            {
                // Plain-elements tables become text elements. All others become tables whose first
                // row holds the column names.
                if (dataTable is PlainElementsDataTable plainElements)
                {
                    var text = plainElements.GetTableAsText();
                    elements.Add(_pptClient.CreateTextElement(text));
                }
                else
                {
                    var dtWithColumnNamesRow = dataTable.UseColumnNamesAsFirstRow();
                    elements.Add(_pptClient.CreateTableElement(dtWithColumnNamesRow));
                }
            }

            // Every built element is inserted on the selected slide in one call. This happens even
            // when the list is empty.
            _pptClient.Insert(windowHandle, pptRange.Range.SlideNumber, elements);
            return true;

        }).WaitAsync(token);
}
