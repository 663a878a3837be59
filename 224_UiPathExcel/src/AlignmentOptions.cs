/*
 * A plain settings holder for a range's horizontal alignment, vertical alignment and text
 * wrapping.
 */
namespace UiPath.Excel
{
    public class AlignmentOptions
    {
        public ExcelRangeHorizontalAlignment HorizontalAlignment { get; set; }
        public ExcelRangeVerticalAlignment VerticalAlignment { get; set; }
        public bool WrapText { get; set; }
    }
}
