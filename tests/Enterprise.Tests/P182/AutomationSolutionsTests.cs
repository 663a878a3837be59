extern alias Retention105;

using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Abp;
using Abp.Dependency;
using Abp.Domain.Uow;
using Abp.Modules;
using Abp.MultiTenancy;
using AutoMapper;
using Castle.MicroKernel.Registration;
using Enterprise.Tests.P007;
using Microsoft.Extensions.Options;
using Newtonsoft.Json.Linq;
using UiPath.Orchestrator.Application.Interfaces;
using UiPath.Orchestrator.AutomationSolutions;
using UiPath.Orchestrator.AutomationSolutions.Core.Services.Commit;
using UiPath.Orchestrator.AutomationSolutions.Dtos;
using UiPath.Orchestrator.AutomationSolutions.Resources;
using UiPath.Orchestrator.AutomationSolutions.Services;
using UiPath.Orchestrator.AutomationSolutions.Services.ExportHandlers;
using UiPath.Orchestrator.Core.Caching;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Core.Extensions;
using UiPath.Orchestrator.Core.FeatureFlags;
using UiPath.Orchestrator.Core.Model.BackgroundTasks;
using UiPath.Orchestrator.Core.Web;
using Retention105::UiPath.Orchestrator.Retention;
using Retention105::UiPath.Orchestrator.Retention.Queues.Features;
using UiPath.Scheduler.Core.BackgroundTasks;
using Xunit;
using AppQueue = UiPath.Orchestrator.Application.Dto.Queues.QueueDefinitionDto;
using SolutionQueue = UiPath.Orchestrator.AutomationSolutions.Resources.V1.QueueDefinitionDto;

namespace Enterprise.Tests.P182
{
    [DependsOn(typeof(AutomationSolutionsModule))]
    public class AutomationSolutionsTestModule : AbpModule
    {
    }

    /// <summary>What the host registers for the solutions: the application services, session, caches, mapper and HTTP clients.</summary>
    internal sealed class SolutionsHost : HttpMessageHandler, IHttpClientFactory, IDisposable
    {
        private readonly AbpBootstrapper _bootstrapper;
        private long? _sessionFolder;

        public SolutionsHost(string serviceUrl = "https://solutions.test/{ACCOUNT-PLACEHOLDER}/api")
        {
            _bootstrapper = AbpBootstrapper.Create<AutomationSolutionsTestModule>(o => o.IocManager = new IocManager());
            var session = Proxy.Of<IUiSession>(call => call.Method.Name switch
            {
                nameof(IUiSession.UseOrganizationUnit) => UseFolder((long)call.Arguments[0]),
                "get_TenantId" => (int?)3,
                _ => null,
            });
            _bootstrapper.IocManager.IocContainer.Register(
                Component.For<IUiSession>().Instance(session),
                Component.For<IHttpClientFactory>().Instance(this),
                Component.For<IMapper>().Instance(new MapperConfiguration(c => c.AddProfile<AutomationSolutionsMapping>()).CreateMapper()),
                Component.For<IOptions<AutomationSolutionsOptions>>().Instance(Options.Create(new AutomationSolutionsOptions { ServiceUrl = serviceUrl })),
                Component.For<ITenantCache>().Instance(Proxy.Of<ITenantCache>(call => Task.FromResult<TenantCacheItem>(new UiTenantCacheItem { Id = (int)call.Arguments[0], AccountId = "acme" }))),
                Component.For<IUiFeatureChecker>().Instance(Proxy.Of<IUiFeatureChecker>(call => Task.FromResult(Features.Contains((string)call.Arguments[0])))),
                Component.For<IQueueDefinitionsService>().Instance(Proxy.Of<IQueueDefinitionsService>(call => QueueCall(call.Method.Name, call.Arguments[0]))),
                Component.For<IQueueRetentionService>().Instance(Proxy.Of<IQueueRetentionService>(call => RetentionCall(call.Method.Name, call.Arguments))),
                Component.For<IFoldersService>().Instance(Proxy.Of<IFoldersService>(call =>
                {
                    DeletedFolders.Add(((long)call.Arguments[0], _sessionFolder, RequestContextProvider.Current?.TenantId));
                    return DeleteFails ? throw new InvalidOperationException("The folder has robots.") : Task.CompletedTask;
                })),
                Component.For<IFoldersHierarchyCache>().Instance(Proxy.Of<IFoldersHierarchyCache>(call => Task.FromResult<IList<long>>(new List<long> { 4, 5 }))),
                Component.For<IProcessSchedulesService>().Instance(Proxy.Of<IProcessSchedulesService>(call =>
                {
                    if (call.Method.Name == nameof(IProcessSchedulesService.SetEnabledAsync))
                    {
                        EnabledSchedules.Add((_sessionFolder, (long[])call.Arguments[0], (bool)call.Arguments[1]));
                        return Task.CompletedTask;
                    }

                    IDictionary<long, IEnumerable<long>> ids = ((IList<long>)call.Arguments[0]).ToDictionary(id => id, id => (IEnumerable<long>)new[] { id * 10 });
                    return Task.FromResult(ids);
                })),
                Component.For<Castle.Core.Logging.ILogger>().Instance(Castle.Core.Logging.NullLogger.Instance));
            _bootstrapper.Initialize();
        }

        public HashSet<string> Features { get; } = new();
        public List<(AppQueue Queue, long? SessionFolder, long? UnitOfWorkFolder)> Created { get; } = new();
        public Dictionary<Guid, AppQueue> Queues { get; } = new();
        public List<(long QueueId, QueueRetentionSettingDto Setting)> Retention { get; } = new();
        public List<(long Folder, long? SessionFolder, int? ContextTenant)> DeletedFolders { get; } = new();
        public List<(long? SessionFolder, long[] Ids, bool Enabled)> EnabledSchedules { get; } = new();
        public List<(Uri Url, JObject Body)> Posts { get; } = new();
        public bool DeleteFails { get; set; }

        public T Resolve<T>() => _bootstrapper.IocManager.Resolve<T>();

        public HttpClient CreateClient(string name) => new(this, disposeHandler: false);

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            Posts.Add((request.RequestUri, JObject.Parse(await request.Content.ReadAsStringAsync(cancellationToken))));
            return new HttpResponseMessage(HttpStatusCode.OK);
        }

        private IDisposable UseFolder(long folder)
        {
            var previous = _sessionFolder;
            _sessionFolder = folder;
            return new DisposeAction(() => _sessionFolder = previous);
        }

        private object QueueCall(string method, object argument)
        {
            if (method == nameof(IQueueDefinitionsService.GetInstanceAsync))
            {
                return Queues.TryGetValue((Guid)argument, out var queue) ? Task.FromResult(queue) : throw new NotFoundException(typeof(AppQueue));
            }

            var created = (AppQueue)argument;
            if (created.Name == "broken")
            {
                throw new InvalidOperationException("The queue name is taken.");
            }

            created.Id = Created.Count + 100;
            Created.Add((created, _sessionFolder, Resolve<IUnitOfWorkManager>().Current?.GetOrganizationUnitId()));
            return Task.FromResult(created);
        }

        private object RetentionCall(string method, object[] arguments)
        {
            if (method == nameof(IQueueRetentionService.GetAsync))
            {
                return Task.FromResult(new QueueRetentionSettingDto { QueueDefinitionId = (long)arguments[0], Action = RetentionAction.Archive, Period = 45 });
            }

            Retention.Add(((long)arguments[0], (QueueRetentionSettingDto)arguments[1]));
            return Task.CompletedTask;
        }

        public void Dispose() => _bootstrapper.Dispose();
    }

    public class AutomationSolutionsTests
    {
        private static SolutionQueue Spec(string name) => new()
        {
            SolutionResourceKey = "q-" + name, Name = name, Description = "d", MaxNumberOfRetries = 2, EnforceUniqueReference = true,
            SpecificDataJsonSchema = "{\"type\":\"object\"}", SlaInMinutes = 30, RetentionAction = "Delete", RetentionPeriod = 60,
        };

        private static InstallSolutionArgs Install(params string[] queues)
        {
            var args = new InstallSolutionArgs(Guid.NewGuid(), 7, "/deployments/1/callback", "1.0.2", Guid.NewGuid());
            args.Queues.AddRange(queues.Select(q => new QueueSolutionResource("orchestrator.uipath.com/v1", Kind.Queue, Spec(q))));
            return args;
        }

        [Fact]
        public async Task Install_creates_the_queues_in_the_target_folder_with_their_retention_then_reports_installed_to_the_service()
        {
            using var host = new SolutionsHost();
            host.Features.Add("Features.QueuesDataArchivingPhase2.Enabled");
            var args = Install("Invoices", "Orders");

            var result = await host.Resolve<InstallSolutionTaskHandler>().ExecuteAsync(args, new UiBackgroundTask());

            Assert.Same(BackgroundTaskResult.Ok, result);
            Assert.Equal(new[] { ("Invoices", 7L, 7L), ("Orders", 7L, 7L) }, host.Created.Select(c => (c.Queue.Name, c.SessionFolder.Value, c.UnitOfWorkFolder.Value)));
            var invoices = host.Created[0].Queue;
            Assert.Equal((2, true, "{\"type\":\"object\"}", 30), (invoices.MaxNumberOfRetries, invoices.EnforceUniqueReference, invoices.SpecificDataJsonSchema, invoices.SlaInMinutes));
            Assert.Equal(new[] { (100L, RetentionAction.Delete, (int?)60), (101L, RetentionAction.Delete, (int?)60) },
                host.Retention.Select(r => (r.QueueId, r.Setting.Action, r.Setting.Period)));
            var (url, body) = Assert.Single(host.Posts);
            Assert.Equal("https://solutions.test/acme/api/deployments/1/callback", url.ToString());
            Assert.Equal((args.DeploymentId.ToString(), "1.0.2", args.FolderKey.ToString(), "orchestrator.uipath.com"),
                ((string)body["DeploymentId"], (string)body["Version"], (string)body["Path"], (string)body["ServiceType"]));
        }

        [Fact]
        public async Task Install_without_retention_features_sets_no_retention_and_a_failed_queue_sends_no_callback()
        {
            using var host = new SolutionsHost();

            await host.Resolve<InstallSolutionTaskHandler>().ExecuteAsync(Install("Invoices"), new UiBackgroundTask());
            await Assert.ThrowsAsync<InvalidOperationException>(() => host.Resolve<InstallSolutionTaskHandler>().ExecuteAsync(Install("broken"), new UiBackgroundTask()));

            Assert.Single(host.Created);
            Assert.Empty(host.Retention);
            Assert.Single(host.Posts);
        }

        [Fact]
        public async Task The_solutions_client_needs_the_service_address()
        {
            using var host = new SolutionsHost(serviceUrl: null);

            await Assert.ThrowsAsync<InvalidOperationException>(() => host.Resolve<IAutomationSolutionsClientFactory>().GetS2SClientAsync());
        }

        [Fact]
        public async Task Uninstall_deletes_the_solution_folder_in_its_scope_and_a_failure_ends_the_task_without_retry()
        {
            using var host = new SolutionsHost();
            var handler = host.Resolve<UninstallSolutionTaskHandler>();
            var args = new UninstallSolutionArgs { FolderId = 9 };

            Assert.Same(BackgroundTaskResult.Ok, await handler.ExecuteAsync(args, new UiBackgroundTask { TenantId = 3, UserId = 4 }));
            host.DeleteFails = true;
            var failed = await handler.ExecuteAsync(args, new UiBackgroundTask { TenantId = 3 });

            Assert.Equal(new[] { (9L, (long?)9, (int?)3), (9L, (long?)9, (int?)3) }, host.DeletedFolders);
            Assert.Equal((TaskResultStatus.Faulted, false, false), (failed.Status, failed.ShouldRetry, failed.LogException));
            Assert.Equal("The folder has robots.", failed.Exception.Message);
        }

        [Fact]
        public async Task Export_writes_a_queue_spec_with_its_retention_and_an_unknown_resource_for_a_missing_queue_or_kind()
        {
            using var host = new SolutionsHost();
            host.Features.Add("Features.QueuesDataArchiving.Enabled");
            var key = Guid.NewGuid();
            host.Queues[key] = new AppQueue { Id = 12, Key = key, Name = "Invoices", Description = "d", SlaInMinutes = 5 };
            var factory = host.Resolve<IExportHandlerFactory>();

            var exported = Assert.IsType<SolutionResource<SolutionResourceDto>>(await factory.GetHandler(Kind.Queue).ExportAsync(new ResourceIdentificationDto(key.ToString(), Kind.Queue)));
            var missing = await factory.GetHandler(Kind.Queue).ExportAsync(new ResourceIdentificationDto(Guid.NewGuid().ToString(), Kind.Queue));
            var asset = await factory.GetHandler(Kind.Asset).ExportAsync(new ResourceIdentificationDto("a1", Kind.Asset));

            Assert.Equal(("orchestrator.uipath.com/v1", Kind.Queue), (exported.ApiVersion, exported.Kind));
            var spec = Assert.IsType<SolutionQueue>(exported.Spec);
            Assert.Equal(("Invoices", 5, key.ToString(), "Archive", 45), (spec.Name, spec.SlaInMinutes, spec.SolutionResourceKey, spec.RetentionAction, spec.RetentionPeriod));
            Assert.IsType<UnknownSolutionResource>(missing);
            Assert.Equal(Kind.Unknown, factory.GetHandler(Kind.Asset).SupportedKind);
            Assert.IsType<UnknownSolutionResource>(asset);
        }

        [Fact]
        public async Task Commit_enables_the_triggers_of_each_folder_of_the_solution_in_that_folders_scope()
        {
            using var host = new SolutionsHost();

            await host.Resolve<IResourcesCommitHandler>().HandleAsync(Guid.NewGuid());

            Assert.Equal(new[] { ((long?)4, "40", true), ((long?)5, "50", true) }, host.EnabledSchedules.Select(e => (e.SessionFolder, string.Join(",", e.Ids), e.Enabled)));
        }

        [Fact]
        public void The_archive_extractor_reads_the_solution_files_wherever_they_sit_and_refuses_a_stream_that_is_no_zip()
        {
            using var host = new SolutionsHost();
            var extractor = host.Resolve<ISolutionArchiveExtractor>();
            using var zip = new MemoryStream();
            using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, leaveOpen: true))
            {
                foreach (var (path, text) in new[] { ("solution/resources.json", "[1]"), ("metadata.json", "{\"v\":1}"), ("other.txt", "x") })
                {
                    using var writer = new StreamWriter(archive.CreateEntry(path).Open());
                    writer.Write(text);
                }
            }

            zip.Position = 0;
            Assert.True(extractor.TryExtract(zip, out var solution));
            Assert.Equal(("[1]", "{\"v\":1}", null), (solution.ResourcesJson, solution.MetadataJson, solution.SettingsJson));
            Assert.False(extractor.TryExtract(new MemoryStream(Encoding.UTF8.GetBytes("not a zip")), out _));
        }

        [Fact]
        public void A_queue_spec_needs_a_name_a_known_retention_action_json_schemas_and_no_negative_sla()
        {
            bool Valid(SolutionQueue spec) => Validator.TryValidateObject(spec, new ValidationContext(spec), new List<ValidationResult>(), validateAllProperties: true);

            Assert.True(Valid(Spec("Invoices")));
            Assert.False(Valid(Spec("")));
            var badAction = Spec("Invoices");
            badAction.RetentionAction = "Keep";
            Assert.False(Valid(badAction));
            var badSchema = Spec("Invoices");
            badSchema.OutputDataJsonSchema = "{not json";
            Assert.False(Valid(badSchema));
            var badSla = Spec("Invoices");
            badSla.RiskSlaInMinutes = -1;
            Assert.False(Valid(badSla));
        }
    }
}
