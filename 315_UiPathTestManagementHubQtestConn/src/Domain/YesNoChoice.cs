/*
 * Two-valued yes/no choice, with No as 0 and Yes as 1.
 */
namespace UiPath.TestManagementHub.Qtest.Connector.Domain
{
    public enum YesNoChoice
    {
        No,
        Yes,
    }
}
