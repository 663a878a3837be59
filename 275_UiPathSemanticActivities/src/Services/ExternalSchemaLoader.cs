/*
 * Builds a Schema from an external file: a CSV becomes one table, and a JSON file is deserialized
 * directly. Both Try methods return false instead of throwing, and exceptions raised while parsing
 * are sent to telemetry.
 */
namespace UiPath.Semantic.Activities.Services
{
    using System;
    using System.Data;
    using System.Linq;
    using Contracts;
    using Enums;
    using Extensions;
    using Models;
    using Newtonsoft.Json;
    using UiPath.UIAutomationNext.Contracts;
    using UiPath.UIAutomationNext.Extensions;

    internal class ExternalSchemaLoader : IExternalSchemaLoader
    {
        private readonly IFileSystemService _fileSystemService;
        private readonly ITelemetryService _telemetryService;

        public ExternalSchemaLoader(IFileSystemService fileSystemService, ITelemetryService telemetryService)
        {
            _fileSystemService = fileSystemService;
            _telemetryService = telemetryService;
        }

        public bool TryLoadSchemaFromCsv(string? path, out Schema? schema)
        {
            schema = null;
            if (string.IsNullOrWhiteSpace(path))
            {
                return false;
            }

            try
            {
                var csvData = CsvData.ReadFromPath(path!);
                var data = csvData?.Lines;
                // A header row plus at least one data row is required, so a header-only file
                // yields no schema.
                if (data == null || data.Length <= 1)
                {
                    return false;
                }

                var headerRow = data[0];
                var table = new DataTable();
                // Column names come from the header row, one per column. Duplicate header names
                // make DataTable throw, and the catch turns that into a false result.
                Enumerable.Range(0, csvData!.ColumnCount).ForEach(idx => table.Columns.Add(headerRow[idx]));
                data.Skip(1).ForEach(
                    line =>
                    {
                        var row = table.NewRow();
                        // Values are placed by position, so a line with more values than there are
                        // columns throws and is handled the same way.
                        line.ForEachWithIndex((val, idx) => row[idx] = val);
                        table.Rows.Add(row);
                    });

                // The CSV becomes an Excel-type schema with no loose elements and a single table.
                schema = new Schema(DetectionType.Excel, Array.Empty<SchemaElement>(), new[] { table.ToSchemaElementTable() }, null);
                return true;
            }
            catch (Exception x)
            {
                _telemetryService.SendException(x);
                return false;
            }
        }

        public bool TryLoadSchemaFromJson(string? filePath, out Schema? schema)
        {
            schema = null;
            // An unreadable file returns false without any telemetry report.
            if (!_fileSystemService.TryReadAllText(filePath!, out var jsonSchema))
            {
                return false;
            }

            try
            {
                schema = JsonConvert.DeserializeObject<Schema>(jsonSchema)!;
                return true;
            }
            catch (Exception x)
            {
                _telemetryService.SendException(x);
                return false;
            }
        }
    }
}
