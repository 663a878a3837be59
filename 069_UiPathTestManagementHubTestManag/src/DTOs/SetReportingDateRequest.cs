/*
 * Request body holding a single date, read from the JSON key reportingDate.
 */
using System;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs
{
    public class SetReportingDateRequest
    {
        [JsonProperty("reportingDate")]
        public DateTime ReportingDate { get; set; }
    }
}
