/*
 * Command to log a hub test case result against a qTest test run and test case version. Its
 * properties have no JsonProperty names, unlike QtestTestCaseLogDto.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.Qtest.Connector.Payloads.Commands
{
    public class CreateTestCaseLog : CommandBase
    {
        public Guid ConnectionId { get; set; }

        public Guid TmTestCaseId { get; set; }

        public Guid TmTestExecutionId { get; set; }
        
        public int QtestTestRunId { get; set; }

        public int QtestTestCaseVersionId { get; set; }

        public string VariationId { get; set; }
    }
}
