/*
 * Holds the qTest automation field's name and the two fixed messages for a test case with or
 * without an assigned automation.
 */
namespace UiPath.TestManagementHub.Qtest.Connector
{
    public static class AutomationInformationConstants
    {
        public const string UiPathAutomationFieldName = "UiPath Automation";
        public const string AUTOMATION_ASSIGNED = "Automation has been assigned. Open UiPath Studio to update.";
        public const string NO_AUTOMATION_ASSIGNED = "No automation assigned. Learn more about how to assign automation with UiPath Studio.";
    }
}
