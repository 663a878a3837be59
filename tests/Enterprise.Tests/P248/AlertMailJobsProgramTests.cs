using System.Threading.Tasks;
using Abp.Dependency;
using UiPath.Orchestrator.Core.BackgroundJobs;
using UiPath.Orchestrator.Core.BackgroundJobs.System;
using UiPath.Orchestrator.Core.Interfaces;
using UiPath.Orchestrator.Views;
using Xunit;

namespace Enterprise.Tests.P248
{
    [Collection(ProgramHost.Collection)]
    public class AlertMailJobsProgramTests
    {
        [Fact]
        public async Task The_program_runs_the_alert_mail_jobs_with_its_template_renderer()
        {
            await ProgramHost.AppAsync();

            Assert.IsType<EmailTemplateRenderer>(IocManager.Instance.Resolve<IEmailTemplateRenderer>());
            foreach (var job in new BaseSystemJob[] { IocManager.Instance.Resolve<SendDailyAlertMailJob>(), IocManager.Instance.Resolve<SendPeriodicErrorMailAsync>(), IocManager.Instance.Resolve<SendLicenseExpirationAlertMailJob>() })
            {
                Assert.Equal(BackgroundJobAction.None, await job.ExecuteAsync(new BaseSystemJobArgs()));
            }
        }
    }
}
