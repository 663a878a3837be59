/*
 * Paged and sorted filter for listing insights requests by a list of report types and one optional
 * status. The JSON names are reportTypes and status, and the status is read and written by its
 * enum name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Collections.Generic;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.PagingSorting;
using UiPath.TestManagementHub.Reporting.Abstractions.Enums;

namespace UiPath.TestManagementHub.Reporting.Abstractions.RequestModels;

public class InsightsFilteredRequestModel : PagingSortingRequestModel
{
    [JsonProperty("reportTypes")]
    public IList<InsightsReportType> InsightsReportTypes { get; set; }

    [JsonProperty("status")]
    [JsonConverter(typeof(StringEnumConverter))]
    public Status? Status { get; set; }
}
