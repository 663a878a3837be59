/*
 * Plain record of one test case result in an execution, by variation, with optional start and end
 * times and the Jira TestKey; it has no JSON attributes.
 */
using System;

using UiPath.TestManagementHub.XRay.Connector.Payloads.Enums;

namespace UiPath.TestManagementHub.XRay.Connector.Payloads.DTOs
{
    public class XRayTestCaseLogWithKey
    {
        public Guid TestCaseId { get; set; }

        public Guid TestExecutionId { get; set; }

        public string VariationId { get; set; }

        public DateTime? ExecutionStart { get; set; }

        public DateTime? ExecutionEnd { get; set; }

        public Result Result { get; set; }

        public string TestKey { get; set; }
    }
}
