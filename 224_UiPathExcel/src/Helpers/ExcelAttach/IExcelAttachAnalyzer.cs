namespace UiPath.Excel.Helpers.ExcelAttach;

/// <summary>
/// Finds the running Excel instances that hold a workbook, and closes the ones in the way of
/// another process.
/// </summary>
internal interface IExcelAttachAnalyzer
{
    ExcelAnalyzerResult IdentifyRuntimeInstancesByDocumentPath(string fullPath, bool throwIfFileDoesNotExist = false);
    ExcelAnalyzerResult IdentifyInstanceByProcessId(int processId);
    bool SolveConflicts(string filePath, int targetProcessId, ExcelFileConflictResolution fileConflictResolution);
    ExcelAnalyzerResult IdentifyDesignTimeInstance(string path, string name);
    ExcelAnalyzerResult IdentifySharePointDesignTimeInstance(string sharePointPath);
}
