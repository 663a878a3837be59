/*
 * Command setting a test case log's Result, which is None, Passed or Failed, by log id.
 */
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using System;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class UpdateTestCaseLogResult : CommandBase
{
    public Guid Id { get; set; }
    public Result Result { get; set; }
}
