/*
 * Step log command adding a TenantId to the TestStepLogBase fields.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class CreateTestStepLog : TestStepLogBase
{
    public Guid TenantId { get; set; }
}
