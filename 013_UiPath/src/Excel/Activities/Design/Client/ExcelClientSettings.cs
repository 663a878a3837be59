/*
 * Holds switches that the client passes to its range reader, range writer and session manager;
 * every flag defaults to true except ActivateWindowBeforeReadingSelectedRange, and
 * OfficeIntegrationDir starts null.
 */
namespace UiPath.Excel.Activities.Design.Client
{
    public class ExcelClientSettings
    {
        public string OfficeIntegrationDir { get; set; }

        public bool ActivateWindowOnStartSession { get; set; } = true;

        public bool ActivateWindowOnCloseSession { get; set; } = true;

        public bool ActivateWindowBeforeReadingSelectedRange { get; set; } = false;

        public bool MinimizeWindowAfterRead { get; set; } = true;

        public bool SearchHeaderForSingleRows { get; set; } = true;

        public bool SearchFullHeaderForSingleCells { get; set; } = true;

        public bool EnableKeyValueRanges { get; set; } = true;
    }
}
