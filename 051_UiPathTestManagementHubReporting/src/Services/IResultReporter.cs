/*
 * Contract for getting a project's test results aggregated over a date range.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Reporting.Abstractions.DTOs;
using UiPath.TestManagementHub.Reporting.Domain;

namespace UiPath.TestManagementHub.Reporting.Services
{
    public interface IResultReporter
    {
        /// <summary>
        /// The parameter name says the end date is included, and mode sets the bucket size.
        /// </summary>
        Task<IEnumerable<AggregatedTestResultsDto>> GetAggregatedResultsAsync(System.Guid projectId,
            System.DateTime fromDate, System.DateTime toDateInclusive, ReportDurationMode mode);
    }
}
