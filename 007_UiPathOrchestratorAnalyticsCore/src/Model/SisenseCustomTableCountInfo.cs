namespace UiPath.Orchestrator.Analytics.Core.Model
{
    /// <summary>
    /// A tenant's count of custom tables, its threshold and the warning text that goes with them
    /// (empty when none applies).
    /// </summary>
    public class SisenseCustomTableCountInfo
    {
        public int TableCount { get; set; }

        public int Threshold { get; set; }

        public string Message { get; set; }
    }
}
