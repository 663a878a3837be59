/*
 * Contract pairing a read-only list of business event definitions with SQL parameters built for
 * one metrics date.
 */
using System;
using System.Collections.Generic;

namespace UiPath.TestManagementHub.WebAPI.Telemetry.BusinessTelemetry
{
    public interface IBusinessEventDefinitions
    {
        public IReadOnlyList<BusinessEventDefinition> Definitions { get; }

        IDictionary<string, object> GetSqlParameters(DateTime metricsDate);
    }
}
