/*
 * Holds the start method and the seconds to wait when Excel is started.
 */
namespace UiPath.Excel.Helpers.ExcelAttach
{
    public class ExcelStartOptions
    {
        public ExcelStartMethod StartMethod { get; set; }
        public int SecondsToWait { get; set; }
    }
}
