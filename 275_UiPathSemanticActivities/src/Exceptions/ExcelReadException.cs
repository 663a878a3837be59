namespace UiPath.Semantic.Activities.Exceptions
{
    /// <summary>
    /// Reading a range of a workbook failed.
    /// </summary>
    internal class ExcelReadException : SemaException
    {
        public ExcelReadException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
