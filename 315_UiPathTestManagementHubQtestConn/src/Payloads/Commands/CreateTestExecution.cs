/*
 * Command tying a hub test execution to a qTest test suite id under one connection.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.Qtest.Connector.Payloads.Commands
{
    public class CreateTestExecution : CommandBase
    {
        public Guid ConnectionId { get; set; }

        public int QtestTestSuiteId { get; set; }

        public Guid TmTestExecutionId { get; set; }
    }
}
