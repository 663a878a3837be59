/*
 * Options for an insights request, holding the test executions filter. ToString serializes the
 * whole object to JSON with Json.NET.
 */
using Newtonsoft.Json;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;

namespace UiPath.TestManagementHub.Reporting.Abstractions.RequestModels;

public class InsightsRequestOptions
{
    public TestExecutionsInsightsRequestModel TestExecutionsFilter { get; set; }

    public override string ToString()
    {
        return JsonConvert.SerializeObject(this);
    }
}
