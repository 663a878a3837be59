/*
 * Builds downloadable files for exports. CreateNativeExcelWorkBook writes a DataTable to an xlsx
 * sheet through ClosedXML, turns the first cell of each data row into a hyperlink into the front
 * end, deletes helper columns that only fed those links, and returns the bytes with a timestamped
 * name. CreateLogFileFromRobotLogDto wraps the text from FormatRobotLogs in a plain-text file DTO.
 * The methods are static and share no state.
 */
using ClosedXML.Excel;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;

namespace UiPath.TestManagementHub.TestManagement.Helper
{
    public static class DataExportHelper
    {
        public static CustomFileDto CreateNativeExcelWorkBook(ObjectType objectType, string frontEndUrl, string projectKey, DataTable dataTable)
        {
            using (var workbook = new XLWorkbook())
            {
                // Adding a DataTable puts the column names in sheet row 1 and the data from row 2
                // onward, which is why j starts at 2.
                var worksheet = workbook.Worksheets.Add(dataTable);
                // i indexes DataTable rows from 0 and j is the sheet row, always i + 2: DataTable
                // row 0 lands in sheet row 2.
                for (int i = 0, j = 2; i < dataTable.Rows.Count; i++)
                {
                    switch (objectType)
                    {
                        case ObjectType.TestCase:
                            // Cell (j, 1) is column A. For project "P" and a first-column value
                            // "TC-5", the link becomes {frontEndUrl}/P/testcase/TC-5.
                            worksheet.Cell(j, 1).SetValue(XLCellValue.FromObject(dataTable.Rows[i][0])).SetHyperlink(new XLHyperlink($"{frontEndUrl}/{projectKey}/testcase/{dataTable.Rows[i][0]}"));
                            break;
                        case ObjectType.TestExecution:
                            // Test executions link by column 7, not by the name shown in column 0.
                            worksheet.Cell(j, 1).SetValue(XLCellValue.FromObject(dataTable.Rows[i][0])).SetHyperlink(new XLHyperlink($"{frontEndUrl}/{projectKey}/testexecution/{dataTable.Rows[i][7]}"));
                            break;
                        case ObjectType.TestCaseExecution:
                            // Columns 3 and 8 form the path. Column 9 is appended as ?variation=
                            // only if it is not blank; DBNull.ToString() is empty, so a null value
                            // adds no query string.
                            worksheet.Cell(j, 1).SetValue(XLCellValue.FromObject(dataTable.Rows[i][0])).
                                SetHyperlink(new XLHyperlink($"{frontEndUrl}/{projectKey}/testexecution-results/{dataTable.Rows[i][3]}/{dataTable.Rows[i][8]}" +
                                    $"{(string.IsNullOrWhiteSpace(dataTable.Rows[i][9].ToString()) ? "" : $"?variation={dataTable.Rows[i][9]}")}"));
                            break;
                        case ObjectType.Requirement:
                            worksheet.Cell(j, 1)
                                .SetValue(XLCellValue.FromObject(dataTable.Rows[i][0]))
                                .SetHyperlink(new XLHyperlink($"{frontEndUrl}/{projectKey}/requirement/{dataTable.Rows[i][0]}"));
                            break;
                        // Other object types get a plain table, with no links and no deleted
                        // columns.
                        default:
                            break;
                    }
                    j++;
                }

                // Sheet columns are 1-based, so Column(8) is DataTable column 7, and Columns 10
                // and 9 are DataTable columns 9 and 8.
                switch (objectType)
                {
                    case ObjectType.TestExecution:
                        //Removing columns only required for hyperlink
                        worksheet.Column(8).Delete();
                        break;
                    case ObjectType.TestCaseExecution:
                        //Removing columns only required for hyperlink
                        worksheet.Column(10).Delete();
                        // Column 10 is deleted before column 9 because deleting 9 first would
                        // shift the old column 10 into index 9.
                        worksheet.Column(9).Delete();
                        break;
                }

                using (var stream = new MemoryStream())
                {
                    // ToArray copies the whole buffer no matter where the stream position is, so
                    // there is no need to rewind after SaveAs.
                    workbook.SaveAs(stream);
                    var data = new CustomFileDto
                    {
                        FileContents = stream.ToArray(),
                        ContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
                        FileName = $"{projectKey}-{objectType}-{String.Format("{0:yyyy-MM-dd_HH-mm-ss-fff}", DateTime.UtcNow)}.xlsx"
                    };
                    return data;
                }
            }
        }

        public static CustomFileDto CreateLogFileFromRobotLogDto(IEnumerable<RobotLogsDto> robotLogs)
        {
            using (var stream = new MemoryStream())
            {
                using (var writer = new StreamWriter(stream))
                {
                    writer.Write(FormatRobotLogs(robotLogs));
                    // Flush moves the writer's buffered text into the MemoryStream; without it,
                    // ToArray could return an empty or truncated array.
                    writer.Flush();
                    var data = new CustomFileDto
                    {
                        FileContents = stream.ToArray(),
                        ContentType = "text/plain",
                        FileName = "robot-logs.log"
                    };
                    return data;
                }
            }
        }

        /// <summary>
        /// Writes a header line, then one line per log with each field in brackets and the message
        /// in quotes. Quotes or newlines inside the message are not escaped. Empty input gives the
        /// header only.
        /// </summary>
        public static string FormatRobotLogs(IEnumerable<RobotLogsDto> robotLogs)
        {
            var stringBuilder = new StringBuilder();

            // Header Line
            stringBuilder.AppendLine("<TimeStamp(UTC)> <Level> <ProcessName> <RobotName> <WindowsIdentity> <Message>");

            // Log Entries
            foreach (var log in robotLogs)
            {
                // The invariant culture keeps the timestamp format the same whatever the server's
                // culture is.
                stringBuilder.AppendLine($"[{log.TimeStamp.ToString(CultureInfo.InvariantCulture)}] " +
                                         $"[{log.Level}] " +
                                         $"[{log.ProcessName}] " +
                                         $"[{log.RobotName}] " +
                                         $"[{log.WindowsIdentity}] " +
                                         $"\"{log.Message}\"");
            }

            return stringBuilder.ToString();
        }
    }
}
