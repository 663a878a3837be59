/*
 * Lists the header titles that CsvReader looks up in an uploaded CSV's title row. Each string must
 * equal a trimmed header cell exactly, because the reader indexes a dictionary keyed by those
 * cells.
 */
namespace UiPath.TestManagementHub.Heatmap.Constants
{
    public static class SapCsvColumn
    {
        public const string Transaction = "Transaction";
        public const string Users = "Users";
        public const string Dialogs = "Dialogs";
        public const string ExecutionTime = "Execution Time";
        public const string DevelopmentObjects = "Development Objects";
        /// <summary>
        /// The whole header text is compared, scale suffix included.
        /// </summary>
        public const string FinalRating = "Final Rating - Scale = 100";
        public const string TypeOfActivity = "Type Of Activity";
        public const string Activity = "Activity";
        public const string Module = "Module";
        public const string Department = "Department";
        public const string Role = "Role";
        public const string BusinessArea = "Business Area";
    }
}
