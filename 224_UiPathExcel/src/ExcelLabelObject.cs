/*
 * Settable holder for a label's id and justification strings.
 */
namespace UiPath.Excel
{
    public class ExcelLabelObject : IExcelLabelObject
    {
        public string LabelId { get; set; }
        public string Justification { get; set; }
    }
}
