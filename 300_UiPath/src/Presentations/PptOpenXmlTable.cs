/*
 * Builds, reads and overwrites DrawingML tables from System.Data DataTables.
 * CreateTableFromDataTable sets the table properties and an evenly split grid, then
 * AppendDataTable adds an optional header row and one row per data row, each made by
 * GenerateNewTableRow and GenerateNewTableCell. WriteDataTableToOffset overwrites the text of
 * existing cells in place and appends rows only when the data spans the full table width.
 * GetDataTable reads cell text back. Both rely on the FirstRow table property to decide whether
 * the first table row holds column names, and on the TextBody, Paragraph, Run and Text layout that
 * GenerateNewTableCell produces.
 */
using System;
using System.Data;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Drawing;
using DataTable = System.Data.DataTable;
using UiPath.Presentations.Properties;

namespace UiPath.Presentations
{
    internal class PptOpenXmlTable
    {
        /// <summary>
        /// Every method reads or mutates this element directly; no copy is kept.
        /// </summary>
        internal Table InnerTable { get; private set; }

        public PptOpenXmlTable(Table table)
        {
            InnerTable = table;
        }

        /// <summary>
        ///     Appends a DataTable to an existing Table instance
        /// </summary>
        /// <param name="sourceTable">Data source</param>
        /// <param name="excludeHeaders">Indicates if the resulting table should contain headers or not</param>
        /// <param name="startingRow">Index of the first row in the datatable to be appended</param>
        public void AppendDataTable(DataTable sourceTable, bool excludeHeaders, int startingRow = 1)
        {
            // The header row is written before any data so it lands first among the appended rows.
            if (excludeHeaders == false)
            {
                var headersTableRow = GenerateRowFromHeaders(sourceTable);
                InnerTable.Append(headersTableRow);
            }


            // startingRow is 1-based and inclusive of Rows.Count; with 3 data rows and startingRow
            // 2, Rows[1] and Rows[2] are appended.
            for (var dataTableRowIndex = startingRow; dataTableRowIndex <= sourceTable.Rows.Count; dataTableRowIndex++)
            {
                var tableRow = GenerateNewTableRow(sourceTable, dataTableRowIndex, 1, sourceTable.Columns.Count);
                InnerTable.Append(tableRow);
            }
        }

        /// <summary>
        ///     Writes a DataTable to the PowerPoint Table instance starting with the specified row/column. If there are too
        ///     many
        ///     rows, then they will be added.
        ///     The last populated cell can't be smaller than the index of the last column for the new data
        /// </summary>
        /// <param name="dataTable">Data source</param>
        /// <param name="rowOffset">Offset on the number of rows before starting to write the data</param>
        /// <param name="columnOffset">Offset on the number of columns before starting to write the data</param>
        /// <param name="excludeHeaders">Specifies if the headers should be written to the table</param>
        public void WriteDataTableToOffset(DataTable dataTable, int rowOffset, int columnOffset, bool excludeHeaders)
        {
            // A missing or false FirstRow property means the table has no header row.
            bool firstRowHeaders = true;

            if (InnerTable.GetFirstChild<TableProperties>().FirstRow == null ||
                InnerTable.GetFirstChild<TableProperties>().FirstRow.Value == false)
            {
                firstRowHeaders = false;
            }

            // Offsets number the header row as 0, so a table without headers starts at 1; for such
            // a table of 4 rows, rowOffset 1 targets table row 0 and rowOffset 4 targets the last
            // row.
            int startRowSecondTable = firstRowHeaders ? 0 : 1;

            int lastpopulatedRow = InnerTable.Descendants<TableRow>().Count() - 1 + startRowSecondTable;
            // The column count comes from the first table row only; columnOffset is 1-based.
            int lastPopulatedColumn = InnerTable.Descendants<TableRow>().ElementAt(0).Descendants<TableCell>().Count();

            if (rowOffset < 0 || rowOffset > lastpopulatedRow || startRowSecondTable > rowOffset)
            {
                throw new PptOpenXmlException(string.Format(UiPath_Presentations.AppendTable_RowOutOfBoundsTemplate, rowOffset, lastpopulatedRow));
            }

            if (columnOffset < 1 || columnOffset > lastPopulatedColumn)
            {
                throw new PptOpenXmlException(string.Format(UiPath_Presentations.AppendTable_ColumnOutOfBoundsTemplate, columnOffset, lastPopulatedColumn));
            }

            // The method does nothing, without error, when the data has fewer columns than
            // columnOffset or fewer rows than rowOffset.
            if (dataTable.Columns.Count < columnOffset || dataTable.Rows.Count < rowOffset)
            {
                return;
            }

            // The header line counts as one row to write when headers are included, so 3 data rows
            // give 4.
            var rowsToUpdate = excludeHeaders ? dataTable.Rows.Count : dataTable.Rows.Count + 1;

            // Writing stops at whichever comes first, the end of the table or the end of the data.
            // For example, with 4 table rows, headers present and rowOffset 2, only 2 rows are
            // overwritten.
            for (int i = 0;
                 i < Math.Min(InnerTable.Descendants<TableRow>().Count() - rowOffset + startRowSecondTable, rowsToUpdate);
                 i++)
            {
                var tableRow = InnerTable.Elements<TableRow>().ElementAt(i + rowOffset - startRowSecondTable);

                // Only the first written line carries column names; WriteRow then shifts its row
                // index back by one to skip it.
                if (i == 0 && !excludeHeaders)
                {
                    WriteFirstRow(tableRow, columnOffset, dataTable);
                }
                else
                {
                    WriteRow(tableRow, columnOffset, i, dataTable, excludeHeaders);
                }
            }

            // Rows that did not fit are appended only when writing starts at column 1 and the data
            // matches the table's column count, so the new rows align with the existing grid.
            if (InnerTable.Descendants<TableRow>().Count() - rowOffset + startRowSecondTable < rowsToUpdate && (columnOffset == 1 && lastPopulatedColumn == dataTable.Columns.Count))
            {
                int rowLessHeaders = excludeHeaders ? 0 : 1;
                // The start index is 1-based into the data. With 2 rows written and headers
                // included, they held the header line and Rows[0], so appending starts at data row
                // 2. Without headers it starts at 3. The true argument stops a second header row
                // from being added.
                AppendDataTable(dataTable, true, InnerTable.Descendants<TableRow>().Count() - rowOffset + startRowSecondTable + 1 - rowLessHeaders);
            }
        }

        /// <summary>
        /// Writes column names from columnOffset onward, limited by the cells left in the row and
        /// by the data's column count. Each target cell must already hold a TextBody, Paragraph,
        /// Run and Text, as cells from GenerateNewTableCell do.
        /// </summary>
        private void WriteFirstRow(TableRow tableRow, int columnOffset, DataTable dataTable)
        {
            for (int i = 0;
                i < Math.Min(
                     tableRow.Descendants<TableCell>().Count() - columnOffset + 1,
                     dataTable.Columns.Count);
                i++)
            {
                var text = tableRow.Elements<TableCell>().ElementAt(i + columnOffset - 1)
                    .GetFirstChild<TextBody>().GetFirstChild<Paragraph>()
                    .GetFirstChild<Run>().GetFirstChild<Text>();

                text.Text = dataTable.Columns[i].ColumnName;
            }
        }

        /// <summary>
        /// row is the loop index from WriteDataTableToOffset, so when headers are included it is
        /// one ahead of the data row.
        /// </summary>
        private void WriteRow(TableRow tableRow, int columnOffset, int row, DataTable dataTable, bool excludeHeaders)
        {
            for (int i = 0;
                i < Math.Min(
                     tableRow.Descendants<TableCell>().Count() - columnOffset + 1,
                     dataTable.Columns.Count);
                i++)
            {
                var text = tableRow.Elements<TableCell>().ElementAt(i + columnOffset - 1)
                    .GetFirstChild<TextBody>().GetFirstChild<Paragraph>()
                    .GetFirstChild<Run>().GetFirstChild<Text>();
                if (excludeHeaders)
                {
                    text.Text = dataTable.Rows[row][i].ToString();
                }
                else
                {
                    text.Text = dataTable.Rows[row - 1][i].ToString();
                }
            }
        }

        /// <summary>
        ///     Generate a DataTable from this Table instance
        /// </summary>
        /// <returns>The generated DataTable</returns>
        public DataTable GetDataTable()
        {
            // Same FirstRow test as WriteDataTableToOffset, so both agree on whether row 0 is a
            // header.
            bool firstRowHeaders = true;

            if (InnerTable.GetFirstChild<TableProperties>().FirstRow == null ||
                InnerTable.GetFirstChild<TableProperties>().FirstRow.Value == false)
            {
                firstRowHeaders = false;
            }

            var dt = new DataTable();

            for (var i = 0; i < InnerTable.Descendants<TableRow>().Count(); i++)
            {
                var tableRow = InnerTable.Elements<TableRow>().ElementAt(i);

                // Only the first run of the first paragraph is read. A missing Run gives null
                // text, and Columns.Add then assigns a default name.
                if (firstRowHeaders && i == 0)
                {
                    for (var j = 0; j < tableRow.Descendants<TableCell>().Count(); j++)
                    {
                        var text = tableRow.Elements<TableCell>().ElementAt(j)
                            .GetFirstChild<TextBody>().GetFirstChild<Paragraph>()
                            .GetFirstChild<Run>()?.GetFirstChild<Text>();

                        dt.Columns.Add(text?.Text);
                    }
                }
                else
                {
                    // With no header row, the columns are named "Column 0", "Column 1" and so on,
                    // from the first row's cell count; that first row is still added as data
                    // below.
                    if (firstRowHeaders == false && i == 0)
                    {
                        for (var j = 0; j < tableRow.Descendants<TableCell>().Count(); j++)
                        {
                            dt.Columns.Add($"Column {j}");
                        }
                    }

                    var row = dt.NewRow();
                    for (int j = 0; j < tableRow.Descendants<TableCell>().Count(); j++)
                    {
                        var text = tableRow.Elements<TableCell>().ElementAt(j)
                            .GetFirstChild<TextBody>().GetFirstChild<Paragraph>()
                            .GetFirstChild<Run>()?.GetFirstChild<Text>();

                        // Cells without a run become empty strings rather than DBNull.
                        row[j] = text?.Text ?? string.Empty;
                    }

                    dt.Rows.Add(row);
                }
            }

            return dt;
        }

        private TableRow GenerateRowFromHeaders(DataTable sourceTable)
        {
            // Header and data rows use the same fixed height, and each ends with an extension list
            // appended after its cells.
            var tr = new TableRow {Height = 370840L};
            var headers = sourceTable.Columns;
            foreach (var headerObj in headers)
            {
                var headerValue = ((DataColumn) headerObj).ColumnName;
                var cellHeader = GenerateNewTableCell(headerValue.ToString());
                tr.Append(cellHeader);
            }

            var rowExtensionList = GenerateNewExtensionList();

            tr.Append(rowExtensionList);

            return tr;
        }

        /// <summary>
        /// sourceRowIndex, startColumn and endColumn are 1-based and inclusive; index 1 with
        /// columns 1 to 3 reads Rows[0][0] through Rows[0][2].
        /// </summary>
        private TableRow GenerateNewTableRow(DataTable sourceTable, int sourceRowIndex, int startColumn, int endColumn)
        {
            var tr = new TableRow {Height = 370840L};

            for (var i = startColumn; i <= endColumn; i++)
            {
                var dataValue = sourceTable.Rows[sourceRowIndex - 1][i - 1];
                // ToString turns DBNull into an empty string, so null data yields empty cells.
                var cell = GenerateNewTableCell(dataValue.ToString());
                tr.Append(cell);
            }

            var rowExtensionList = GenerateNewExtensionList();

            tr.Append(rowExtensionList);

            return tr;
        }

        /// <summary>
        /// Builds the minimal cell structure: a text body with body properties, a list style and
        /// one paragraph holding a single run plus end-paragraph properties, followed by the cell
        /// properties.
        /// </summary>
        private TableCell GenerateNewTableCell(string content)
        {
            var tc1 = new TableCell();

            var tableCell1TextBody1 = new TextBody();
            var bodyProperties1 = new BodyProperties();
            var listStyle1 = new ListStyle();

            var paragraph = new Paragraph();

            var run = new Run();
            var runProperties = new RunProperties();
            var text = new Text
            {
                Text = content
            };

            run.Append(runProperties);
            run.Append(text);

            var endParagraphRunProperties = new EndParagraphRunProperties();

            paragraph.Append(run);
            paragraph.Append(endParagraphRunProperties);

            tableCell1TextBody1.Append(bodyProperties1);
            tableCell1TextBody1.Append(listStyle1);
            tableCell1TextBody1.Append(paragraph);

            var tableCellProperties = new TableCellProperties();

            // The text body is appended before the cell properties because the schema orders
            // txBody ahead of tcPr.
            tc1.Append(tableCell1TextBody1);
            tc1.Append(tableCellProperties);

            return tc1;
        }

        /// <summary>
        /// Builds a row extension whose a16:rowId child is written as literal XML and attached as
        /// an unknown element rather than a typed SDK class.
        /// </summary>
        private ExtensionList GenerateNewExtensionList()
        {
            var extensionList = new ExtensionList();
            var extension = new Extension
            {
                Uri = "{0D108BD9-81ED-4DB2-BD59-A6C34878D82A}"
            };
            UInt64 sampleValue = 1440290429;
            string sampleString = $"<a16:rowId xmlns:a16=\"http://schemas.microsoft.com/office/drawing/2014/main\" val=\"{sampleValue}\" />";
            OpenXmlUnknownElement openXmlUnknownElement = OpenXmlUnknownElements.Create(sampleString);
            extension.Append(openXmlUnknownElement);

            extensionList.Append(extension);

            return extensionList;
        }

        public static PptOpenXmlTable CreateTableFromDataTable(DataTable dataTable, bool excludeHeaders, long width)
        {
            // FirstRow mirrors excludeHeaders, so GetDataTable and WriteDataTableToOffset later
            // treat the first row as headers exactly when they were written.
            var tableProperties1 = new TableProperties
            {
                FirstRow = !excludeHeaders,
                BandRow = true
            };

            var tableStyleId1 = new TableStyleId
            {
                Text = "{5C22544A-7EE6-4342-B048-85BDC9FD1C3A}"
            };

            tableProperties1.Append(tableStyleId1);

            var table = new Table();
            var tableGrid1 = new TableGrid();

            // Integer division drops the remainder, so a width of 1000 over 3 columns gives 333
            // each; a table with no columns throws DivideByZeroException here.
            long columnWidth = width / dataTable.Columns.Count;

            for (var i = 0; i < dataTable.Columns.Count; i++)
            {
                tableGrid1.Append(CreateColumn(columnWidth));
            }

            // Properties and grid are added before AppendDataTable so the rows follow them in
            // schema order.
            table.Append(tableProperties1);
            table.Append(tableGrid1);

            var openXmlTable = new PptOpenXmlTable(table);
            openXmlTable.AppendDataTable(dataTable, excludeHeaders);

            return openXmlTable;
        }

        /// <summary>
        /// Creates a grid column with the given width and an a16:colId extension built from literal
        /// XML, in the same way as the row extension.
        /// </summary>
        private static GridColumn CreateColumn(long colWidth)
        {
            var gridColumn = new GridColumn
            {
                Width = colWidth
            };

            var extensionList = new ExtensionList();
            var extension = new Extension
            {
                Uri = "{9D8B030D-6E8A-4147-A177-3AD203B41FA5}"
            };

            uint randomUint32 = 4213229007;
            string xmlString = "<a16:colId xmlns:a16=\"http://schemas.microsoft.com/office/drawing/2014/main\" val=\"" + randomUint32 + "\" />";
            OpenXmlUnknownElement openXmlUnknownElement1 = OpenXmlUnknownElements.Create(xmlString);

            extension.Append(openXmlUnknownElement1);


            extensionList.Append(extension);
            gridColumn.Append(extensionList);

            return gridColumn;
        }
    }
}
