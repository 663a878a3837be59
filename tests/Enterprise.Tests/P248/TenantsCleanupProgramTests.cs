using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Domain.Uow;
using Abp.EntityFramework;
using Quartz;
using UiPath.Orchestrator.Application.BackgroundJobs;
using UiPath.Orchestrator.Core.BackgroundJobs.System;
using UiPath.Orchestrator.Core.Interfaces.Repositories;
using UiPath.Orchestrator.DataAccess.EntityFramework.EntityFramework;
using UiPath.Orchestrator.Scheduling.Jobs;
using Xunit;

namespace Enterprise.Tests.P248
{
    [Collection(ProgramHost.Collection)]
    public class TenantsCleanupProgramTests
    {
        /// <summary>
        /// Runs the system job in the program's container as its scheduler's RunSystemJobAsync does
        /// (the job's data as the system jobs' setup writes it); answers what the run left as its result.
        /// </summary>
        internal static async Task<object> RunSystemJobAsync(Type jobType)
        {
            await ProgramHost.AppAsync();
            var context = new SyncJobExecutionContext
            {
                JobDetail = JobBuilder.Create<QuartzJob>().WithIdentity(jobType.Name, "ORCHESTRATOR_INTERNAL")
                    .SetJobData(Abp.Quartz.QuartzJobDataWrapper.WrapJobType(jobType, new BaseSystemJobArgs())).Build(),
            };
            using (var job = IocManager.Instance.ResolveAsDisposable<QuartzJob>())
            {
                await job.Object.Execute(context);
            }

            return context.Result;
        }

        private static Exception Innermost(object result)
        {
            var error = Assert.IsType<JobExecutionException>(result).InnerException;
            while (error.InnerException != null)
            {
                error = error.InnerException;
            }

            return error;
        }

        /// <summary>
        /// The program resolves the clean-up job with its repositories; the test database has no SQL
        /// Server catalog, so the run ends at the catalog's query for the tables.
        /// </summary>
        [Fact]
        public async Task The_tenants_cleanup_job_resolves_in_the_program_and_reads_the_tables_from_the_SQL_Server_catalog()
        {
            Assert.Contains("no such table: sys.tables", Assert.IsType<SQLiteException>(Innermost(await RunSystemJobAsync(typeof(TenantsCleanupJob)))).Message);
        }

        /// <summary>
        /// The timeout of the queue items left in progress uses the context inside its own unit of
        /// work: on the test database it ends at the SQL Server parameter of its procedure's call.
        /// </summary>
        [Fact]
        public async Task The_in_progress_items_job_reaches_its_SQL_Server_statement_inside_a_unit_of_work()
        {
            Assert.IsType<InvalidCastException>(Innermost(await RunSystemJobAsync(typeof(UpdateUncompletedItemsJob))));
        }

        /// <summary>
        /// The clean-up's deletes remove the deleted tenant's rows (a table of its own, a table joined
        /// through its TenantId one, the tenant) and keep the other tenant's; the unit of work is not
        /// completed, so its rows roll back.
        /// </summary>
        [Fact]
        public async Task The_tenant_tables_deletes_remove_only_the_given_tenants_rows()
        {
            await ProgramHost.AppAsync();
            var uowManager = IocManager.Instance.Resolve<IUnitOfWorkManager>();
            using var uow = uowManager.Begin();
            var database = IocManager.Instance.Resolve<IDbContextProvider<UiPathDbContext>>().GetDbContext().Database;
            database.ExecuteSqlCommand("INSERT INTO [Tenants] ([Id], [Name]) VALUES (9001, 'gone'), (9002, 'kept')");
            database.ExecuteSqlCommand("INSERT INTO [ProcessSchedules] ([Id], [TenantId]) VALUES (9001, 9001), (9002, 9002)");
            database.ExecuteSqlCommand("INSERT INTO [ProcessSchedulesXRobots] ([ProcessScheduleId], [RobotId]) VALUES (9001, 1), (9002, 2)");
            var tables = IocManager.Instance.Resolve<ITenantTablesRepository>();
            var gone = new List<int> { 9001 };

            Assert.Equal(1, await tables.HardDeleteTableEntriesForTenantsAsync("[ProcessSchedulesXRobots]", "[ProcessSchedules]", "ProcessScheduleId", "Id", gone));
            Assert.Equal(1, await tables.HardDeleteTableEntriesForTenantsAsync("[ProcessSchedules]", gone));
            Assert.Equal(1, await tables.HardDeleteTenantsByIdAsync(gone));

            Assert.Equal(new long[] { 9002 }, database.SqlQuery<long>("SELECT [Id] FROM [Tenants] WHERE [Id] > 9000").ToList());
            Assert.Equal(new long[] { 9002 }, database.SqlQuery<long>("SELECT [Id] FROM [ProcessSchedules] WHERE [Id] > 9000").ToList());
            Assert.Equal(new long[] { 9002 }, database.SqlQuery<long>("SELECT [ProcessScheduleId] FROM [ProcessSchedulesXRobots] WHERE [ProcessScheduleId] > 9000").ToList());
        }
    }
}
