namespace UiPath.Presentations
{
    /// <summary>
    /// How a data table goes into a table shape: a new table, rows appended to the table, or the existing cells
    /// overwritten.
    /// </summary>
    public enum TableAppendMode
    {
        CreateNewTable,
        AppendToTable,
        OverwriteExistingData,
        NewTable = CreateNewTable,
        OverwriteCell = OverwriteExistingData,
    }
}
