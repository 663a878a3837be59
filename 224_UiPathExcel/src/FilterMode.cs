/*
 * Basic filtering is 0, the default; Advanced is 1.
 */
namespace UiPath.Excel
{
    public enum FilterMode
    {
        Basic,
        Advanced
    }
}
