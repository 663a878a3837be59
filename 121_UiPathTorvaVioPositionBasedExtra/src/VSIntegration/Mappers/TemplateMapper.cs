/*
 * Builds an ExtractionResult from a position-based form template and a tokenized document, with
 * one data point per taxonomy field of the template's document type, in taxonomy order.
 * MapTemplateToExtractionResult looks up the document type, and CreateDataPoint sends each field
 * to table, evidence or regular handling. Regular and table values carry only a page box and a
 * fixed selection label, not extracted text. Evidence values take their text from the template and
 * their offsets from the words under the evidence boxes. Tables go through a fixed sequence:
 * header cells, body cells, a row-by-column matrix, gap filling, a temporary dummy row when empty,
 * and finally clearing cells whose boxes are all empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Runtime.CompilerServices;
using JetBrains.Annotations;
using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.Results;
using UiPath.DocumentProcessing.Contracts.Taxonomy;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.PositionBasedExtraction.Storage.Model;
using UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.Properties;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.VSIntegration.Mappers
{
    internal static class TemplateMapper
    {
        public static ExtractionResult MapTemplateToExtractionResult(
            [NotNull] FormTemplate template,
            [NotNull] TokenizedDocument tokenizedDocument,
            [NotNull] DocumentTaxonomy taxonomy)
        {
            Check.NotNull(template, nameof(template));
            Check.NotNull(tokenizedDocument, nameof(tokenizedDocument));
            Check.NotNull(taxonomy, nameof(taxonomy));

            // Single throws unless exactly one document type matches the template's id, compared
            // case-insensitively.
            var documentType = taxonomy.DocumentTypes.Single(d => string.Equals(d.DocumentTypeId, template.DocumentTypeId, StringComparison.OrdinalIgnoreCase));

            return new ExtractionResult
            {
                DocumentId = tokenizedDocument.DocumentId,
                ResultsDocument = new ResultsDocument
                {
                    DocumentTypeId = template.DocumentTypeId,
                    Bounds = new ResultsDocumentBounds(tokenizedDocument.Pages.Length, tokenizedDocument.Length),
                    DocumentTypeName = documentType.Name,
                    DocumentTypeSource = ResultsDataSource.Manual,
                    DocumentTypeField = new ResultsValue(documentType.Name, new ResultsContentReference(), 1F, -1F),
                    DocumentCategory = documentType.Category,
                    DocumentGroup = documentType.Group,
                    Language = "",
                    Fields = MapTemplateFieldsToDataPoints(template, documentType.Fields, tokenizedDocument)
                }
            };
        }

        /// <summary>
        /// The row count is one more than the largest row index, so gaps in the row numbers become
        /// rows of nulls. For example, rows {0, 2} with three headers give a 3 by 3 matrix whose
        /// row 1 is all null. Columns follow header order, and each cell lands in the header whose
        /// field id matches case-insensitively. Row indices must be non-negative. A second cell at
        /// the same row and column overwrites the first.
        /// </summary>
        public static ResultsDataPoint[][] CreateTableBodyMatrix(List<ResultsDataPoint> headerCells, List<(string fieldId, int row, ResultsDataPoint bodyCell)> bodyCellsInfo)
        {
            var rowCount = 0;

            // Max throws on an empty sequence, so with no body cells the row count stays 0 and an
            // empty matrix is returned.
            if (bodyCellsInfo.Any())
            {
                rowCount = 1 + bodyCellsInfo.Max(tuple => tuple.row);
            }

            var columnCount = headerCells.Count;
            var result = new ResultsDataPoint[rowCount][];
            foreach (var r in Enumerable.Range(0, rowCount))
            {
                result[r] = new ResultsDataPoint[columnCount];
            }

            foreach (var (fieldId, row, bodyCell) in bodyCellsInfo)
            {
                var column = headerCells.FindIndex(h => string.Equals(h.FieldId, fieldId, StringComparison.OrdinalIgnoreCase));
                // A body cell that has no matching header column aborts the whole mapping.
                if (column == -1)
                {
                    throw new InvalidOperationException("missing column " + fieldId);
                }

                result[row][column] = bodyCell;
            }

            return result;
        }

        private static ResultsDataPoint[] MapTemplateFieldsToDataPoints(
            [NotNull] FormTemplate template,
            [NotNull] Field[] taxonomyFields,
            [NotNull] TokenizedDocument tokenizedDocument)
        {
            return taxonomyFields.Select(field => CreateDataPoint(field, template, tokenizedDocument)).ToArray();
        }

        private static ResultsDataPoint CreateDataPoint([NotNull] Field field, [NotNull] FormTemplate template, TokenizedDocument tokenizedDocument)
        {
            // Table fields are checked first, so a table field is never handled as evidence, even
            // if its id would parse as an evidence id.
            if (field.Type == FieldType.Table)
            {
                return CreateTableFieldDataPoint(field, template, tokenizedDocument);
            }

            // The parsed page index selects both the template page and the tokenized page, so both
            // documents must contain that page.
            if (IntegrationConventions.TryParseEvidenceFieldId(field.FieldId, out var pageIndex))
            {
                return CreateEvidenceDataPoint(field, template.Pages[pageIndex], tokenizedDocument.Pages[pageIndex]);
            }

            return CreateRegularFieldDataPoint(field, template, tokenizedDocument);
        }

        /// <summary>
        /// Used only when the body matrix is empty. The single row has one cell per header, with
        /// the same id, name and type, and a placeholder value whose reference has no tokens. The
        /// caller removes it again after building the table value.
        /// </summary>
        private static ResultsDataPoint[][] CreateDummyRow([NotNull] List<ResultsDataPoint> headerCells)
        {
            // we expect each header to be represented by a cell; this means we need at least one row
            return new[]
            {
                headerCells
                    .Select(h => new ResultsDataPoint(
                        h.FieldId,
                        h.FieldName,
                        h.FieldType,
                        new[] { new ResultsValue("dummy", new ResultsContentReference(0, 0, null), -1F, -1F) })
                    {
                        OperatorConfirmed = true
                    }).ToArray()
            };
        }

        /// <summary>
        /// Fills every null cell in place with a placeholder for that column's component field. All
        /// rows reuse the same data point instance per column, so changing one of them changes
        /// every filled cell in that column. First cannot fail here, because header cells are only
        /// created for fields that are components.
        /// </summary>
        private static void ConvertNullsToMissingDataPoint([NotNull] Field field,
            [NotNull] List<ResultsDataPoint> headerCells,
            ResultsDataPoint[][] bodyCells)
        {
            var emptyValueRef = new ResultsContentReference(0, 0, new ResultsValueTokens[0]);
            // The placeholder has an empty token array. MarkCellsWithMissingReferenceAsEmpty later
            // treats that as empty and clears these values.
            var notExtracted = new[] { new ResultsValue("Not Extracted", emptyValueRef, 0F, 0F) };
            var columnCount = headerCells.Count;

            var missingRow = headerCells
                .Select(h => CreateDataPoint(
                    field.Components.First(c => string.Equals(c.FieldId, h.FieldId, StringComparison.OrdinalIgnoreCase)),
                    notExtracted)).ToList();

            foreach (var row in bodyCells)
            {
                foreach (var column in Enumerable.Range(0, columnCount))
                {
                    if (row[column] == null)
                    {
                        row[column] = missingRow[column];
                    }
                }
            }
        }

        /// <summary>
        /// Walks every component of each table value, then each row and each cell. A cell is
        /// cleared when every box of every token of every value is empty. All is true on empty
        /// sequences, so cells with no values, or with values that have no tokens, are cleared too.
        /// Only the cell's Values property is reassigned, so enumerating the rows is not disturbed.
        /// </summary>
        private static void MarkCellsWithMissingReferenceAsEmpty(IEnumerable<ResultsValue> values)
        {
            var emptyValues = new ResultsValue[0];

            var emptyCells =
                from tableValue in values
                from headAndBody in tableValue.Components
                from row in headAndBody.Values
                from cell in row.Components
                where cell.Values.All(
                    v => v.Reference.Tokens.All(
                        token => token.Boxes.All(
                            box => box.IsEmpty)))
                select cell;

            foreach (var cell in emptyCells)
            {
                cell.Values = emptyValues;
            }
        }

        /// <summary>
        /// Collects, across all template pages, every template field whose id equals the taxonomy
        /// field id. This comparison is ordinal and case-sensitive, unlike the table lookups. Each
        /// match becomes one value holding its box, so a field placed on several pages gets several
        /// values.
        /// </summary>
        private static ResultsDataPoint CreateRegularFieldDataPoint(
            [NotNull] Field field,
            [NotNull] FormTemplate template,
            [NotNull] TokenizedDocument tokenizedDocument)
        {
            var values = new List<ResultsValue>();

            foreach (var page in template.Pages)
            {
                var matchingFields = page.Fields.Where(f => string.Equals(f.Field, field.FieldId)).ToArray();

                if (matchingFields.Any())
                {
                    var bufferedValues = matchingFields.Select(
                        t => MapTemplateFieldToResultValue(page.Page, t.Box, tokenizedDocument, Properties.TemplateManager.CustomSelection)).ToArray();
                    values.AddRange(bufferedValues);
                }
            }

            return CreateDataPoint(field, values);
        }

        /// <summary>
        /// The source is Manual when values exist and Automatic when the list is empty. Every data
        /// point built here is marked as confirmed by the operator.
        /// </summary>
        private static ResultsDataPoint CreateDataPoint([NotNull] Field field, IReadOnlyList<ResultsValue> values)
        {
            return new ResultsDataPoint(
                field.FieldId,
                field.FieldName,
                field.Type,
                values.Any() ? ResultsDataSource.Manual : ResultsDataSource.Automatic,
                values.ToArray(),
                0)
            { OperatorConfirmed = true };
        }

        /// <summary>
        /// A page without evidence yields a data point with no values; otherwise it holds exactly
        /// one value built from all of that page's evidence tokens.
        /// </summary>
        private static ResultsDataPoint CreateEvidenceDataPoint(Field field, PageTemplate page, TokenizedPage tokenizedPage)
        {
            return new ResultsDataPoint(
                field.FieldId,
                field.FieldName,
                field.Type,
                ResultsDataSource.Manual,
                page.Evidence.IsEmpty ? new ResultsValue[0] : new[] { MapEvidenceToResultValue(page.Evidence, tokenizedPage) },
                0)
            { OperatorConfirmed = true };
        }

        /// <summary>
        /// The offset spans from the first word start to the last word end among the words found
        /// under the evidence boxes. For example, words at index 10 "Total" and index 16 "Due" give
        /// start 10, end 19 and length 9. The text joins the template's evidence texts, not the
        /// page's word texts. OCR confidence is the lowest word confidence. At least one word must
        /// be found, because Min and Max throw on an empty sequence.
        /// </summary>
        private static ResultsValue MapEvidenceToResultValue(ImmutableArray<TokenTemplate> evidence, TokenizedPage tokenizedPage)
        {
            if (!evidence.Any())
            {
                return null;
            }

            var words = MatchingUtils.GetWordsUnderBoxes(tokenizedPage, evidence.Select(e => e.Box).ToArray());

            var start = words.Min(e => e.IndexInText);
            var end = words.Max(e => e.IndexInText + e.Text.Length);
            var length = end - start;

            var text = string.Join(" ", evidence.Select(e => e.Text));
            var ocrConfidence = words.Min(w => w.OcrConfidence);
            return new ResultsValue(
                text,
                text,
                new ResultsDataPoint[0],
                new ResultsContentReference(
                    start,
                    length,
                    new ResultsValueTokens[]
                    {
                        new ResultsValueTokens(
                            start,
                            length,
                            tokenizedPage.PageIndex,
                            (float)tokenizedPage.Size.Width,
                            (float)tokenizedPage.Size.Height,
                            evidence.Select(e => e.Box).ToArray())
                    }),
                new ResultsDerivedField[0],
                1F,
                ocrConfidence,
                true);
        }

        /// <summary>
        /// Produces a box-only value: the label serves as both texts, the offset and length are 0,
        /// and one token group carries the template box together with that page's width and height.
        /// The page index must exist in the tokenized document.
        /// </summary>
        private static ResultsValue MapTemplateFieldToResultValue(
            int pageIndex,
            Box fieldTemplateBox,
            TokenizedDocument tokenizedDocument,
            string customSelectionLabel)
        {
            return new ResultsValue(
                customSelectionLabel,
                customSelectionLabel,
                Array.Empty<ResultsDataPoint>(),
                new ResultsContentReference(
                    0,
                    0,
                    new[]
                    {
                        new ResultsValueTokens(
                            0,
                            0,
                            pageIndex,
                            (float)tokenizedDocument.Pages[pageIndex].Size.Width,
                            (float)tokenizedDocument.Pages[pageIndex].Size.Height,
                            new[] { fieldTemplateBox })
                    }),
                Array.Empty<ResultsDerivedField>(),
                1.0F,
                -1f,
                true);
        }

        /// <summary>
        /// Visits every table template, on any page, whose field id matches case-insensitively.
        /// Each cell's column indexes that table's headers to find the component field id. Cells
        /// whose header is not a component of the table field are dropped. Row numbers come
        /// straight from the template, so tables on different pages share one row numbering, and
        /// equal rows land in the same matrix row.
        /// </summary>
        public static List<(string fieldId, int row, ResultsDataPoint bodyCell)> CollectTableBodyInfo([NotNull] Field field, [NotNull] FormTemplate template, [NotNull] TokenizedDocument tokenizedDocument)
        {
            var result = new List<(string fieldId, int row, ResultsDataPoint bodyCell)>();
            foreach (var page in template.Pages)
            {
                foreach (var t in page.Tables.Where(t => string.Equals(t.FieldId, field.FieldId, StringComparison.OrdinalIgnoreCase)))
                {
                    foreach (var cell in t.Cells)
                    {
                        var cellFieldId = t.Headers[cell.Column].FieldId;
                        var bodyColumnField = field.Components.FirstOrDefault(c => string.Equals(c.FieldId, cellFieldId, StringComparison.OrdinalIgnoreCase));
                        if (bodyColumnField != null)
                        {
                            var box = cell.Box;
                            var row = cell.Row;
                            var resultValue = MapTemplateFieldToResultValue(page.Page, box, tokenizedDocument, Properties.TemplateManager.CustomSelection);
                            var bodyCell = CreateDataPoint(bodyColumnField, new[] { resultValue });
                            result.Add((cellFieldId, row, bodyCell));
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Produces one header cell per distinct component field id, in order of first appearance
        /// across pages, and skips headers that are not components. A first occurrence creates the
        /// cell even if its box is empty. Later occurrences replace the value only when their box
        /// is non-empty, so the last non-empty box wins. For example, "Qty" with a box on page 0
        /// and an empty box on page 1 keeps the page 0 box.
        /// </summary>
        private static List<ResultsDataPoint> CreateTableHeaderCells(
            [NotNull] Field taxonomyField,
            [NotNull] FormTemplate template,
            [NotNull] TokenizedDocument tokenizedDocument)
        {
            var headerCells = new List<ResultsDataPoint>();
            foreach (var page in template.Pages)
            {
                var tables = page.Tables.Where(t => string.Equals(t.FieldId, taxonomyField.FieldId, StringComparison.OrdinalIgnoreCase)).ToArray();
                foreach (var tableTemplate in tables)
                {
                    foreach (var header in tableTemplate.Headers)
                    {
                        var field = taxonomyField.Components.FirstOrDefault(c => string.Equals(c.FieldId, header.FieldId, StringComparison.OrdinalIgnoreCase));
                        if (field == null)
                        {
                            continue;
                        }

                        // maybe data point was already created (same field appears in different places on page or different pages)
                        var index = headerCells.FindIndex(c => string.Equals(c.FieldId, header.FieldId, StringComparison.OrdinalIgnoreCase));
                        if (index == -1)
                        {
                            var resultValue = MapTemplateFieldToResultValue(
                                page.Page,
                                header.Box,
                                tokenizedDocument,
                                Properties.TemplateManager.CustomSelection);
                            var headerCell = CreateDataPoint(field, new[] { resultValue });
                            headerCells.Add(headerCell);
                        }
                        else
                        {
                            // just modify the box
                            if (!header.Box.IsEmpty)
                            {
                                var cell = headerCells[index];
                                var resultValue = MapTemplateFieldToResultValue(
                                    page.Page,
                                    header.Box,
                                    tokenizedDocument,
                                    Properties.TemplateManager.CustomSelection);
                                cell.Values = new[] { resultValue };
                            }
                        }
                    }
                }
            }

            return headerCells;
        }

        /// <summary>
        /// With no matching headers the table gets no values, and its data point is therefore
        /// Automatic.
        /// </summary>
        private static ResultsDataPoint CreateTableFieldDataPoint(
            [NotNull] Field field,
            [NotNull] FormTemplate template,
            [NotNull] TokenizedDocument tokenizedDocument)
        {
            var headerCells = CreateTableHeaderCells(field, template, tokenizedDocument);
            if (!headerCells.Any())
            {
                return CreateDataPoint(field, new ResultsValue[0]);
            }

            var bodyCellsInfo = CollectTableBodyInfo(field, template, tokenizedDocument);

            var bodyCells = CreateTableBodyMatrix(headerCells, bodyCellsInfo);

            // Runs after the matrix is built and before the table value is created, so that every
            // cell passed on is non-null. It does nothing when there are no rows.
            ConvertNullsToMissingDataPoint(field, headerCells, bodyCells);

            var dummyRow = false;

            if (!bodyCells.Any())
            {
                // in case no rows were extracted, we need to add fake rows so that downstream components can handle the tables
                dummyRow = true;
                bodyCells = CreateDummyRow(headerCells);
            }

            var tableValues = new[]
            {
                ResultsValue.CreateTableValue(field, headerCells, bodyCells, ocrConfidence: 1.0F, derivedFieldsConfidence: 1.0F)
            };

            if (dummyRow)
            {
                // remove the dummy row
                tableValues.First().Components[1].Values = new ResultsValue[0];
            }

            // Runs last, so both the gap placeholders and cells whose template boxes are empty end
            // up with no values.
            MarkCellsWithMissingReferenceAsEmpty(tableValues);

            // The table data point always holds exactly one table value, so its source is Manual.
            return CreateDataPoint(field, tableValues);
        }
    }
}
