namespace UiPath.Excel
{
    /// <summary>
    /// Represents the properties of a named or active range
    /// </summary>
    public class ExcelRangeInfo
    {
        /// <summary>
        /// Gets the name of the worksheet to which this range (or named cell) belongs
        /// </summary>
        public string WorksheetName { get; set; }
        
        /// <summary>
        /// Gets or sets the name of the range (or named cell) (e.g. ID). This will be null for non-defined names i.e. active cell
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets the kind of range
        /// </summary>
        public ExcelRangeType Type { get; set; }

        /// <summary>
        /// Gets the address in A1 notation
        /// </summary>
        public string Address { get; set; }

    }
}
