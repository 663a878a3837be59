using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Enterprise.Tests.P007;
using Enterprise.Tests.P358;
using UiPath.Orchestrator.Application.Dto;
using UiPath.Orchestrator.Application.Dto.Tasks;
using UiPath.Orchestrator.Application.Interfaces;
using UiPath.Orchestrator.AutomationSolutions.Core.Dtos;
using UiPath.Orchestrator.AutomationSolutions.Core.Enums;
using UiPath.Orchestrator.AutomationSolutions.Core.Resources;
using UiPath.Orchestrator.AutomationSolutions.Core.Services;
using UiPath.Orchestrator.AutomationSolutions.Core.Services.Export;
using UiPath.Orchestrator.Core.BackgroundTasks;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Core.Model.AutomationSolutions;
using UiPath.Orchestrator.Core.Model.BackgroundTasks;
using UiPath.Orchestrator.Core.Services.OrganizationUnits;
using UiPath.Orchestrator.Resources.Enums;
using UiPath.Orchestrator.Tasks.Solutions.Resources;
using UiPath.Orchestrator.Tasks.Solutions.Services;
using UiPath.Orchestrator.Tasks.Solutions.Services.Exports;
using UiPath.Orchestrator.Tasks.Solutions.Services.Install;
using UiPath.Orchestrator.Tasks.Solutions.Services.Uninstall;
using UiPath.Scheduler.Core.BackgroundTasks;
using Xunit;

namespace Enterprise.Tests.P159
{
    public class TaskSolutionsServiceTests
    {
        private static readonly TaskCatalogDto Approvals = new() { Key = Guid.NewGuid(), Name = "Approvals", Description = "Invoice approvals" };

        private readonly MemoryRepository<SolutionDeployment> _deployments = new();
        private readonly List<(string Handler, object Args, BackgroundTaskOptions Options)> _enqueued = new();
        private readonly TaskSolutionDeploymentManager _manager;

        public TaskSolutionsServiceTests() => _manager = new TaskSolutionDeploymentManager(_deployments);

        private TaskSolutionsService Service(params IResourcesExportHandler[] handlers)
        {
            var tasks = Proxy.Of<IUiBackgroundTaskService<UiBackgroundTask>>(call =>
            {
                _enqueued.Add((call.GenericArguments[0].Name, call.Arguments[0], (BackgroundTaskOptions)call.Arguments[1]));
                return Task.FromResult<IBackgroundTaskInfo>(null);
            });
            return new TaskSolutionsService(new SolutionArchiveExtractor(), tasks, _manager, handlers,
                new SolutionResourceSerializer(), new UninstallTaskSolutionValidator(_manager));
        }

        private static MemoryStream Archive(string metadataJson, string resourcesJson)
        {
            var stream = new MemoryStream();
            using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, leaveOpen: true))
            {
                foreach (var (name, content) in new[] { ("solution/metadata.json", metadataJson), ("solution/resources.json", resourcesJson) })
                {
                    using var writer = new StreamWriter(zip.CreateEntry(name).Open(), Encoding.UTF8);
                    writer.Write(content);
                }
            }

            stream.Position = 0;
            return stream;
        }

        private static TaskCatalogsExportHandler ExportHandler()
        {
            var folders = new Dictionary<long, string> { [1] = "Finance", [2] = "Finance/Invoices" };
            var cache = Proxy.Of<IOrganizationUnitCache>(call => Task.FromResult(((IEnumerable<long>)call.Arguments[0])
                .Select(id => new OrganizationUnitCacheItem { Id = id, FullyQualifiedName = folders[id] })));
            var catalogs = Proxy.Of<IFolderEntityService<TaskCatalogDto>>(call => Task.FromResult(
                new[] { new FolderEntityDto<TaskCatalogDto> { Entity = Approvals, FolderIds = new long[] { 1, 2 } } }
                    .Where(c => ((ICollection<Guid>)call.Arguments[0]).Contains(c.Entity.Key))));
            return new TaskCatalogsExportHandler(cache, catalogs);
        }

        [Fact]
        public async Task Install_records_the_deployment_and_queues_the_job_with_the_archives_resources()
        {
            var key = Guid.NewGuid();
            var solutionKey = Guid.NewGuid();

            var result = await Service().InstallAsync(key, "instance-1", null,
                Archive($"{{\"SolutionKey\":\"{solutionKey}\",\"SolutionName\":\"Approvals\",\"SolutionVersion\":\"1.2.0\"}}", "[{\"Name\":\"Approvals\"}]"));

            Assert.Equal((SolutionStatus.Installing, key, "instance-1"), (result.Status, result.DeploymentKey, result.InstanceId));
            var deployment = Assert.Single(_deployments.Rows);
            Assert.Equal((solutionKey, "1.2.0", DeploymentType.Installation, false), (deployment.SolutionKey, deployment.SolutionVersion, deployment.Type, deployment.IsCommitted));
            var (handler, args, options) = Assert.Single(_enqueued);
            Assert.Equal(nameof(InstallTaskSolutionHandler), handler);
            Assert.Equal("[{\"Name\":\"Approvals\"}]", ((InstallSolutionArgs)args).SolutionResourceJson);
            Assert.Equal(0, options.MaxRetries);
        }

        [Fact]
        public async Task Install_of_a_bad_archive_or_metadata_fails_before_anything_is_recorded()
        {
            await Assert.ThrowsAsync<BadRequestException>(() => Service().InstallAsync(Guid.NewGuid(), "i", null, new MemoryStream(Encoding.UTF8.GetBytes("not a zip"))));
            await Assert.ThrowsAsync<BadRequestException>(() => Service().InstallAsync(Guid.NewGuid(), "i", null, Archive("{broken", "[]")));

            Assert.Empty(_deployments.Rows);
            Assert.Empty(_enqueued);
        }

        [Fact]
        public async Task Uninstall_queues_the_job_for_a_recorded_deployment_and_answers_an_error_otherwise()
        {
            var key = Guid.NewGuid();
            await _manager.AddAsync(key, "instance-1", null, new() { SolutionName = "Approvals" }, DeploymentType.Installation);

            var unknown = await Service().UninstallAsync(key, "instance-2", new List<BaseResourceIdentifier>());
            Assert.Equal(SolutionStatus.UninstallError, unknown.Status);
            Assert.Contains("instance-2", Assert.Single(unknown.ServiceMessages).Message);
            Assert.Empty(_enqueued);

            var result = await Service().UninstallAsync(key, "instance-1", new List<BaseResourceIdentifier>());
            Assert.Equal(SolutionStatus.Uninstalling, result.Status);
            var (handler, args, _) = Assert.Single(_enqueued);
            Assert.Equal(nameof(UninstallTaskSolutionHandler), handler);
            Assert.Equal((key, "instance-1"), (((UninstallSolutionArgs)args).DeploymentKey, ((UninstallSolutionArgs)args).InstanceId));
        }

        [Fact]
        public async Task Export_of_task_catalogs_names_each_folder_and_fails_on_a_kind_nobody_exports()
        {
            var service = Service(ExportHandler());

            var exported = await service.ExportAsync(new[] { new ExportableResourceIdentifier { Kind = Kind.Task, Key = Approvals.Key.ToString() } });
            Assert.Equal(new[] { "Finance", "Finance/Invoices" }, exported.Resources.Cast<TaskCatalogResource>().Select(r => r.FolderPath));
            Assert.All(exported.Resources.Cast<TaskCatalogResource>(), r => Assert.Equal("Approvals", r.Name));
            Assert.Empty(exported.Files);

            var error = await Assert.ThrowsAsync<BadRequestException>(() => service.ExportAsync(new[]
            {
                new ExportableResourceIdentifier { Kind = Kind.Task, Key = Approvals.Key.ToString() },
                new ExportableResourceIdentifier { Kind = Kind.Unknown, Key = "other" },
            }));
            Assert.Equal(ErrorCode.InvalidInput, error.Code);
        }

        [Fact]
        public async Task Commit_marks_the_recorded_deployment_and_rejects_an_unknown_one()
        {
            var key = Guid.NewGuid();
            await _manager.AddAsync(key, "instance-1", null, new() { SolutionName = "Approvals" }, DeploymentType.Installation);

            await Service().CommitAsync(key, "instance-1", null, CommitPhase.DeploymentSuccess);

            Assert.True(Assert.Single(_deployments.Rows).IsCommitted);
            await Assert.ThrowsAsync<NotFoundException>(() => Service().CommitAsync(key, "instance-2", null, CommitPhase.Activate));
        }

        [Fact]
        public async Task Jobs_read_the_resources_of_a_recorded_install_and_remove_the_deployment_on_uninstall()
        {
            var key = Guid.NewGuid();
            var install = new InstallTaskSolutionHandler(_manager);

            var unrecorded = await install.ExecuteAsync(new InstallSolutionArgs(key, "instance-1", null) { SolutionResourceJson = "[]" }, null);
            Assert.IsType<NotFoundException>(unrecorded.Exception);

            await _manager.AddAsync(key, "instance-1", null, new() { SolutionName = "Approvals" }, DeploymentType.Installation);
            var installed = await install.ExecuteAsync(new InstallSolutionArgs(key, "instance-1", null) { SolutionResourceJson = "[{\"Name\":\"A\"},{\"Name\":\"B\"}]" }, null);
            Assert.Equal(2, installed.Value);
            Assert.NotNull((await install.ExecuteAsync(new InstallSolutionArgs(key, "instance-1", null) { SolutionResourceJson = "{broken" }, null)).Exception);

            await new UninstallTaskSolutionHandler(_manager).ExecuteAsync(new UninstallSolutionArgs { DeploymentKey = key, InstanceId = "instance-1" }, null);
            Assert.Empty(_deployments.Rows);
        }
    }
}
