/*
 * Declares result override operations on test case logs: create, update, fetch by override id or
 * by log id, and delete by command, by one log id or in bulk by log ids.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Services;

public interface IOverrideTestResultService
{
  Task<TestCaseLogResultOverrideDto> CreateAsync(CreateTestResultOverride createTestResultOverride);
  Task<TestCaseLogResultOverrideDto> UpdateAsync(UpdateTestResultOverride updateTestResultOverride);
  Task<TestCaseLogResultOverrideDto> GetByIdAsync(Guid id);
  Task DeleteAsync(DeleteTestResultOverride deleteTestResultOverride);
  Task BulkDeleteByTestCaseLogIdsAsync(IEnumerable<Guid> testCaseLogIds);
  /// <summary>
  /// throwNotFound defaults to true when omitted.
  /// </summary>
  Task<TestCaseLogResultOverrideDto> GetByTestCaseLogIdAsync(Guid testCaseLogId, bool throwNotFound = true);
  Task DeleteByTestCaseLogIdAsync(Guid testCaseLogId);
}
