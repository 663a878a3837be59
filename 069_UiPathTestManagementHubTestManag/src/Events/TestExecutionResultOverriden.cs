/*
 * Adds no fields; the type alone marks a result override on the base execution action event.
 */
namespace UiPath.TestManagementHub.TestManagement.Abstractions.Events
{
    public class TestExecutionResultOverriden : TestExecutionActionBase
    {
    }
}
