using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.MultiTenancy;
using Enterprise.Tests.P007;
using UiPath.Orchestrator.Application.Audit;
using UiPath.Orchestrator.Application.Interfaces;
using UiPath.Orchestrator.Application.Provisioning;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Core.Audit;
using UiPath.Orchestrator.Core.Audit.Configuration;
using UiPath.Orchestrator.Core.Caching;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Core.Interfaces;
using UiPath.Orchestrator.Core.Model.License;
using UiPath.Orchestrator.Core.Services.Features;
using UiPath.Orchestrator.Core.Services.Licenses;
using UiPath.Orchestrator.DataContracts;
using UiPath.Orchestrator.Resources.Enums;
using Xunit;

namespace Enterprise.Tests.P133;

public class AuditAndKibanaTests
{
    private sealed class RecordingAuditStore : IAuditStore
    {
        public List<AuditorInfo> Inserted { get; } = new();
        public List<(long InfoId, List<AuditorEntry> Entries)> Entries { get; } = new();

        public long InsertInfo(AuditorInfo auditInfo)
        {
            Inserted.Add(auditInfo);
            return 40 + Inserted.Count;
        }

        public void UpdateInfo(AuditorInfo auditInfo) => Inserted.Add(auditInfo);

        public Task InsertEntriesAsync(IEnumerable<AuditorEntry> entries, long infoId)
        {
            Entries.Add((infoId, entries.ToList()));
            return Task.CompletedTask;
        }

        public Task<string> GetFolderContext() => Task.FromResult("Shared/Finance");
    }

    private static AuditorEntry Entry(long id, AuditAction action, string key, object value) =>
        new AuditorEntry { EntityName = "Robot", EntityId = id, Action = action, Values = new Dictionary<string, dynamic> { [key] = value } };

    [Fact]
    public async Task An_auditor_merges_entries_of_one_entity_and_stores_its_info_once_then_only_new_entries()
    {
        var store = new RecordingAuditStore();
        var auditor = new Auditor(new AuditorInfo { Action = AuditAction.Update }, new AuditorConfiguration(), store);

        await auditor.CommitAsync();
        Assert.Empty(store.Inserted);

        auditor.InsertEntry(Entry(1, AuditAction.Create, "Name", "a"));
        auditor.InsertEntry(Entry(1, AuditAction.Update, "Name", "b"));
        auditor.InsertEntry(Entry(1, AuditAction.Delete, "Name", "c"));
        auditor.InsertEntry(Entry(2, AuditAction.Create, "Name", "x"));
        await auditor.CommitAsync();

        Assert.Equal(41, auditor.Info.Id);
        var (infoId, entries) = Assert.Single(store.Entries);
        Assert.Equal(41, infoId);
        Assert.Equal(new long?[] { 1, 2 }, entries.Select(e => e.EntityId));
        Assert.Equal("b", (string)entries[0].Values["Name"]);

        auditor.InsertEntry(Entry(3, AuditAction.Create, "Name", "y"));
        await auditor.CommitAsync();
        Assert.Equal(2, store.Inserted.Count);
        Assert.Equal(new long?[] { 3 }, store.Entries[1].Entries.Select(e => e.EntityId));
    }

    [Fact]
    public async Task An_entity_created_then_updated_in_one_auditor_stays_created_and_a_later_update_stays_updated()
    {
        var store = new RecordingAuditStore();
        var auditor = new Auditor(new AuditorInfo { Action = AuditAction.Update }, new AuditorConfiguration(), store);

        auditor.InsertEntry(Entry(1, AuditAction.Create, "Name", "a"));
        auditor.InsertEntry(Entry(1, AuditAction.Update, "Name", "b"));
        auditor.InsertEntry(Entry(2, AuditAction.None, "Name", "x"));
        auditor.InsertEntry(Entry(2, AuditAction.Update, "Name", "y"));
        await auditor.CommitAsync();

        var entries = Assert.Single(store.Entries).Entries;
        Assert.Equal(new[] { (AuditAction.Create, "b"), (AuditAction.Update, "y") }, entries.Select(e => (e.Action, (string)e.Values["Name"])));
    }

    private sealed class KibanaSetup
    {
        public string KibanaUri { get; set; } = "https://kibana.local";
        public LicenseModel License { get; set; }
        public List<(string Tenant, Dictionary<string, object> Payload)> Spaces { get; } = new();
        public List<(int Tenant, string Feature, string Value)> Features { get; } = new();

        public KibanaSpaceProvisioner Provisioner() => new KibanaSpaceProvisioner(
            Proxy.Of<IKibanaManager>(call =>
            {
                Spaces.Add(((string)call.Arguments[0], (Dictionary<string, object>)call.Arguments[1]));
                return Task.FromResult<string>(null);
            }),
            Proxy.Of<IUiFeatureValueStore>(call =>
            {
                Features.Add(((int)call.Arguments[0], (string)call.Arguments[1], (string)call.Arguments[2]));
                return Task.CompletedTask;
            }),
            Proxy.Of<ILicenseManager>(call => Task.FromResult(License)),
            Proxy.Of<ITenantCache>(call => new UiTenantCacheItem { Id = (int)call.Arguments[0], Key = "tenant-key" }),
            Proxy.Of<ISettingsProvider>(call => call.Method.Name == nameof(ISettingsProvider.GetAppSettingsValue) && (string)call.Arguments[0] == "Logs.Kibana.Uri" ? KibanaUri : null));
    }

    [Fact]
    public async Task A_kibana_space_is_made_only_for_a_registered_unexpired_license_with_kibana_configured()
    {
        var payload = new Dictionary<string, object> { ["name"] = "logs" };

        var unlicensed = new KibanaSetup();
        var refused = await Assert.ThrowsAsync<BusinessConflictException>(() => unlicensed.Provisioner().ProvisionKibanaSpace(3, payload));
        Assert.Equal(ErrorCode.FeatureDisabled, refused.Code);

        foreach (var license in new[] { new LicenseModel(), new LicenseModel { Unregistred = false, IsExpired = true } })
        {
            var setup = new KibanaSetup { License = license };
            await Assert.ThrowsAsync<BusinessConflictException>(() => setup.Provisioner().ProvisionKibanaSpace(3, payload));
            Assert.Empty(setup.Spaces);
        }

        var notConfigured = new KibanaSetup { KibanaUri = null, License = new LicenseModel { Unregistred = false } };
        await Assert.ThrowsAsync<BusinessConflictException>(() => notConfigured.Provisioner().ProvisionKibanaSpace(3, payload));

        var licensed = new KibanaSetup { License = new LicenseModel { Unregistred = false } };
        await licensed.Provisioner().ProvisionKibanaSpace(3, payload);
        Assert.Equal(("tenant-key", payload), Assert.Single(licensed.Spaces));
        Assert.Equal((3, "Features.KibanaIntegration.Enabled", "True"), Assert.Single(licensed.Features));
    }
}
