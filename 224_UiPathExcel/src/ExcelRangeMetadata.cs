namespace UiPath.Excel
{
    /// <summary>
    /// Additional metadata about an ExcelRange
    /// </summary>
    public class ExcelRangeMetadata
    {
        /// <summary>
        /// Gets or sets the name of the first column in the range
        /// </summary>
        public string FirstAddressColumnName { get; set; }

        /// <summary>
        /// Gets or sets the index of the first column in the range
        /// </summary>
        public int? FirstAddressColumnIndex { get; set; }

    }
}
