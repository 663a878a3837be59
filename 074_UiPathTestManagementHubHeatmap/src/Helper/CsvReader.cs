using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.Heatmap.Abstractions.DTOs;
using UiPath.TestManagementHub.Heatmap.Abstractions.Enums;
using UiPath.TestManagementHub.Heatmap.Constants;

namespace UiPath.TestManagementHub.Heatmap.Helper;

public static class CsvReader
{
    /// <summary>
    /// Any data row throws if a looked-up title is missing from the header, if the row has too few
    /// cells, or if a numeric cell is empty or not a number. A file with fewer than two lines
    /// returns an empty list and default metadata.
    /// </summary>
    public static async Task<(List<SapDataModelLite> SapHeatmapDataList, HeatmapMetaDataInfo heatmapMetaDataInfo)> ReadSapDataLiteAsync(Stream fileStream)
    {
        var sapHeatmapDataList = new List<SapDataModelLite>();
        var heatmapMetaDataInfo = new HeatmapMetaDataInfo();
        var rows = ReadAsync(fileStream);
        var rowNameWithRowNumberMap = new Dictionary<string, int>();
        var i = 0;
        await foreach (var row in rows)
        {
            i++;
            if (i == _csvMetaDataRow)
            {
                heatmapMetaDataInfo = GetCsvMetaDataInfo(i, row);
                continue;
            }
            if (i > _csvRowTitleIndex)
            {
                // Cells are split on every comma with no handling of quotes, then trimmed.
                var rowData = row.Split(",").Select(col => col.Trim()).ToArray();
                var sapHeatmapData = new SapDataModelLite
                {
                    DevelopmentObjects = ParseLongFromString(rowData[rowNameWithRowNumberMap[SapCsvColumn.DevelopmentObjects]]),
                    Dialogs = ParseLongFromString(rowData[rowNameWithRowNumberMap[SapCsvColumn.Dialogs]]),
                    ExecutionTime = ParseLongFromString(rowData[rowNameWithRowNumberMap[SapCsvColumn.ExecutionTime]]),
                    FinalRating = ParseDoubleFromString(rowData[rowNameWithRowNumberMap[SapCsvColumn.FinalRating]]),
                    Module = GetModuleName(rowNameWithRowNumberMap, rowData),
                    Transaction = rowData[rowNameWithRowNumberMap[SapCsvColumn.Transaction]],
                    Activity = rowData[rowNameWithRowNumberMap[SapCsvColumn.Activity]],
                    TypeOfActivity = rowData[rowNameWithRowNumberMap[SapCsvColumn.TypeOfActivity]],
                    Users = ParseLongFromString(rowData[rowNameWithRowNumberMap[SapCsvColumn.Users]])
                };
                sapHeatmapDataList.Add(sapHeatmapData);
            }
            else
            {
                UpdateNameWithRowNumberMap(rowNameWithRowNumberMap, i, row);
            }
        }

        return (sapHeatmapDataList, heatmapMetaDataInfo);
    }

    private static string GetModuleName(Dictionary<string, int> rowNameWithRowNumberMap, string[] rowData)
    {
        // A Role such as "X->FI" replaces Module with "FI", the text after the first "->".
        // "A->B->C" gives "B". A blank Role, or one without "->", keeps the Module cell.
        var role = rowData[rowNameWithRowNumberMap[SapCsvColumn.Role]];
        var moduleName = rowData[rowNameWithRowNumberMap[SapCsvColumn.Module]];
        if (!string.IsNullOrWhiteSpace(role))
        {
            var department = role.Split("->");
            if (department.Length > 1)
            {
                moduleName = department[1];
            }
        }
        return moduleName;
    } 

    /// <summary>
    /// Any line number other than the metadata line returns empty metadata. It throws on a period
    /// code other than D, W or M, and on a row with fewer than three cells.
    /// </summary>
    private static HeatmapMetaDataInfo GetCsvMetaDataInfo(int i, string row)
    {
        var heatmapMetaDataInfo = new HeatmapMetaDataInfo();
        if (i == _csvMetaDataRow)
        {
            var csvMetaDataRow = row.Split(",");
            heatmapMetaDataInfo.RangeType = MapToDateRangeEnum(csvMetaDataRow[_csvMetaDataPeriodTypeColumn].Trim());
            heatmapMetaDataInfo.StartPeriod = csvMetaDataRow[_csvMetaDataStartPeriodColumn].Trim();
        }

        return heatmapMetaDataInfo;
    }

    /// <summary>
    /// Only the header line fills the map. For a duplicated title the first column wins, and j
    /// still advances: titles "A,B,A,C" map A=0, B=1, C=3.
    /// </summary>
    private static void UpdateNameWithRowNumberMap(Dictionary<string, int> rowNameWithRowNumberMap, int i, string row)
    {
        if (i == _csvRowTitleIndex)
        {
            var titles = row.Split(",").Select(col => col.Trim());
            var j = 0;

            foreach (var title in titles)
            {
                if (!rowNameWithRowNumberMap.ContainsKey(title))
                {
                    rowNameWithRowNumberMap.Add(title, j);
                }
                j++;
            }
        }
    }

    private static DateRangeType MapToDateRangeEnum(string periodType)
    {
        DateRangeType periodTypeEnum;
        switch (periodType)
        {
            case "D":
                periodTypeEnum = DateRangeType.DAY;
                break;
            case "W":
                periodTypeEnum = DateRangeType.WEEK;
                break;
            case "M":
                periodTypeEnum = DateRangeType.MONTH;
                break;
            default:
                throw new CustomInvalidOperationException(ApplicationErrorCode.GeneralBadRequest, $":Periodtype {periodType} is not supported.");
        }
        return periodTypeEnum;
    }

    private static double ParseDoubleFromString(string value)
    {
        // The shared default culture keeps decimal parsing the same whatever the server locale is.
        return double.Parse(value, CultureProvider.DefaultCulture);
    }

    private static ulong ParseLongFromString(string value)
    {
        // ulong.Parse throws FormatException on an empty or non-numeric cell and OverflowException
        // on a negative one, such as "-1".
        return ulong.Parse(value, CultureProvider.DefaultCulture);
    }

    private static async IAsyncEnumerable<string> ReadAsync(Stream fileStream)
    {
        // A StreamReader built this way also disposes the underlying stream once enumeration ends
        // or is abandoned.
        using var reader = new StreamReader(fileStream);
        string? row;
        while ((row = await reader.ReadLineAsync()) is not null)
        {
            yield return row;
        }
    }

    /// <summary>
    /// Line numbers are 1-based, matching the counter that is incremented before each check.
    /// </summary>
    private static readonly int _csvMetaDataRow = 2;
    private static readonly int _csvMetaDataStartPeriodColumn = 1;
    private static readonly int _csvMetaDataPeriodTypeColumn = 2;
    private const int _csvRowTitleIndex = 4;
}
