/*
 * Batches several assertion commands under one test case log identified by TestCaseLogId.
 */
using System;
using System.Collections.Generic;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class CreateTestCaseLogAssertions : CommandBase
{
    public Guid TestCaseLogId { get; set; }
    public IEnumerable<CreateTestCaseLogAssertion> Assertions { get; set; }
}
