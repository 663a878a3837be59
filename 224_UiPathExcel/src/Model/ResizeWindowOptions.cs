namespace UiPath.Excel.Model
{
    /// <summary>
    /// How the workbook's window is sized once the workbook is open; None leaves it as it is.
    /// </summary>
    public enum ResizeWindowOptions
    {
        None,
        Maximize,
        Minimize
    }
}
