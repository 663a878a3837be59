/*
 * Holds the fixed texts written into an issue's automation custom field, plus the JSON key under
 * which an issue update body nests its fields.
 */
namespace UiPath.TestManagementHub.JiraApi.Serialization.Get
{
    public static class AutomationInformationConstants
    {
        public const string AUTOMATION_ASSIGNED = "Automation has been assigned. Open UiPath Studio to update.";
        public const string NO_AUTOMATION_ASSIGNED = "No automation assigned. Learn more about how to assign automation with UiPath Studio.";
        public const string FIELDS = "fields";
    }
}
