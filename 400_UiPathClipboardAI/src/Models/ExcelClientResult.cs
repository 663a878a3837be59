/*
 * Outcomes for an Excel client call: none, cancel, error or empty.
 */
namespace UiPath.ClipboardAI.Models;

internal enum ExcelClientResult
{
    None,
    Cancel,
    Error,
    Empty,
}
