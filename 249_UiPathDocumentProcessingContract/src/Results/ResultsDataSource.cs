namespace UiPath.DocumentProcessing.Contracts.Results
{
    /// <summary>
    /// Who gave a data point its value.
    /// </summary>
    public enum ResultsDataSource
    {
        Unknown,
        Automatic,
        Manual,
        AutomaticAndManual,
        External,
        UserInput,
        Missing
    }
}
