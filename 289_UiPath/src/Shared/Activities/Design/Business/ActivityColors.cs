/*
 * Collects one hex color string per activity family, such as Excel, Mail, Word or SAP, as
 * constants that designer code can reference by name.
 */
namespace UiPath.Shared.Activities.Design.Business
{
    internal static class ActivityColors
    {
        #region Constants

        /// <summary>
        /// Each value is a six-digit #RRGGBB string, the form that the WPF color parser accepts.
        /// </summary>
        public const string Excel = "#008575";

        public const string Mail = "#1A77BC";

        public const string Csv = "#1FA384";

        public const string System = "#5959FF";

        public const string AutomationX = "#FF5E24";

        public const string Word = "#446CBB";

        public const string Common = "#CC8500";

        public const string PowerPoint = "#B35037";

        public const string SAP = "#B4442C";

        public const string GoogleSheets = "#1AA27E";

        public const string GoogleDrive = "#BB9E00";

        public const string GoogleDocs = "#4285F4";

        public const string OneDriveSharePoint = "#02A0D4";

        #endregion
    }
}
