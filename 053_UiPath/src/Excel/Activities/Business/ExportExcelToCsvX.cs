using System;
using System.Activities;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Excel.Activities.Properties;
using UiPath.Shared.Activities;
using Resources = UiPath.Excel.Activities.Properties.UiPath_Excel_Activities;

namespace UiPath.Excel.Activities.Business;

/// <summary>
/// This activity is used to export the content of a range from an Excel file into a CSV file
/// </summary>

[ToolboxItemFilter("Modern")]
[ToolboxItemFilter("Business")]
public class ExportExcelToCsvX : ExcelBusinessActivity
{
    /// <summary>
    /// The target CSV file path
    /// </summary>
    [LocalizedCategory(nameof(Resources.File))]
    [LocalizedDisplayName(nameof(Resources.FilePathDisplayName))]
    [RequiredArgument]
    public InArgument<string> FilePath { get; set; }

    /// <summary>
    /// The target range to export to CSV
    /// </summary>
    [LocalizedCategory(nameof(Resources.Input))]
    [LocalizedDisplayName(nameof(Resources.DataTableDisplayName))]
    [RequiredArgument]
    public InArgument<IReadRangeRef> TargetRange { get; set; }

    protected internal override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
    {
        var filePath = FilePath.Get(context);
        var range = TargetRange.Get(context);

        // Checked before any work starts, so an invalid range or path fails without touching the
        // workbook.
        CheckParams(range, filePath, out var fullPath);

        await Task.Run(() =>
        {
            ExportExcelToCSVInternal(range, fullPath);
        }, cancellationToken);

        return _ => { };
    }

    /// <summary>
    /// Checks the input parameters
    /// </summary>
    /// <param name="range">The range to be exported or "".</param>
    /// <param name="fileName">Path to the file in which the data will be written.</param>
    /// <param name="fullPath"></param>
    public static void CheckParams(IReadRangeRef range, string fileName, out string fullPath)
    {
        //cannot be null
        if (!range.IsValidRange())
            throw new ArgumentNullException(Resources.InvalidRangeException);

        // An empty validExtensions string is passed here rather than a list of allowed extensions.
        fullPath = fileName.GetValidAbsolutePath(
            Resources.ExportAsCsvX_FileNameCannotBeNull,
            Resources.ExportAsCsvX_FolderDoesNotExist,
            Resources.InvalidCharactersInPath_Exception,
            validExtensions: string.Empty);
    }

    /// <summary>
    /// A whole worksheet is saved by the workbook directly. Any other range is first read into a
    /// data table and then written out.
    /// </summary>
    public static void ExportExcelToCSVInternal(IReadRangeRef range, string fullPath)
    {
        var excelRangeInfo = range.GetExcelRangeInfo();
        var workbook = range.AsInternal().Parent.GetWorkbook();

        //if the selected option is to export the sheet
        if (excelRangeInfo.Type == ExcelRangeType.Sheet)
            workbook.SaveOperations.ExportSheetAsCsv(fullPath, excelRangeInfo.WorksheetName);
        else
            workbook.SaveOperations.ExportRangeAsCsv(fullPath, range.AsInternal().ToDataTable(), excelRangeInfo);
    }
}
