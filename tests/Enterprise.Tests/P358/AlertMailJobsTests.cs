using System;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Abp.Authorization.Users;
using Abp.Configuration;
using Abp.EntityFramework;
using Abp.Net.Mail;
using Abp.Net.Mail.Smtp;
using Abp.Notifications;
using Castle.MicroKernel.Registration;
using UiPath.Orchestrator.Core.BackgroundJobs.System;
using UiPath.Orchestrator.Core.Interfaces;
using UiPath.Orchestrator.Core.Model.Authentication;
using UiPath.Orchestrator.Core.Model.Authorization.Roles;
using UiPath.Orchestrator.Core.Model.MultiTenancy;
using UiPath.Orchestrator.DataAccess.EntityFramework.EntityFramework;
using UiPath.Orchestrator.Resources.Server;
using UiPath.Orchestrator.Views;
using Xunit;

namespace Enterprise.Tests.P358;

/// <summary>
/// The alert mail jobs as the container runs them, rendering with the web program's template
/// renderer and sending through the framework's SMTP sender over the stored mail settings; the
/// sender drops the mails into a pick-up folder, as no mail server runs here.
/// </summary>
public sealed class AlertMailJobsTests : IDisposable
{
    private readonly string _pickup = Directory.CreateTempSubdirectory("p358-mails").FullName;
    private readonly CoreTestHost _host;

    public AlertMailJobsTests()
    {
        _host = new CoreTestHost(ioc => ioc.IocContainer.Register(
            Component.For<IEmailSender>().ImplementedBy<PickupEmailSender>().DependsOn(Dependency.OnValue("folder", _pickup)).LifestyleTransient(),
            Component.For<IEmailTemplateRenderer>().ImplementedBy<EmailTemplateRenderer>().LifestyleTransient()));
        _host.Add<Setting, long>(new Setting(null, null, EmailSettingNames.Smtp.Host, "localhost"), new Setting(null, null, EmailSettingNames.DefaultFromAddress, "orchestrator@example.com"));
        _host.Add<UiTenant, int>(new UiTenant { TenancyName = "acme", Name = "Acme" });
        _host.Add<UiUser, long>(User("ann@example.com"), User("no address"), User("bob@example.com"));

        // Ann's role may view alerts; Bob holds no role.
        _host.Add<UiRole, int>(new UiRole(1, "Viewer", "Viewer"));
        _host.Add<UserRole, long>(new UserRole(1, 1, 1));
        _host.InUnitOfWork(() => _host.Resolve<IDbContextProvider<UiPathDbContext>>().GetDbContext().Database
            .ExecuteSqlCommand("INSERT INTO [Permissions] ([Name], [IsGranted], [RoleId]) VALUES (@p0, 1, @p1)", "Alerts.View", 1));
    }

    public void Dispose()
    {
        _host.Dispose();
        Directory.Delete(_pickup, true);
    }

    private static UiUser User(string email) => new() { TenantId = 1, UserName = email, Name = email, Surname = "S", EmailAddress = email, Password = "-" };

    private sealed class PickupEmailSender(ISmtpEmailSenderConfiguration configuration, string folder) : SmtpEmailSender(configuration)
    {
        protected override async Task SendEmailAsync(MailMessage mail)
        {
            using var client = BuildClient();
            client.DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory;
            client.PickupDirectoryLocation = folder;
            await client.SendMailAsync(mail);
        }
    }

    /// <summary>
    /// An error alert of now, an information alert of now and an error alert of two days ago, all
    /// stored for every user.
    /// </summary>
    private void AddAlerts()
    {
        var alerts = new[] { (NotificationSeverity.Error, 0), (NotificationSeverity.Info, 0), (NotificationSeverity.Error, -2) }
            .Select((a, i) => new TenantNotificationInfo { Id = Guid.NewGuid(), TenantId = 1, NotificationName = "Alert" + i, Severity = a.Item1, CreationTime = DateTime.Now.AddDays(a.Item2).AddMinutes(-1) })
            .ToArray();
        _host.Add<TenantNotificationInfo, Guid>(alerts);
        _host.Add<UserNotificationInfo, Guid>(alerts.SelectMany(a => new[] { 1L, 2L, 3L }, (a, user) => new UserNotificationInfo(Guid.NewGuid()) { TenantId = 1, UserId = user, TenantNotificationId = a.Id }).ToArray());
    }

    /// <summary>
    /// The dropped mails, their quoted-printable lines joined.
    /// </summary>
    private string[] Mails() => Directory.GetFiles(_pickup).Select(file => Regex.Replace(File.ReadAllText(file), "=\r?\n", "")).ToArray();

    [Fact]
    public async Task The_periodic_error_mail_lists_the_recent_error_alerts_to_the_users_with_an_address_who_may_view_alerts()
    {
        AddAlerts();

        await _host.Resolve<SendPeriodicErrorMailAsync>().ExecuteAsync(new BaseSystemJobArgs());

        var mail = Assert.Single(Mails());
        Assert.Contains("To: ann@example.com", mail);
        Assert.Contains("Subject: " + Resource.Alerts_PeriodicErrorEmailTitle, mail);
        Assert.Contains("Alert0", mail);
        Assert.DoesNotContain("Alert1", mail);
        Assert.DoesNotContain("Alert2", mail);
    }

    [Fact]
    public async Task The_daily_mail_lists_every_alert_of_the_last_day()
    {
        AddAlerts();

        await _host.Resolve<SendDailyAlertMailJob>().ExecuteAsync(new BaseSystemJobArgs());

        var mail = Assert.Single(Mails());
        Assert.Contains("Alert0", mail);
        Assert.Contains("Alert1", mail);
        Assert.DoesNotContain("Alert2", mail);
    }

    [Fact]
    public async Task No_licence_expiration_mail_goes_out_as_the_licence_manager_shows_no_licence()
    {
        _host.Add<UiRole, int>(new UiRole(1, "Administrator", "Administrator"));
        _host.Add<UserRole, long>(new UserRole(1, 1, 2));

        await _host.Resolve<SendLicenseExpirationAlertMailJob>().ExecuteAsync(new BaseSystemJobArgs());

        Assert.Empty(Mails());
    }
}
