/*
 * Declares a settable label id with its justification text.
 */
namespace UiPath.Excel;

public interface IExcelLabelObject
{
    string LabelId { get; set; }
    string Justification { get; set; }
}
