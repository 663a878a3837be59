/*
 * Ascending or descending sort order; Ascending is the default value.
 */
namespace UiPath.Excel
{
    public enum OrderType
    {
        Ascending,
        Descending
    }
}
