using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Reporting.Domain;
using UiPath.TestManagementHub.Common.Database;
using Microsoft.EntityFrameworkCore;

namespace UiPath.TestManagementHub.Reporting.Persistence
{
    /// <summary>
    /// Results context; ExecutionResults backs ResultWriter, and InsightsRequests lives in the same
    /// context, so both share its options and context properties.
    /// </summary>
    public class ReportingDbContext : DbContextBase
    {
        public ReportingDbContext(IContextPropertiesProvider contextPropertiesProvider, DbContextOptions options) : base(contextPropertiesProvider, options)
        {
        }

        public DbSet<ExecutionResultEntity> ExecutionResults { get; set; }
        public DbSet<InsightsRequestEntity> InsightsRequests { get; set; }
    }
}
