namespace UiPath.Word.Windows.Models
{
    /// <summary>
    /// Class representing the row and column number for a cell in a table
    /// </summary>
    public struct WordCellInfo
    {
        /// <summary>
        /// Singleton instance of the None variable
        /// | For internal use only |
        /// </summary>
        public static WordCellInfo None { get; } = new WordCellInfo { RowNumber = -1, ColumnNumber = -1 };

        /// <summary>
        /// For None, both RowNumber and ColumnNumber are -1, which no real row or column uses.
        /// </summary>
        public int RowNumber { get; set; }
        public int ColumnNumber { get; set; }
    }
}
