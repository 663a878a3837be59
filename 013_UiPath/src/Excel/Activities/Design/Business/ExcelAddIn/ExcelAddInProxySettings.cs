/*
 * Options read by the proxy, the session manager and the selection reader: the Office integration
 * directory, whether the Excel window is activated or minimized around a session, and how selected
 * data is shaped (header search for one-row selections, a column count for header detection, and
 * two-column key/value reading).
 */
namespace UiPath.Excel.Activities.Design.Business.ExcelAddIn
{
    public class ExcelAddInProxySettings
    {
        public string OfficeIntegrationDir { get; set; }

        public bool ActivateWindowOnStartSession { get; set; } = true;

        public bool ActivateWindowOnCloseSession { get; set; } = true;

        public bool MinimizeWindowAfterRead { get; set; } = true;

        public bool SearchHeaderForSingleRows { get; set; } = true;

        public int NoColumnsToCheckForHeaderDetection { get; set; } = 2;

        public bool EnableKeyValueRanges { get; set; } = true;
    }
}
