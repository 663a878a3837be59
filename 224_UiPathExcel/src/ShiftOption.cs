/*
 * Four ways cells can move when a range is deleted; ShiftUp is the default value.
 */
namespace UiPath.Excel;

public enum ShiftOption
{
    ShiftUp,
    ShiftLeft,
    EntireRow,
    EntireColumn
}
