/*
 * Holds only the qTest test suite id, under the JSON key "QtestTestSuiteId".
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Qtest.Connector.Payloads.DTOs;

public class QtestTestExecutionDto
{
    [JsonProperty("QtestTestSuiteId")]
    public int QtestTestSuiteId { get; set; }
}
