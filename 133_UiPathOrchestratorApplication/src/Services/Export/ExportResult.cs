namespace UiPath.Orchestrator.Application.Services.Export
{
    /// <summary>
    /// What an export wrote: the number of rows.
    /// </summary>
    public class ExportResult
    {
        public ExportResult(long rowCount)
        {
            RowCount = rowCount;
        }

        public long RowCount { get; }
    }
}
