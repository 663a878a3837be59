namespace UiPath.Excel.Helpers.ComApp
{
    /// <summary>
    /// Hands out Excel applications. Each wrapper returned is disposed by its user.
    /// </summary>
    public interface IExcelComAppManager
    {
        /// <summary>
        /// Attaches to a running Excel, else starts one; wasAlreadyRunning tells which.
        /// </summary>
        ExcelComAppWrapper StartOrAttach(ComAppOptions options, ExcelStartOptions startOptions, out bool wasAlreadyRunning);

        /// <summary>
        /// Attaches to a running Excel and never starts one.
        /// </summary>
        ExcelComAppWrapper Attach(ComAppOptions options);

        ExcelComAppWrapper StartNewApplication(ComAppOptions options, ExcelStartOptions startOptions);
    }

    /// <summary>
    /// The manager of the one Excel that a process's activities share.
    /// </summary>
    public interface IExcelSingleComAppManager : IExcelComAppManager
    {
        void Release(bool closeExcel);
    }
}
