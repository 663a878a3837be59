/*
 * Command raising a defect from one test case log, located by execution, test case and variation,
 * along with a link to that log.
 */
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands
{
    public class CreateDefectFromTestCaseLog : CommandBase
    {
        public Guid TestExecutionId { get; set; }

        public Guid TestCaseId { get; set; }

        public string VariationId { get; set; }

        public string LinkToTestCaseLog { get; set; }
    }
}
