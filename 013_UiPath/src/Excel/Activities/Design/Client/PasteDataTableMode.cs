/*
 * Chooses whether a paste writes only the data or the headers too.
 */
namespace UiPath.Excel.Activities.Design.Client
{
    public enum PasteDataTableMode
    {
        WriteRange,
        WriteRangeAndHeaders
    }
}
