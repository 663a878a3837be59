/*
 * Turns a user's extraction result and the tokenized document into one position template per page.
 * For each page, every field of the result is tried in turn. Table fields become table templates,
 * with header and body cells mapped onto one shared list of column ids. Page-evidence fields,
 * recognised through IntegrationConventions, become the page's anchor tokens, snapped to the words
 * under their boxes. All other fields become one field template per box on that page. The first
 * page must have evidence tokens.
 */
namespace UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.VSIntegration.Mappers {
    using System;
    using System.Collections.Generic;
    using System.Collections.Immutable;
    using System.Linq;
    using UiPath.DocumentProcessing.Contracts;
    using UiPath.DocumentProcessing.Contracts.Results;
    using UiPath.DocumentProcessing.Contracts.Taxonomy;
    using UiPath.TorvaVio.Data.DocumentModel;
    using UiPath.TorvaVio.PositionBasedExtraction.Storage.Model;
    using UiPath.TorvaVio.Utils;

    internal static class ExtractionResultsMapper {
        private const string Header = "Header";
        private const string Body = "Body";

        public static ImmutableArray<PageTemplate> MapExtractionResultToTemplatePages(
            TokenizedDocument tokenizedDocument,
            ExtractionResult extractionResultFromTheUser) {
            Check.NotNull(tokenizedDocument, nameof(tokenizedDocument));
            Check.NotNull(extractionResultFromTheUser, nameof(extractionResultFromTheUser));

            var pageTemplates = ImmutableArray.CreateBuilder<PageTemplate>();

            foreach (var page in tokenizedDocument.Pages) {
                // Replaced rather than appended when an evidence field has boxes on this page, so
                // if two evidence fields hit the same page the later one wins.
                var tokens = ImmutableArray<TokenTemplate>.Empty;
                var fields = ImmutableArray.CreateBuilder<FieldTemplate>();
                var tables = ImmutableArray.CreateBuilder<TableTemplate>();

                foreach (var field in extractionResultFromTheUser.ResultsDocument.Fields) {
                    if (field.FieldType == FieldType.Table) {
                        var table = CreateTableTemplateForPageFromField(page.PageIndex, field);
                        if (table != null) {
                            tables.Add(table);
                        }
                    } else {
                        // Gathers every box of every token that any value of the field points to
                        // on the current page, so a field spread over several pages adds only this
                        // page's boxes.
                        var boxes = field.Values
                            .SelectMany(v => v.Reference.Tokens)
                            .Where(t => t.Page == page.PageIndex)
                            .SelectMany(t => t.Boxes)
                            .ToArray();

                        if (boxes.Any()) {
                            int pageIndex;

                            // Evidence ids carry a 1-based page number: "MatchingInfo_Page_2"
                            // parses to index 1, and its boxes must lie on page index 1, which the
                            // check reports in 1-based numbers.
                            if (IntegrationConventions.TryParseEvidenceFieldId(field.FieldId, out pageIndex)) {
                                Check.Condition(
                                    page.PageIndex == pageIndex,
                                    $"Evidence for page {pageIndex + 1} was found on page {page.PageIndex + 1}");

                                // Each evidence box is turned into the word lying under it.
                                tokens = boxes.Select(t => CreateTemplateTokenFromBox(t, page)).ToImmutableArray();
                            } else {
                                var fieldTemplates = boxes
                                    .Select(b => new FieldTemplate(field.FieldId, b));
                                fields.AddRange(fieldTemplates);
                            }
                        }
                    }
                }

                if (page.PageIndex == 0) {
                    // Page1 needs evidence so we can match subsequent pages
                    if (!tokens.Any()) {
                        throw new InvalidOperationException("Missing evidence for the first page");
                    }
                }

                pageTemplates.Add(
                    new PageTemplate(tokens, fields.ToImmutable(), tables.ToImmutable(), page.PageIndex, page.Size, page.SkewAngle));
            }

            return pageTemplates.ToImmutable();
        }

        private static TokenTemplate CreateTemplateTokenFromBox(Box box, TokenizedPage page) {
            // Keeps the text and box of the page word found under the given box, not the box
            // itself.
            var token = MatchingUtils.GetWordUnderBox(page, box);

            return new TokenTemplate(token.Text, token.Box);
        }

        private static TableTemplate CreateTableTemplateForPageFromField(int pageIndex, ResultsDataPoint field) {
            // A missing or empty table field gives no template, and the page then has no table for
            // that field.
            if (field == null || field.IsMissing || field.Values.Length == 0) {
                return null;
            }

            if (field.Values.Length != 1) {
                throw new ArgumentException("expecting a single table value");
            }

            var fieldValue = field.Values[0];

            // Header and body are the components whose ids end with "Header" and "Body". If none
            // matches, the first and second components are used by position.
            var tableHeader = fieldValue.Components.FirstOrDefault(c => c.FieldId.EndsWith(Header)) ?? fieldValue.Components[0];
            var tableBody = fieldValue.Components.FirstOrDefault(c => c.FieldId.EndsWith(Body)) ?? fieldValue.Components[1];

            // Header and body share this column list, so a column index means the same column in
            // both.
            var columnFieldIds = FindAllColumnFieldIds(tableHeader, tableBody).ToArray();

            var headerTemplates = CreateHeaderTemplatesForPage(pageIndex, columnFieldIds, tableHeader);
            var bodyTemplates = CreateBodyTemplatesForPage(pageIndex, columnFieldIds, tableBody);

            // A table is kept for this page only if some body cell has a box here; header boxes
            // alone do not count.
            if (!bodyTemplates.Any()) {
                return null;
            }

            return new TableTemplate(field.FieldId, headerTemplates, bodyTemplates);
        }

        private static IEnumerable<string> FindAllColumnFieldIds(ResultsDataPoint tableHeader, ResultsDataPoint tableBody) {
            // Collects the id of each cell component in each row of header and body, merging ids
            // that differ only in case.
            var componentFieldIds = new[] { tableHeader, tableBody }
                .SelectMany(p => p.Values.SelectMany(v => v.Components.Select(c => c.FieldId)));

            return componentFieldIds.Distinct(StringComparer.OrdinalIgnoreCase);
        }

        private static ImmutableArray<TableHeaderTemplate> CreateHeaderTemplatesForPage(
            int pageIndex,
            string[] columnFieldIds,
            ResultsDataPoint tableHeader) {
            // Every column starts with Box.None, so the result always has one entry per column in
            // column order. Columns with a header box on this page get it filled in.
            var headerTemplates =
                columnFieldIds.Select(c => new TableHeaderTemplate(c, Box.None))
                    .ToArray();

            // If several header rows have a box for the same column, the later row overwrites the
            // earlier.
            foreach (var (_, columnIndex, box) in SelectCellsWithReferenceFromPage(tableHeader, columnFieldIds, pageIndex)) {
                headerTemplates[columnIndex] = new TableHeaderTemplate(headerTemplates[columnIndex].FieldId, box);
            }

            return headerTemplates.ToImmutableArray();
        }

        private static ImmutableArray<TableCellTemplate> CreateBodyTemplatesForPage(
            int pageIndex,
            IReadOnlyList<string> columnFieldIds,
            ResultsDataPoint tableBody) {
            // Body cells with no box on this page are left out, so the rows and columns of the
            // result can be sparse.
            return SelectCellsWithReferenceFromPage(tableBody, columnFieldIds, pageIndex)
                .Select(tuple => new TableCellTemplate(tuple.rowIndex, tuple.columnIndex, tuple.box))
                .ToImmutableArray();
        }

        private static IEnumerable<(int rowIndex, int columnIndex, Box box)> SelectCellsWithReferenceFromPage(
            ResultsDataPoint tableHeaderOrBody,
            IReadOnlyList<string> columnFieldIds,
            int pageIndex) {
            // The row index is the value's position in the header or body values.
            foreach (var rowIndex in Enumerable.Range(0, tableHeaderOrBody.Values.Length)) {
                var tableRow = tableHeaderOrBody.Values[rowIndex];

                foreach (var cell in tableRow.Components) {
                    var columnFieldExists = TryFindIndex(columnFieldIds, cell.FieldId, out var columnIndex);
                    if (!columnFieldExists) {
                        // Every cell id must be among the columns built from this same header and
                        // body.
                        throw new InvalidOperationException("missing entry in columnFieldIds");
                    }

                    // Only the first box on this page among all the cell's values is used.
                    // FirstOrDefault gives the default Box when there is none, and empty boxes are
                    // skipped below.
                    var boxInFinalPage = cell.Values.SelectMany(v =>
                        v.Reference.Tokens.Where(t => t.Page == pageIndex).SelectMany(t => t.Boxes)).FirstOrDefault();

                    if (!boxInFinalPage.IsEmpty) {
                        yield return (rowIndex, columnIndex, boxInFinalPage);
                    }
                }
            }
        }

        /// <summary>
        /// A linear case-insensitive search that matches the comparer used to build the columns. It
        /// returns the zero-based position, or -1 and false when the id is absent.
        /// </summary>
        private static bool TryFindIndex(IReadOnlyList<string> columns, string componentFieldId, out int index) {
            index = 0;
            foreach (var column in columns) {
                if (string.Equals(column, componentFieldId, StringComparison.OrdinalIgnoreCase)) {
                    return true;
                }

                index++;
            }

            index = -1;
            return false;
        }
    }
}
