/*
 * Turns a UiPathTestReport into a JUnit-style XML file and saves it. It builds one testsuite
 * element per test set execution and one testcase element per test case execution inside it, with
 * failures and cancellations as error or failure children. Orchestrator links are built from
 * format templates made once per call, then filled with the set id, job id or test case name for
 * each case. Only the shape of the XML is produced here; reading the report and choosing this
 * converter happen elsewhere.
 */
namespace UiPath.CommandLine.Core.Utils
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;

    using Models.Reporting;
    using Extensions;

    using Newtonsoft.Json;

    using Orchestrator.Web.ClientV3;

    using System.Xml.Linq;

    /// <inheritdoc />
    public class JUnitTestReportConverter : ITestReportConverter
    {
        /// <inheritdoc />
        public async Task Convert(UiPathTestReport obj, string destinationFilePath, string expandedOrchestratorUrl,
            long? orgUnitId = null)
        {
            var testxml = new XElement("testsuites");
            // Adds a trailing slash when missing, so the relative "test/executions/..." paths
            // below join onto the base URL instead of being glued to its last segment.
            if (!expandedOrchestratorUrl.EndsWith('/'))
            {
                expandedOrchestratorUrl += "/";
            }

            var testCaseLogUrlBase = CreateTestCaseLogUrl(expandedOrchestratorUrl, orgUnitId);
            // {0} is filled with the test set execution id; when a folder id is given it is passed
            // as the fid query parameter.
            var testSetUrlBase = expandedOrchestratorUrl + "test/executions/{0}" + (orgUnitId != null ? $"?fid={orgUnitId}" : string.Empty);
            // {0} is the set id and {1} the test case name. The fid parameter is joined with '&'
            // here because the template already has a '?'.
            var testCaseUrlBase = expandedOrchestratorUrl + "test/executions/{0}?search={1}" + (orgUnitId != null ? $"&fid={orgUnitId}" : string.Empty);

            foreach (var testSetExecution in obj.TestSetExecutions)
            {
                var testSetUrl = string.Format(testSetUrlBase, testSetExecution.Id);

                XElement testSuiteXml = new XElement("testsuite");
                testSuiteXml.Add(
                    new XAttribute("time", (testSetExecution.DurationMs / 1000d).ToString(CultureInfo.InvariantCulture)),
                    new XAttribute("tests", testSetExecution.TestCaseExecutions.Count),
                    new XAttribute("failures", testSetExecution.FailuresCount),
                    new XAttribute("errors", testSetExecution.ErrorsCount),
                    new XAttribute("cancelled", testSetExecution.CanceledCount),
                    new XAttribute("hostname", testSetExecution.Environment),
                    new XAttribute("id", testSetExecution.Id),
                    new XAttribute("name", testSetExecution.Name),
                    new XAttribute("package", string.Join("; ", from p in testSetExecution.Packages select $"{p.Name}-{p.Version}")),
                    new XAttribute("timestamp", testSetExecution.StartTime));

                foreach (var testCaseExecution in testSetExecution.TestCaseExecutions)
                {
                    var testCaseUrl = string.Format(testCaseLogUrlBase, testSetExecution.Id, testCaseExecution.JobId);
                    var testCaseSearchUrl = string.Format(testCaseUrlBase, testSetExecution.Id, testCaseExecution.Name);
                    // Data-driven runs of one test case share a Name, so the variation id is
                    // appended to keep them apart: Name "Login" with variation "row2" becomes
                    // "Login_row2".
                    var name = string.IsNullOrEmpty(testCaseExecution.DataVariationIdentifier)
                        ? testCaseExecution.Name
                        : $"{testCaseExecution.Name}_{testCaseExecution.DataVariationIdentifier}";

                    var testCaseXml = new XElement("testcase");
                    testCaseXml.Add(new XAttribute("assertions", testCaseExecution.Assertions.Count),
                        new XAttribute("classname", $"{testCaseExecution.PackageIdentifier}"),
                        new XAttribute("name", $"{name}"),
                        new XAttribute("status", testCaseExecution.Status),
                        new XAttribute("time", (testCaseExecution.DurationMs / 1000d).ToString(CultureInfo.InvariantCulture)));

                    // Status is held as a string, so it is compared with the enum's name and not
                    // with the enum value.
                    if (testCaseExecution.Status == TestCaseExecutionStatus.Failed.ToString())
                    {
                        string failType;
                        string failMessage;
                        string failKind;
                        //Faulted is when the test case execution failed in execution itself not on assertion level.
                        if (testCaseExecution.Assertions.All(assertion => assertion.Succeeded))
                        {
                            failType = "error";
                            failMessage = $"A fault occurred while executing job {testCaseExecution.JobId} for {name}. More details at {testCaseSearchUrl}";
                            failKind = "Fault";
                        }
                        else //There is at least 1 assertion failure in test case.
                        {
                            failType = "failure";
                            failMessage = $"One or more assertions failed. More details at {testCaseSearchUrl}";
                            failKind = "AssertionError";
                        }

                        testCaseXml.Add(
                            new XElement(failType,
                                new XAttribute("message", failMessage),
                                new XAttribute("type", failKind)));
                    }
                    else if (testCaseExecution.Status == TestCaseExecutionStatus.Cancelled.ToString())
                    {
                        // Cancellation is written as an "error" element, so JUnit consumers count
                        // it alongside errors.
                        testCaseXml.Add(
                            new XElement("error",
                                new XAttribute("message", $"Job execution {testCaseExecution.JobId} for {name} was cancelled."),
                                new XAttribute("type", "Cancelled")));
                    }

                    // Empty argument payloads are shown as "{}" so the system-out line always ends
                    // in a JSON-looking value.
                    var inputArguments = testCaseExecution.InputArguments.HasContent() ? testCaseExecution.InputArguments : "{}";
                    var outputArguments = testCaseExecution.OutputArguments.HasContent() ? testCaseExecution.OutputArguments : "{}";

                    // The lines carry explicit \r\n separators inside one AppendLine, so the block
                    // keeps CRLF breaks whatever Environment.NewLine is.
                    var systemOut = new StringBuilder().AppendLine(
                        $"Test case {testCaseExecution.Name} (v{testCaseExecution.VersionNumber}) executed as job {testCaseExecution.JobId} and took {(int)testCaseExecution.DurationMs}ms.\r\n" +
                        $"Logs are available at {testCaseUrl}\r\n" +
                        $"Test case execution url: {testCaseSearchUrl}\r\n" +
                        $"Input arguments {inputArguments}\r\n" +
                        $"Output arguments {outputArguments}");

                    // Removes Unicode noncharacters from each assertion message before it goes
                    // into XML text: U+FDD0–U+FDEF, U+FFFE/U+FFFF, and the last two code points of
                    // each supplementary plane, which are matched as surrogate pairs.
                    var assertionDetails = testCaseExecution.Assertions
                                            .ConvertAll(assertion => Regex.Replace(
                                            assertion.Message,
                                            @"[\uFDD0-\uFDEF]|[\uFFFE\uFFFF]|\uD83F[\uDFFE\uDFFF]|\uD87F[\uDFFE\uDFFF]|\uD8BF[\uDFFE\uDFFF]|\uD8FF[\uDFFE\uDFFF]|\uD93F[\uDFFE\uDFFF]|\uD97F[\uDFFE\uDFFF]|\uD9BF[\uDFFE\uDFFF]|\uD9FF[\uDFFE\uDFFF]|\uDA3F[\uDFFE\uDFFF]|\uDA7F[\uDFFE\uDFFF]|\uDABF[\uDFFE\uDFFF]|\uDAFF[\uDFFE\uDFFF]|\uDB3F[\uDFFE\uDFFF]|\uDB7F[\uDFFE\uDFFF]|\uDBBF[\uDFFE\uDFFF]|\uDBFF[\uDFFE\uDFFF]",
                                            string.Empty));

                    if (assertionDetails.Any())
                    {
                        // Assertion messages are joined with a bare "\n", unlike the CRLF lines
                        // above.
                        systemOut.AppendLine($"Assertions\r\n{string.Join("\n", assertionDetails)}");
                    }

                    if (testCaseExecution.RobotLogs != null && testCaseExecution.RobotLogs.Any())
                    {
                        // Robot logs are appended as one JSON array. A null list and an empty list
                        // both skip this line.
                        systemOut.AppendLine($"Robot logs {JsonConvert.SerializeObject(testCaseExecution.RobotLogs)}");
                    }

                    testCaseXml.Add(new XElement("system-out", systemOut.ToString()));
                    testSuiteXml.Add(testCaseXml);
                }

                if (testSetUrlBase.HasContent())
                {
                    testSuiteXml.Add(
                        new XElement("system-out",
                            $"Test set execution {testSetExecution.Name} took {(int)testSetExecution.DurationMs}ms.\r\nTest set execution url: {testSetUrl}"));
                }

                testxml.Add(testSuiteXml);
            }

            // A path that contains "xml" anywhere, not only as an extension, is used as given. Any
            // other path gets ".xml" appended, so "report" is saved as "report.xml".
            testxml.Save(destinationFilePath.Contains("xml") ? destinationFilePath : $"{destinationFilePath}.xml");
        }

        /// <summary>
        /// Builds the template for a test case's log page: {0} is the test set id and {1} the job
        /// id, with fid added as the only query parameter when a folder id is given.
        /// </summary>
        private static string CreateTestCaseLogUrl(string expandedOrchestratorUrl, long? orgUnitId = null)
        {
            var testCaseUrlBase =
                expandedOrchestratorUrl + "test/executions/{0}/logs/{1}";

            if (orgUnitId != null)
            {
                testCaseUrlBase += $"?fid={orgUnitId}";
            }

            return testCaseUrlBase;
        }
    }
}
