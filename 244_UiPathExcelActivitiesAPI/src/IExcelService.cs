using UiPath.Excel.Activities.API.Models;
using UiPath.Excel.Activities.Business;

namespace UiPath.Excel.Activities.API;

/// <summary>
/// Represents the service interface for working with Excel files and processes.
/// </summary>
public interface IExcelService
{
    /// <summary>
    /// Use or create an Excel file from the specified File path without opening the file in Excel.
    /// </summary>
    /// <param name="options">Options for using the workbook.</param>
    /// <returns>An instance of <see cref="IWorkHandle"/> - Use this object to perform actions like Write Range, Read Range and so on.</returns>
    IWorkHandle UseWorkBook(WorkbookOptions options);

    /// <summary>
    /// Use or create an Excel file from the specified file path without opening the file in Excel.
    /// </summary>
    /// <param name="path">The file path where the workbook will be saved or from which it will be opened.</param>
    /// <returns>An instance of <see cref="IWorkHandle"/> - Use this object to perform actions like Write Range, Read Range and so on.</returns>
    IWorkHandle UseWorkBook(string path);

    /// <summary>
    /// Opens an excel file using the properties provided,
    /// performs the provided actions and returns an instance of <see cref="IWorkbookQuickHandle"/> for working with it.
    /// </summary>
    /// <param name="options">Options for using an Excel file.</param>
    IWorkbookQuickHandle UseExcelFile(UseOptions options);

    /// <summary>
    /// Opens an excel file using the properties provided,
    /// performs the provided actions and returns an instance of <see cref="IWorkbookQuickHandle"/> for working with it.
    /// </summary>
    /// <param name="path">The file path. If the file path does not exist, a new file will be created.</param>
    IWorkbookQuickHandle UseExcelFile(string path);

    /// <summary>
    /// Opens an excel file using the properties provided,
    /// performs the provided actions and returns an instance of <see cref="IWorkbookQuickHandle"/> for working with it.
    /// </summary>
    /// <param name="path">The file path. If the file path does not exist and the <paramref name="createIfNotExist"/> is set to false, an error will be thrown. Otherwise a new file will be created.</param>
    /// <param name="saveChanges">Specifies whether to save the changes to the file when finished.</param>
    /// <param name="createIfNotExist">Specifies whether to create the file if it does not exist.</param>
    IWorkbookQuickHandle UseExcelFile(string path, bool saveChanges, bool createIfNotExist);

    /// <summary>
    /// Provides a scope for interacting with an Excel process.
    /// </summary>
    /// <param name="options">Options of the Excel Process Scope.</param>
    /// <returns>An instance of ExcelProcess representing the new process.</returns>
    IExcelProcess ExcelProcessScope(ScopeOptions options);

    /// <summary>
    /// Provides a scope for interacting with an Excel process in anonymous way.
    /// </summary>
    /// <returns>An instance of ExcelProcess representing the new process.</returns>
    IExcelProcess ExcelProcessScope();
}
