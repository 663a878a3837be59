using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
/// <summary>
/// Test step log contract; step logs belong to a parent test case log.
/// </summary>
public interface ITestStepLogService
{
    /// <summary>
    /// Finds the project that owns a step log, starting from the step log id.
    /// </summary>
    Task<Guid> GetProjectIdAsync(Guid testStepLogId);

    /// <summary>
    ///     Retrieves a specified TestStepLog record
    /// </summary>
    /// <param name="id">TestStepLog record to get</param>
    Task<TestStepLogDto> GetByIdAsync(Guid id);

    /// <summary>
    ///     Retrieves test step logs by test case log id
    /// </summary>
    /// <param name="testCaseLogId">Parent test case log id</param>
    Task<IEnumerable<TestStepLogDto>> GetByTestCaseLogId(Guid testCaseLogId);

    /// <summary>
    ///     Retrieves test step logs by test case log id containing attachment
    /// </summary>
    /// <param name="testCaseLogId">Parent test case log id</param>
    Task<IEnumerable<TestStepLogDto>> GetByTestCaseLogId(Guid testCaseLogId, bool hasAttachment);

    /// <summary>
    ///     Creates a new TestStepLog record
    /// </summary>
    /// <param name="create">TestStepLog record to create</param>
    Task<TestStepLogDto> CreateAsync(CreateTestStepLog create);

    /// <summary>
    ///     Creates multiple new TestStepLog records
    /// </summary>
    /// <param name="createTestStepLogs">TestStepLog records to create</param>
    Task<IEnumerable<TestStepLogDto>> CreateAsync(IEnumerable<CreateTestStepLog> createTestStepLogs);

    /// <summary>
    ///     Updates an existing TestStepLog record
    /// </summary>
    /// <param name="update">TestStepLog record to update</param>
    Task<TestStepLogDto> UpdateAsync(UpdateTestStepLog update);

    /// <summary>
    ///     Updates multiple existing TestStepLog records
    /// </summary>
    /// <param name="updateTestStepLogs">TestStepLog records to update</param>
    Task<IEnumerable<TestStepLogDto>> UpdateAsync(IEnumerable<UpdateTestStepLog> updateTestStepLogs);

    /// <summary>
    ///     Hard deletes all test step logs by multiple test case log ids
    /// </summary>
    /// <param name="testCaseLogIds">Parent test case log ids to hard delete all test step logs</param>
    Task BulkDeleteByTestCaseLogIdsAsync(IEnumerable<Guid> testCaseLogIds);
}
