/*
 * Produces a series of summed test-result counts for one project, one entry per fixed-length time
 * window. GetAggregatedResultsAsync walks window start dates and, for each, awaits
 * GetTimedResultAsync, which loads that project's results in the window and totals four counters.
 * Windows run one after another, each with its own database query.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Reporting.Persistence;
using UiPath.TestManagementHub.WebApiCommon.Service;
using UiPath.TestManagementHub.Reporting.Domain;
using UiPath.TestManagementHub.Reporting.Abstractions;
using UiPath.TestManagementHub.Common.UnitOfWork;
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore;
using UiPath.TestManagementHub.Reporting.Abstractions.DTOs;

namespace UiPath.TestManagementHub.Reporting.Services
{
    [UnitOfWork]
    public class ResultReporter :
        BaseEntityWithIdService<ReportingDbContext, ExecutionResultEntity, ExecutionResultEntity>, IResultReporter
    {
        public ResultReporter(
            IDbContextProvider<ReportingDbContext> dbContextProvider, 
            IServiceUtilities<ResultReporter> serviceUtilities) 
            : base(dbContextProvider, serviceUtilities){}

        public async Task<IEnumerable<AggregatedTestResultsDto>> GetAggregatedResultsAsync(
            Guid projectId, DateTime fromDate, DateTime toDateInclusive, ReportDurationMode mode)
        {
            List<AggregatedTestResultsDto> dailyResults = new List<AggregatedTestResultsDto>();

            DateTime currentDate = fromDate;

            while (currentDate <= toDateInclusive)
            {
                AggregatedTestResultsDto dailyResult = await GetTimedResultAsync(projectId, currentDate, (int) mode);
                dailyResults.Add(dailyResult);

                // The numeric value of mode sets both the step and the window length. For example,
                // from D to D+10 with a value of 7 gives windows starting at D and D+7. The second
                // window runs to D+14, past the inclusive end.
                currentDate = currentDate.AddDays((int) mode);
            }

            return dailyResults;
        }

        private async Task<AggregatedTestResultsDto> GetTimedResultAsync(
            Guid projectId, DateTime fromDate, int timeSpanInDays = 1)
        {
            var toDateExclusive = fromDate.AddDays(timeSpanInDays);

            // The start is inclusive and the end exclusive, so back-to-back windows never count
            // the same result twice.
            List<ExecutionResultEntity> resultEntities = await GetQueryable()
                .Where(res => res.ProjectId.Equals(projectId)
                              && res.ReportingDate >= fromDate && res.ReportingDate < toDateExclusive)
                .ToListAsync(CancellationToken);
            
            
            // Sums run in memory over the loaded rows. An empty window yields all zeros rather
            // than no entry.
            int passed = resultEntities.Sum(r => r.Passed);
            int failed = resultEntities.Sum(r => r.Failed);
            int noResult = resultEntities.Sum(r => r.NoResult);
            int notExecuted = resultEntities.Sum(r => r.NotExecuted);
            
            var resultDto = new TestResultsDto
            {
                Passed = passed,
                Failed = failed,
                NoResult = noResult,
                NotExecuted = notExecuted
            };

            return new AggregatedTestResultsDto
            {
                From = fromDate,
                To = toDateExclusive,
                Results = resultDto,
            };
        }
    }
}
