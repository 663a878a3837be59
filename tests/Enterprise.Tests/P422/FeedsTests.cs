using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Authorization.Users;
using Abp.Configuration;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.Events.Bus;
using Castle.MicroKernel.Registration;
using Enterprise.Tests.P007;
using Enterprise.Tests.P358;
using Microsoft.Extensions.Options;
using UiPath.Orchestrator.Core.DataProtection.Interfaces;
using UiPath.Orchestrator.Core.DirectoryService;
using UiPath.Orchestrator.Core.Model.Authentication;
using UiPath.Orchestrator.Core.Model.Authorization.Folders;
using UiPath.Orchestrator.Core.Model.Folders;
using UiPath.Orchestrator.Core.Services.OrganizationUnits;
using UiPath.Orchestrator.DataContracts;
using UiPath.Orchestrator.Packages;
using UiPath.Orchestrator.Packages.Feeds;
using UiPath.Orchestrator.Resources.Server;
using Xunit;

namespace Enterprise.Tests.P422;

public class FeedsTests
{
    /// <summary>
    /// The users (with their logins) in memory, and a directory that puts the user S-1-5-21-7 of corp in the group S-1-5-21-90.
    /// </summary>
    internal static void UseDirectory(PackagesTestHost host, params UiUser[] users)
    {
        var userRows = new MemoryRepository<UiUser>();
        var loginRows = new MemoryRepository<UserLogin>();
        userRows.Rows.AddRange(users);
        loginRows.Rows.AddRange(users.SelectMany(u => u.Logins));
        host.Resolve<IIocManager>().IocContainer.Register(
            Component.For<IRepository<UiUser, long>>().Instance(userRows).IsDefault(),
            Component.For<IRepository<UserLogin, long>>().Instance(loginRows).IsDefault(),
            Component.For<IOptions<DirectorySettings>>().Instance(Options.Create(new DirectorySettings())),
            Component.For<IDirectoryClient>().Instance(Proxy.Of<IDirectoryClient>(call => Task.FromResult<IReadOnlyList<DirectoryGroupDto>>(
                call.Arguments is ["corp", "S-1-5-21-7"] ? new[] { new DirectoryGroupDto { Identifier = "S-1-5-21-90" } } : Array.Empty<DirectoryGroupDto>()))).IsDefault());
    }

    private static void SetSetting(PackagesTestHost host, string name, string value, int? tenantId = null)
        => host.Settings.Rows.Add(new Setting(tenantId, null, name, value));

    [Fact]
    public async Task Standard_feeds_take_the_deployment_settings_and_hand_their_keys_to_the_tenant()
    {
        using var host = new PackagesTestHost();
        SetSetting(host, "Deployment.Libraries.Internal", "false");
        SetSetting(host, "Deployment.Libraries.Url", "https://libs.example/v3/index.json");
        SetSetting(host, "Deployment.Libraries.AuthenticationType", "ApiKey");
        SetSetting(host, "Deployment.Processes.AuthenticationType", "WindowsAuthentication");

        await host.Request(() => host.Resolve<IFeedsManager>().As<FeedsManager>().CreateStandardFeedsAsync());

        var processes = host.Feeds.Rows.Single(x => x.Purpose == FeedType.Processes);
        var libraries = host.Feeds.Rows.Single(x => x.Purpose == FeedType.Library);
        Assert.False(processes.IsExternal);
        Assert.False(processes.IsPublic);
        Assert.Equal(32, processes.ApiKey.Length);
        Assert.Equal("PROCESSES", processes.NormalizedName);
        Assert.Equal(1, processes.TenantId);
        Assert.True(libraries.IsExternal);
        Assert.Equal("https://libs.example/v3/index.json", libraries.ExternalUrl);
        Assert.Equal(FeedAuthenticationType.ApiKey, libraries.AuthenticationType);
        Assert.Null(libraries.ApiKey);
        var tenantSettings = host.Settings.Rows.Where(x => x.TenantId == 1).ToDictionary(x => x.Name, x => x.Value);
        Assert.Equal(processes.ApiKey, tenantSettings["NuGet.Packages.ApiKey"]);
        Assert.False(tenantSettings.ContainsKey("NuGet.Activities.ApiKey"));
    }

    [Fact]
    public async Task A_feed_is_found_by_name_in_its_tenant_and_shared_libraries_come_from_the_host()
    {
        using var host = new PackagesTestHost();
        var tenantProcesses = host.AddFeed("Processes", FeedType.Processes, 1, f => f.AllowPackageDeletion = true);
        var tenantLibraries = host.AddFeed("Libraries", FeedType.Library, 1);
        var hostLibraries = host.AddFeed("Libraries", FeedType.Library, null);
        var manager = host.Resolve<IFeedsManager>().As<FeedsManager>();

        var processes = await host.Request(() => manager.FindFeedAsync("acme", "processes"));
        var libraries = await host.Request(() => manager.FindFeedAsync("acme", "Libraries"));
        Assert.Equal(tenantProcesses.Id, processes.FeedInfo.Id);
        var info = Assert.IsType<InternalFeedInfo>(processes.FeedInfo);
        Assert.Equal("acme-key", info.StorageKey);
        Assert.Equal(FeedType.Processes, info.Purpose);
        Assert.True(info.AllowPackageDeletion);
        Assert.Equal(tenantProcesses.ApiKey, info.ApiKey);
        Assert.Equal(tenantLibraries.Id, libraries.FeedInfo.Id);
        Assert.Null(await host.Request(() => manager.FindFeedAsync("nobody", "Processes")));

        await host.Request(() => host.Resolve<UiPath.Orchestrator.Core.Services.Settings.IUiSettingManager>().ChangeSettingForTenantAsync(1, "Deployment.Libraries.UseSharedFeed", "true"));
        var shared = await host.Request(() => manager.FindFeedAsync("acme", "Libraries"));
        Assert.Equal(hostLibraries.Id, shared.FeedInfo.Id);
        Assert.Null(shared.FeedInfo.Tenant);
    }

    [Fact]
    public async Task A_feed_of_an_inactive_tenant_or_an_external_feed_without_its_credentials_is_refused()
    {
        using var host = new PackagesTestHost();
        var password = await host.Resolve<IDataProtectionService>().ProtectAsync("secret", 1);
        var inactive = host.AddFeed("Processes", FeedType.Processes, 2);
        var basic = host.AddFeed("Ext", FeedType.Library, 1, f => { f.IsExternal = true; f.ExternalUrl = "https://ext.example/"; f.AuthenticationType = FeedAuthenticationType.BasicAuthentication; f.BasicUserName = "ann"; f.BasicPassword = password; });
        var windows = host.AddFeed("Win", FeedType.Library, 1, f => { f.IsExternal = true; f.ExternalUrl = "https://win.example/"; f.AuthenticationType = FeedAuthenticationType.WindowsAuthentication; });
        var manager = host.Resolve<IFeedsManager>();

        host.Session.TenantId = 2;
        await Assert.ThrowsAsync<InvalidOperationException>(() => host.Request(() => manager.GetFeedAsync(inactive.Id)));
        host.Session.TenantId = 1;
        var external = Assert.IsType<ExternalFeedInfo>((await host.Request(() => manager.GetFeedAsync(basic.Id))).FeedInfo);
        Assert.Equal("ann", external.UserName);
        Assert.Equal((password, "secret"), (external.EncryptedPassword, external.ClearTextPassword));
        Assert.Equal("https://ext.example/", (await host.Request(() => manager.GetFeedAsync(basic.Id))).GetFeedAddress("https://server"));
        await Assert.ThrowsAsync<InvalidOperationException>(() => host.Request(() => manager.GetFeedAsync(windows.Id)));
    }

    [Fact]
    public async Task Folder_feeds_are_created_linked_and_deleted_with_their_packages_when_the_feed_allows_it()
    {
        using var host = new PackagesTestHost();
        var manager = host.Resolve<IFeedsManager>().As<FeedsManager>();
        host.Folders.Rows.Add(new UiOrganizationUnit { Id = 5, FullyQualifiedName = "Finance", Code = "00005" });

        await Assert.ThrowsAsync<ArgumentException>(() => host.Request(() => manager.CreateFolderFeedAsync(5, FeedType.Processes)));
        await host.Request(() => manager.CreateFolderFeedAsync(5, FeedType.LibraryFolder));
        var feed = host.Feeds.Rows.Single();
        var link = host.FolderFeeds.Rows.Single();
        Assert.Equal((5L, feed.Id, FeedAccessType.ReadPublish), (link.OrganizationUnitId, link.PackageFeedId, link.AccessType));
        Assert.Equal(FeedType.LibraryFolder, feed.Purpose);

        // A feed that forbids deleting packages stays with its link.
        await host.Request(() => manager.DeleteFolderFeedAsync(5));
        Assert.Single(host.Feeds.Rows);
        Assert.Empty(host.Metadata.SoftDeletedFeeds);

        feed.AllowPackageDeletion = true;
        var deleted = new List<FeedInfo>();
        manager.EventBus = new EventBus();
        manager.EventBus.Register<FeedDeletedEventData>(e => deleted.Add(e.Feed));
        await host.Request(() => manager.DeleteFolderFeedAsync(5));
        Assert.Empty(host.Feeds.Rows);
        Assert.Empty(host.FolderFeeds.Rows);
        Assert.Equal(new[] { feed.Id }, host.Metadata.SoftDeletedFeeds);
        Assert.Contains("SoftDeleteByFeedIdAsync:" + feed.Id, host.Calls);
        Assert.Equal(feed.Id, Assert.Single(deleted).Id);
    }

    [Fact]
    public async Task Accessible_feeds_depend_on_the_client_version_and_the_folder_permissions()
    {
        using var host = new PackagesTestHost();
        host.AddFeed("Processes", FeedType.Processes);
        host.AddFeed("Libraries", FeedType.Library);
        var granted = host.AddFeed("Processes-a", FeedType.ProcessFolder);
        var denied = host.AddFeed("Processes-b", FeedType.ProcessFolder);
        var personal = host.AddFeed("Processes-c", FeedType.ProcessFolder);
        host.Folders.Rows.Add(new UiOrganizationUnit { Id = 1, FullyQualifiedName = "Finance", Code = "00001" });
        host.Folders.Rows.Add(new UiOrganizationUnit { Id = 2, FullyQualifiedName = "Finance/Invoices", Code = "00001.00002" });
        host.Folders.Rows.Add(new UiOrganizationUnit { Id = 3, FullyQualifiedName = "HR", Code = "00003" });
        host.Folders.Rows.Add(new UiOrganizationUnit { Id = 4, FullyQualifiedName = "Ann's workspace", Code = "00004", OwnerId = 7 });
        host.FolderFeeds.Rows.Add(new UiOrganizationUnitPackageFeed { OrganizationUnitId = 2, PackageFeedId = granted.Id });
        host.FolderFeeds.Rows.Add(new UiOrganizationUnitPackageFeed { OrganizationUnitId = 3, PackageFeedId = denied.Id });
        host.FolderFeeds.Rows.Add(new UiOrganizationUnitPackageFeed { OrganizationUnitId = 4, PackageFeedId = personal.Id });
        // The user's role on the parent folder counts on its subfolders.
        host.FolderRoles.Rows.Add(new UiUserOrganizationUnitRole { UserId = 7, OrganizationUnitId = 1, RoleId = 30 });
        host.RolePermissions[30] = new HashSet<string> { "FolderPackages.Create" };
        UseDirectory(host);
        var manager = host.Resolve<IFeedsManager>().As<FeedsManager>();

        static string Text(string name, params object[] args) => string.Format(Resource.ResourceManager.GetString(name), args);
        var (processes, libraries, workspace) = (Text("FeedNameTenantProcesses"), Text("FeedNameTenantLibraries"), Text("FeedNamePersonalWorkspace"));
        var current = await host.Request(() => manager.GetAccessibleFeedsAsync(7, "https://server/", new Version(21, 10)));
        Assert.Equal(new[] { processes, libraries, Text("FeedNameFolderFeed", "Finance/Invoices"), workspace }, current.Select(x => x.Feed.Name));
        Assert.Equal($"https://server/v3/{granted.Id}/index.json", current.ElementAt(2).FeedUrl);

        var older = await host.Request(() => manager.GetAccessibleFeedsAsync(7, "https://server/", new Version(20, 4)));
        Assert.Equal(new[] { processes, libraries, workspace }, older.Select(x => x.Feed.Name));
    }

    [Fact]
    public async Task Folder_feed_permissions_come_from_the_users_roles_or_groups_and_tenant_feeds_use_tenant_permissions()
    {
        using var host = new PackagesTestHost();
        var feed = host.AddFeed("Processes-a", FeedType.ProcessFolder);
        host.Folders.Rows.Add(new UiOrganizationUnit { Id = 3, FullyQualifiedName = "HR", Code = "00003" });
        host.FolderFeeds.Rows.Add(new UiOrganizationUnitPackageFeed { OrganizationUnitId = 3, PackageFeedId = feed.Id });
        host.RolePermissions[40] = new HashSet<string> { "FolderPackages.Edit" };
        // The session's user 7 is a directory user whom the directory puts in the group that user 90 stands for.
        UseDirectory(host,
            new UiUser { Id = 7, UserName = "ann@corp", Type = UserType.DirectoryUser, Logins = new List<UserLogin> { new UserLogin { UserId = 7, LoginProvider = "Windows", ProviderKey = "S-1-5-21-7" } } },
            new UiUser { Id = 90, UserName = "hr@corp", Type = UserType.Group, Logins = new List<UserLogin> { new UserLogin { UserId = 90, LoginProvider = DirectoryUserManager.GroupIdentityProviderName, ProviderKey = "S-1-5-21-90" } } });
        var checker = host.Resolve<IFeedPermissionChecker>();
        var info = new FeedInfo { Id = feed.Id, Purpose = FeedType.ProcessFolder };

        Assert.False(await host.Request(() => checker.IsGrantedAsync(info, "Packages.Edit")));
        host.FolderRoles.Rows.Add(new UiUserOrganizationUnitRole { UserId = 90, OrganizationUnitId = 3, RoleId = 40 });
        Assert.True(await host.Request(() => checker.IsGrantedAsync(info, "Packages.Edit")));
        Assert.False(await host.Request(() => checker.IsGrantedAsync(info, "Packages.Delete")));

        host.RolePermissions[50] = new HashSet<string> { "Packages.View" };
        host.UserRoles.Rows.Add(new UserRole(1, 7, 50));
        Assert.True(await host.Request(() => checker.IsGrantedAsync(new FeedInfo { Purpose = FeedType.Library }, "Packages.View")));
        host.Session.UserId = null;
        Assert.False(await host.Request(() => checker.IsGrantedAsync(new FeedInfo { Purpose = FeedType.Processes }, "Packages.View")));
        Assert.False(await host.Request(() => checker.IsGrantedAsync(info, "Packages.Edit")));
    }

    [Fact]
    public async Task A_changed_deployment_setting_is_copied_to_its_feed()
    {
        using var host = new PackagesTestHost();
        var processes = host.AddFeed("Processes", FeedType.Processes);
        var handler = host.Resolve<UiPath.Orchestrator.Packages.Settings.OnSettingUpdatingEventHandler>();

        await host.Request(() => handler.HandleEventAsync(new Abp.Events.Bus.Entities.EntityUpdatingEventData<Setting>(new Setting(1, null, "DeploymentUrl", "https://p.example/"))));
        await host.Request(() => handler.HandleEventAsync(new Abp.Events.Bus.Entities.EntityUpdatingEventData<Setting>(new Setting(1, null, "Deployment.Processes.AuthenticationType", "basic"))));
        Assert.Equal("https://p.example/", processes.ExternalUrl);
        Assert.Equal(FeedAuthenticationType.Basic, processes.AuthenticationType);
        Assert.True(processes.IsPublic);

        // Turning secure deployment on keeps the feed's authentication.
        await host.Request(() => handler.HandleEventAsync(new Abp.Events.Bus.Entities.EntityUpdatingEventData<Setting>(new Setting(1, null, "SecureDeployment", "true"))));
        Assert.Equal(FeedAuthenticationType.Basic, processes.AuthenticationType);
        Assert.True(processes.IsPublic);

        await Assert.ThrowsAsync<InvalidOperationException>(() => host.Request(() => handler.HandleEventAsync(new Abp.Events.Bus.Entities.EntityUpdatingEventData<Setting>(new Setting(1, null, "Deployment.Processes.AuthenticationType", "kerberos")))));
        await Assert.ThrowsAsync<InvalidOperationException>(() => host.Request(() => handler.HandleEventAsync(new Abp.Events.Bus.Entities.EntityDeletingEventData<Setting>(new Setting(1, null, "DeploymentUrl", "x")))));
        // The libraries feed of the tenant doesn't exist.
        await Assert.ThrowsAsync<InvalidOperationException>(() => host.Request(() => handler.HandleEventAsync(new Abp.Events.Bus.Entities.EntityUpdatingEventData<Setting>(new Setting(1, null, "Deployment.Libraries.Url", "x")))));
    }
}

internal static class CastExtensions
{
    public static T As<T>(this object value) where T : class => (T)value;
}
