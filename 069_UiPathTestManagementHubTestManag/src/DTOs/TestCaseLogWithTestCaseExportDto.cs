/*
 * A test case log flattened for export, adding the test case key and name and the execution name
 * as plain strings. These added properties have no JSON names.
 */
namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs
{
    public class TestCaseLogWithTestCaseExportDto : TestCaseLogDto
    {
        public string TestCaseObjKey { get; set; }

        public string TestCaseName { get; set; }

        public string TestExecutionName { get; set; }
    }
}
