namespace UiPath.Integration.OfficeExtensions.ExcelAddin
{
    /// <summary>
    /// Installs, repairs or removes the Excel add-in (the -ExcelAddin run).
    /// </summary>
    internal interface IExcelAddinExecutor : IExecutor
    {
    }
}
