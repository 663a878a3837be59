/*
 * Defines two constant string identifiers, one for showing source control changes and one for
 * showing history.
 */
namespace UiPath.Studio.SourceControl.Shared.Analytics
{
    internal static class AnalyticsFriendlyNames
    {
        public const string SourceControlShowChanges = "SourceControl_ShowChanges";

        public const string SourceControlShowHistory = "SourceControl_ShowHistory";
    }
}
