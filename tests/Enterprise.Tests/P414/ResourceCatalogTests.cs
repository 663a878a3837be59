using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.MultiTenancy;
using Abp.Runtime.Session;
using Enterprise.Tests.P007;
using Enterprise.Tests.P358;
using Enterprise.Tests.P446;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using Microsoft.Rest;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UiPath.Orchestrator.Core.Caching;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Core.FeatureFlags;
using UiPath.Orchestrator.Core.Model.Tags;
using UiPath.Orchestrator.DataContracts;
using UiPath.Orchestrator.ResourceCatalog;
using UiPath.Orchestrator.ResourceCatalog.Client;
using UiPath.Orchestrator.ResourceCatalog.Controllers;
using UiPath.Orchestrator.ResourceCatalog.Dto;
using UiPath.Orchestrator.ResourceCatalog.Extensions;
using UiPath.Orchestrator.ResourceCatalog.Ledger;
using UiPath.Orchestrator.Telemetry.Abstractions;
using UiPath.Platform.Ledger.Common;
using UiPath.Platform.Ledger.Config;
using UiPath.Platform.Ledger.Extensions;
using UiPath.Platform.Ledger.Interfaces;
using UiPath.Platform.Ledger.Model;
using UiPath.Platform.Ledger.SubscriberForwarders;
using UiPath.ResourceCatalogService.Client.Models;
using Xunit;
using BusinessEntityScope = UiPath.Orchestrator.Application.BusinessEvents.EntityScope;

namespace Enterprise.Tests.P414;

public class ResourceCatalogTests
{
    private const string AccountId = "5a1c6f0e-2b7d-4e8a-9c3f-1d2e3f4a5b6c";
    private const string TenantKey = "tenant-key-2";

    private sealed record Recorded(string Method, string Path, string TenantKey, string Body);

    /// <summary>
    /// The tag controller over the real service, client and factory, talking to a listener that
    /// records each request and answers with the test's function.
    /// </summary>
    private static (TagManagementController Controller, List<Recorded> Requests, FakeAiService Server) Controller(
        Func<string, (int, string)> answer, bool withAddress = true, long? userId = 5, bool knownTenant = true)
    {
        var requests = new List<Recorded>();
        var server = new FakeAiService(request =>
        {
            using var reader = new StreamReader(request.InputStream);
            var recorded = new Recorded(request.HttpMethod, request.Url!.AbsolutePath, request.Headers[ResourceCatalogServiceClient.TenantKeyHeader], reader.ReadToEnd());
            lock (requests) requests.Add(recorded);
            return answer(recorded.Method + " " + recorded.Path);
        });
        var config = new ResourceCatalogServiceApiConfig { ServiceUrlTemplate = withAddress ? server.Address : "" };
        var tenant = knownTenant ? new UiTenantCacheItem { Id = 2, Key = TenantKey, AccountId = AccountId } : null;
        var tenantCache = Proxy.Of<ITenantCache>(call => call.Method.Name == "GetAsync" ? Task.FromResult<TenantCacheItem>(tenant) : tenant);
        var service = new TagsManagementService(new ResourceCatalogServiceClientFactory(config), tenantCache, config)
        {
            AbpSession = Proxy.Of<IAbpSession>(call => call.Method.Name switch
            {
                "get_TenantId" => (object)2,
                "get_UserId" => userId,
                _ => null
            })
        };
        return (new TagManagementController(service), requests, server);
    }

    [Fact]
    public async Task GetList_SendsTheFiltersForTheTenantsAccountAndReturnsThePage()
    {
        var (controller, requests, server) = Controller(_ => (200, "{\"count\":1,\"value\":[{\"key\":\"0f7d2a8e-4c1b-4e6a-8d3f-2b9c1a0e5f47\",\"name\":\"blue\",\"type\":0}]}"));
        using var _ = server;

        var page = await controller.GetList(new TagSearchFiltersDto { StartsWith = "bl", Take = 10, Type = UiPath.ResourceCatalogService.Core.TagType.Label });

        Assert.Equal(1, page.Count);
        Assert.Equal("blue", page.Value.Single().Name);
        var request = Assert.Single(requests);
        Assert.Equal(("POST", $"/api/{AccountId}/Tags/GetList", TenantKey), (request.Method, request.Path, request.TenantKey));
        var filter = JObject.Parse(request.Body);
        Assert.Equal((AccountId, "bl", 10), ((string)filter["accountKey"], (string)filter["startsWith"], (int)filter["take"]));
    }

    [Fact]
    public async Task CreateUpdateAndDelete_ReachTheCatalogWithTheirBodies()
    {
        var (controller, requests, server) = Controller(route => route.StartsWith("POST") ? (201, "{\"name\":\"green\",\"key\":\"0f7d2a8e-4c1b-4e6a-8d3f-2b9c1a0e5f47\"}") : (200, ""));
        using var _ = server;
        var key = Guid.Parse("0f7d2a8e-4c1b-4e6a-8d3f-2b9c1a0e5f47");

        var created = await controller.Post(new LabelModel { Name = "green" });
        Assert.IsType<OkResult>(await controller.Put(new LabelModel { Key = key, Name = "teal" }));
        Assert.IsType<OkResult>(await controller.Delete(new LabelDeleteModel(new List<Guid?> { key })));

        Assert.Equal(key, created.Key);
        Assert.Equal(new[] { "POST", "PUT", "DELETE" }, requests.Select(r => r.Method));
        Assert.All(requests, r => Assert.Equal($"/api/{AccountId}/Tags", r.Path));
        Assert.Equal("teal", (string)JObject.Parse(requests[1].Body)["name"]);
        Assert.Equal(key.ToString(), (string)JObject.Parse(requests[2].Body)["identifiers"]![0]);
    }

    [Fact]
    public async Task WithoutServiceAddressOrSignedInUser_ReadsAreEmptyAndWritesSkipTheCatalog()
    {
        var (noAddress, requests, server) = Controller(_ => (500, ""), withAddress: false);
        using var _ = server;
        var (noUser, requests2, server2) = Controller(_ => (500, ""), userId: null);
        using var __ = server2;

        var page = await noAddress.GetList(new TagSearchFiltersDto());
        Assert.Equal((0L, 0), (page.Count, page.Value.Count));
        Assert.Null(await noAddress.GetByIdentifier(Guid.NewGuid()));
        Assert.Empty((await noUser.GetList(new TagSearchFiltersDto())).Value);
        Assert.Null(await noUser.Post(new LabelModel()));
        Assert.IsType<OkResult>(await noUser.Put(new LabelModel()));
        Assert.IsType<OkResult>(await noUser.Delete(new LabelDeleteModel()));
        Assert.Empty(requests);
        Assert.Empty(requests2);
    }

    [Fact]
    public async Task UnknownTenantOrTag_IsNotFound_AndOtherCatalogErrorsThrow()
    {
        var (noTenant, _, server) = Controller(_ => (200, "{}"), knownTenant: false);
        using var s1 = server;
        var (controller, _, server2) = Controller(route => route.StartsWith("GET") ? (404, "") : (409, "{\"message\":\"exists\"}"));
        using var s2 = server2;

        await Assert.ThrowsAsync<NotFoundException>(() => noTenant.GetList(new TagSearchFiltersDto()));
        await Assert.ThrowsAsync<NotFoundException>(() => controller.GetByIdentifier(Guid.NewGuid()));
        var conflict = await Assert.ThrowsAsync<HttpOperationException>(() => controller.Put(new LabelModel { Name = "x" }));
        Assert.Equal(HttpStatusCode.Conflict, conflict.Response.StatusCode);
    }

    private static ResourceCatalogIngesterService Ingester(CoreTestHost host, bool ingestionOn, List<string> unitsOfWork)
    {
        var services = new ServiceCollection().AddScoped<ITagsManager>(_ => new TagsManager(host.Resolve<IRepository<UiTag, long>>())).BuildServiceProvider();
        // The host's units of work, with their beginnings and completions recorded.
        var unitOfWorkManager = Proxy.Of<IUnitOfWorkManager>(call =>
        {
            var real = host.Resolve<IUnitOfWorkManager>();
            if (call.Method.Name == "get_Current") return real.Current;
            unitsOfWork.Add("begin");
            var handle = real.Begin();
            return Proxy.Of<IUnitOfWorkCompleteHandle>(handleCall =>
            {
                if (handleCall.Method.Name == nameof(IUnitOfWorkCompleteHandle.CompleteAsync)) unitsOfWork.Add("complete");
                return handleCall.Method.Invoke(handle, handleCall.Arguments);
            });
        });
        var features = Proxy.Of<IUiFeatureChecker>(call => Task.FromResult(ingestionOn && (string)call.Arguments[0] == "ResourceCatalogService.Ingestion.Enabled"));
        var telemetry = Proxy.Of<ITelemetryProvider>(call => call.Arguments.OfType<Func<Task>>().Single()());
        return new ResourceCatalogIngesterService(services, unitOfWorkManager, features, Proxy.Of<ILedgerTopicFactory>(_ => null),
            Options.Create(new LedgerSubscriberSqlConfiguration()), telemetry, NullLoggerFactory.Instance);
    }

    private static LedgerMessage Message(long id, string eventName, object data) =>
        new() { Entity = new UiLedger { LedgerId = id, EventName = eventName, CustomData = JsonConvert.SerializeObject(data) } };

    [Fact]
    public async Task Ingester_AppliesTagEventsInOrder_EachInItsUnitOfWork_AndStopsAtTheFirstFailure()
    {
        using var host = new CoreTestHost();
        var (red, blue, teal) = (Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid());
        host.Add<UiTag, long>(new UiTag { TenantId = 1, Key = red, Name = "red" }, new UiTag { TenantId = 2, Key = blue, Name = "blue" }, new UiTag { TenantId = 1, Key = teal, Name = "teal" });
        var unitsOfWork = new List<string>();
        var ingester = Ingester(host, true, unitsOfWork);
        var handler = typeof(ResourceCatalogIngesterService).GetMethod("OnMessageReceivedAsync", BindingFlags.NonPublic | BindingFlags.Instance)!;
        var messages = new[]
        {
            Message(1, "Tags.Update", new { Old = new { key = red, name = "red" }, New = new { key = red, name = "crimson" } }),
            Message(2, "tags.delete", new { key = blue, name = "blue" }),
            Message(3, "tags.create", new { name = "green" }),
            Message(4, "tags.delete", new { key = teal, name = "teal" }),
        };

        var processed = await (Task<IEnumerable<long>>)handler.Invoke(ingester, new object[] { messages })!;

        Assert.Equal(new long[] { 1, 2 }, processed);
        Assert.Equal(new[] { "crimson", "teal" }, host.InUnitOfWork(() => host.Resolve<IRepository<UiTag, long>>().GetAllList().Select(t => t.Name).ToArray()));
        Assert.Equal(new[] { "begin", "complete", "begin", "complete", "begin" }, unitsOfWork);
    }

    [Fact]
    public async Task Ingester_WithIngestionOff_StartsNoSubscriber()
    {
        var ingester = Ingester(null, false, new List<string>());

        await ingester.StartAsync(CancellationToken.None);
        await ingester.StopAsync(CancellationToken.None);

        Assert.Null(typeof(ResourceCatalogIngesterService).GetField("_ledgerSubscriber", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(ingester));
    }

    [Fact]
    public async Task BatchSubscriptionWithProcessedIds_CompletesOnlyThoseMessages()
    {
        Func<IEnumerable<LedgerMessage>, CancellationToken, Task> callback = null;
        var subscriber = Proxy.Of<ILedgerSubscriber>(call =>
        {
            callback = (Func<IEnumerable<LedgerMessage>, CancellationToken, Task>)call.Arguments[1];
            return null;
        });
        var messages = new[] { Message(7, "tags.update", null), Message(8, "tags.update", null) };

        subscriber.BatchSubscribe(new[] { new LedgerTopic() }, _ => Task.FromResult<IEnumerable<long>>(new long[] { 7 }));
        await callback!(messages, CancellationToken.None);

        var isAcked = typeof(LedgerMessage).GetProperty("IsAcked", BindingFlags.NonPublic | BindingFlags.Instance)!;
        Assert.Equal(new object[] { true, false }, messages.Select(m => isAcked.GetValue(m)));
    }

    [Fact]
    public void FolderLedgerEvent_IsTheCatalogsFolderUnderItsTopic()
    {
        var key = Guid.NewGuid();
        var account = Guid.NewGuid();
        var folderEvent = new FolderLedgerEvent { Topic = "update", EntityKey = key, AccountKey = account, Name = "Finance", Code = "FIN", FullyQualifiedName = "Shared/Finance", FolderType = FolderType.Personal };

        var folder = Assert.IsType<FolderModel>(((ILedgerEntity)folderEvent).GetCustomData());

        Assert.Equal(("folders.update", key.ToString()), (folderEvent.GetEntityName(), folderEvent.GetEntityId()));
        Assert.Equal((key, account, "Finance", "FIN", "Shared/Finance", UiPath.ResourceCatalogService.Core.FolderType.Personal),
            (folder.Key, folder.AccountKey, folder.DisplayName, folder.Code, folder.FullyQualifiedName, folder.Type));
        Assert.Null(new FolderLedgerEvent().BuildResxEntity().Type);
        Assert.Equal(EntityScope.Global, BusinessEntityScope.Global.ToResourceCatalogEntityScope());
        Assert.Throws<NotImplementedException>(() => ((BusinessEntityScope)9).ToResourceCatalogEntityScope());
    }

    [Fact]
    public async Task ForwarderWorker_StartFailure_IsLoggedAndRethrown()
    {
        var errors = new List<string>();
        var forwarder = Proxy.Of<ILedgerSubscriberForwarder>(call => call.Method.Name == "StartAsync"
            ? Task.FromException<LedgerTaskStatus>(new InvalidOperationException("no ledger"))
            : Task.FromResult(LedgerTaskStatus.Success));
        var logger = Proxy.Of<Castle.Core.Logging.ILogger>(call =>
        {
            if (call.Method.Name == "Error") errors.Add((string)call.Arguments[0]);
            return null;
        });
        var worker = new ResourceCatalogForwarderBackgroundWorker(forwarder, logger);

        await Assert.ThrowsAsync<InvalidOperationException>(() => worker.StartAsync(CancellationToken.None));
        await worker.StopAsync(CancellationToken.None);

        Assert.Equal(new[] { "Unable to start the resource catalog forwarder worker." }, errors);
    }
}
