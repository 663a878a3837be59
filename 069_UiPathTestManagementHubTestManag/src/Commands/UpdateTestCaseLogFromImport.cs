/*
 * Reuses every member of CreateOrUpdateTestCaseLogFromImport under an update-specific type name.
 */
namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class UpdateTestCaseLogFromImport: CreateOrUpdateTestCaseLogFromImport
{
}
