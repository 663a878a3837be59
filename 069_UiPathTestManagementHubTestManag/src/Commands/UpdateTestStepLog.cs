/*
 * Reuses all TestStepLogBase fields unchanged under an update-specific command name.
 */
namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class UpdateTestStepLog : TestStepLogBase
{
}
