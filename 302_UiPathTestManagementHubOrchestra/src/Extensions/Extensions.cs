/*
 * Extension helpers that link Orchestrator data to Test Manager data. They compare a test case's
 * automation data with an execution's definition, build folder and test set key pairs (numeric id
 * plus optional Guid key) from various DTOs and events, and decide whether a linked test set
 * should take on new keys. Builders return null for null input, and the long overloads always
 * yield a pair with no key.
 */
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Events;
using SetupOrchestratorApi = UiPath.TestManagementHub.Orchestrator.Api.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.Orchestrator.Extensions;

public static class Extensions
{
    /// <summary>
    /// Returns false when either argument or the execution's definition is missing; otherwise
    /// compares through the string overload using the definition's Name and PackageIdentifier.
    /// </summary>
    public static bool HasAutomationDataChanged(this TestCaseDto testCaseDto, OrchestratorTestCaseExecutionDto testCaseExecution)
    {
        if (testCaseDto is null || testCaseExecution?.TestCase?.Definition is null)
        {
            return false;
        }

        return testCaseDto.HasAutomationDataChanged(
            testCaseExecution?.TestCase?.Definition.Name,
            testCaseExecution?.TestCase?.Definition.PackageIdentifier);
    }

    /// <summary>
    /// Check if the automation data of a test case definition has changed.
    /// </summary>
    public static bool HasAutomationDataChanged(this TestCaseDto testCaseDto, string testCaseName, string packageIdentifier)
    {
        if (testCaseDto is null)
        {
            return false;
        }

        // String != is ordinal and case-sensitive, so a case-only difference, or a null on just
        // one side, counts as a change.
        return testCaseDto.AutomationTestCaseName != testCaseName ||
               testCaseDto.AutomationProjectName != packageIdentifier;
    }

    public static SetupOrchestratorApi.FolderKeysDto FolderKeys(this FolderDto folder) => folder is null ? null : new SetupOrchestratorApi.FolderKeysDto(folder.FolderId, folder.FolderKey);
    /// <summary>
    /// A key equal to default(Guid) is passed on as null, so the pair carries no key.
    /// </summary>
    public static SetupOrchestratorApi.FolderKeysDto FolderKeys(this OrchestratorFolderDto folder) => folder is null ? null : new SetupOrchestratorApi.FolderKeysDto(folder.Id, folder.Key == default ? null : folder.Key);
    public static SetupOrchestratorApi.FolderKeysDto FolderKeys(this long folderId) => new(folderId, null);
    public static SetupOrchestratorApi.FolderKeysDto FolderKeys(this TestSetUpdated testSetEvent) => testSetEvent is null ? null : new SetupOrchestratorApi.FolderKeysDto(testSetEvent.FolderId, testSetEvent.FolderKey);
    public static TestSetKeysDto TestSetKeys(this LinkedTestSetDto linkedTestSet) => linkedTestSet is null ? null : new(linkedTestSet.TestSetId, linkedTestSet.TestSetKey);
    public static TestSetKeysDto TestSetKeys(this TestSetExecutionDto testSetExecution) => testSetExecution is null ? null : new(testSetExecution.TestSetId, testSetExecution.TestSetKey);
    public static TestSetKeysDto TestSetKeys(this long testSetId) => new(testSetId, null);
    public static TestSetKeysDto TestSetKeys(this TestSetDeleted testSetEvent) => testSetEvent is null ? null : new(testSetEvent.TestSetId, testSetEvent.TestSetKey);
    public static TestSetKeysDto TestSetKeys(this TestSetUpdated testSetEvent) => testSetEvent is null ? null : new(testSetEvent.TestSetId, testSetEvent.TestSetKey);

    /// <summary>
    /// Returns true only when the incoming keys have a Guid key and either the linked set has no
    /// key yet or the keys match while the numeric ids differ. Examples: linked (5, K) with
    /// incoming (7, K) gives true; linked (5, null) with incoming (5, K) gives true; linked (5, K)
    /// with incoming (5, K) gives false; an incoming null key always gives false.
    /// </summary>
    public static bool ShouldUpdateFromKeys(this LinkedTestSetDto linkedTestSet, TestSetKeysDto testSetKeys)
    {
        if (linkedTestSet is null || testSetKeys is null)
        {
            return false;
        }

        // identify by key - guid - and not by id - long
        // a test set might have the same id in two different tenants
        return (testSetKeys.TestSetKey.HasValue && ((linkedTestSet.TestSetKey == testSetKeys.TestSetKey && linkedTestSet.TestSetId != testSetKeys.TestSetId) || !linkedTestSet.TestSetKey.HasValue));
    }
}
