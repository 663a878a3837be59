/*
 * Holds a business telemetry event's name and query list, both reassignable, plus an aggregation
 * key that is fixed at construction.
 */
using System.Collections.Generic;

namespace UiPath.TestManagementHub.WebAPI.Telemetry.BusinessTelemetry
{
    public sealed class BusinessEventDefinition
    {
        public string EventName { get; set; }

        public BusinessEventDefinition(string aggregatedBy)
        {
            AggregatedBy = aggregatedBy;
        }

        public List<string> Queries { get; set; }

        public string AggregatedBy { get; }
    }
}
