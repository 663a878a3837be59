using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp;
using Abp.Domain.Uow;
using Enterprise.Tests.P007;
using Enterprise.Tests.P358;
using UiPath.Orchestrator.Application.Dto;
using UiPath.Orchestrator.Application.Interfaces;
using UiPath.Orchestrator.AutomationSolutions.Core.Resources;
using UiPath.Orchestrator.AutomationSolutions.Core.Services.Commit;
using UiPath.Orchestrator.AutomationSolutions.Core.Services.Export;
using UiPath.Orchestrator.Core.Caching;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Core.Extensions;
using UiPath.Orchestrator.Core.Services.OrganizationUnits;
using Xunit;

namespace Enterprise.Tests.P356
{
    public class QueueDto
    {
        public Guid Key { get; set; }

        public string Name { get; set; }
    }

    public class QueueResource : ISolutionResource
    {
        public string Name { get; set; }

        public string Folders { get; set; }
    }

    /// <summary>An export handler as a resource type writes one over the base.</summary>
    public class QueueExportHandler : ResourcesExportHandler<QueueResource, QueueDto>
    {
        public QueueExportHandler(IOrganizationUnitCache organizationUnitCache, IFolderEntityService<QueueDto> queues)
            : base(organizationUnitCache, queues)
        {
        }

        protected override Func<FolderEntityDto<QueueDto>, Guid> GetKeySelector() => queue => queue.Entity.Key;

        protected override Task<List<ISolutionResource>> AddResources(IEnumerable<FolderEntityDto<QueueDto>> folderResources, Dictionary<long, string> foldersDict) =>
            Task.FromResult(folderResources
                .Select(queue => (ISolutionResource)new QueueResource { Name = queue.Entity.Name, Folders = string.Join(";", queue.FolderIds.Select(id => foldersDict[id])) })
                .ToList());
    }

    /// <summary>A commit handler as a resource type writes one over the base; it records what it sees.</summary>
    public class QueueCommitHandler : ResourcesCommitHandler<long>
    {
        private readonly IUnitOfWorkManager _unitOfWorkManager;
        private readonly Func<long?> _sessionFolder;

        public QueueCommitHandler(IFoldersHierarchyCache folders, IUnitOfWorkManager unitOfWorkManager, IUiSession session, Func<long?> sessionFolder)
            : base(folders, unitOfWorkManager, session)
        {
            _unitOfWorkManager = unitOfWorkManager;
            _sessionFolder = sessionFolder;
        }

        public IList<long> AskedFolders { get; private set; }

        public bool FolderFiltersOnWhileCollecting { get; private set; }

        public List<(long? UnitOfWorkFolder, long? SessionFolder, long[] Ids)> Handled { get; } = new();

        protected override Task<IDictionary<long, IEnumerable<long>>> GetEntityIdsFromFoldersAsync(IList<long> folderIds)
        {
            AskedFolders = folderIds;
            FolderFiltersOnWhileCollecting = _unitOfWorkManager.Current.IsFilterEnabled(UnitOfWorkExtensions.MustHaveOrganizationUnitFilter)
                || _unitOfWorkManager.Current.IsFilterEnabled(UnitOfWorkExtensions.MayHaveOrganizationUnitFilter);
            IDictionary<long, IEnumerable<long>> ids = folderIds.ToDictionary(id => id, id => (IEnumerable<long>)new[] { id * 10, id * 10 + 1 });
            return Task.FromResult(ids);
        }

        protected override Task HandleAsync(IEnumerable<long> solutionResourcesIds)
        {
            Assert.True(_unitOfWorkManager.Current.IsFilterEnabled(UnitOfWorkExtensions.MustHaveOrganizationUnitFilter));
            Handled.Add((_unitOfWorkManager.Current.GetOrganizationUnitId(), _sessionFolder(), solutionResourcesIds.ToArray()));
            return Task.CompletedTask;
        }
    }

    public class SolutionHandlersTests
    {
        private static readonly QueueDto Invoices = new QueueDto { Key = Guid.NewGuid(), Name = "Invoices" };
        private static readonly QueueDto Orders = new QueueDto { Key = Guid.NewGuid(), Name = "Orders" };

        private readonly List<List<long>> _folderLookups = new();

        private QueueExportHandler ExportHandler()
        {
            var folders = new Dictionary<long, string> { [1] = "Finance", [2] = "Finance/Invoices", [3] = "Sales" };
            var queues = new[]
            {
                new FolderEntityDto<QueueDto> { Entity = Invoices, FolderIds = new long[] { 1, 2 } },
                new FolderEntityDto<QueueDto> { Entity = Orders, FolderIds = new long[] { 2, 3 } },
            };
            var cache = Proxy.Of<IOrganizationUnitCache>(call =>
            {
                var ids = ((IEnumerable<long>)call.Arguments[0]).ToList();
                _folderLookups.Add(ids);
                return Task.FromResult(ids.Select(id => new OrganizationUnitCacheItem { Id = id, FullyQualifiedName = folders[id] }));
            });
            var service = Proxy.Of<IFolderEntityService<QueueDto>>(call =>
                Task.FromResult(queues.Where(queue => ((ICollection<Guid>)call.Arguments[0]).Contains(queue.Entity.Key))));
            return new QueueExportHandler(cache, service);
        }

        [Fact]
        public async Task Export_finds_each_resource_by_key_and_names_its_folders_looked_up_once()
        {
            var exported = (await ExportHandler().HandleAsync(new[]
            {
                new ExportableResourceIdentifier { Key = Invoices.Key.ToString() },
                new ExportableResourceIdentifier { Key = Orders.Key.ToString() },
            })).Cast<QueueResource>().ToList();

            Assert.Equal(new[] { "Invoices", "Orders" }, exported.Select(r => r.Name));
            Assert.Equal(new[] { "Finance;Finance/Invoices", "Finance/Invoices;Sales" }, exported.Select(r => r.Folders));
            Assert.Equal(new long[] { 1, 2, 3 }, Assert.Single(_folderLookups));
        }

        [Fact]
        public async Task Export_fails_for_a_key_that_is_not_found_or_not_a_guid()
        {
            var handler = ExportHandler();

            await Assert.ThrowsAsync<NotFoundException>(() => handler.HandleAsync(new[]
            {
                new ExportableResourceIdentifier { Key = Invoices.Key.ToString() },
                new ExportableResourceIdentifier { Key = Guid.NewGuid().ToString() },
            }));
            await Assert.ThrowsAsync<FormatException>(() => handler.HandleAsync(new[] { new ExportableResourceIdentifier { Key = "Invoices" } }));
            Assert.Null(handler.ExportType);
        }

        [Fact]
        public async Task Export_of_loaded_entities_takes_only_the_handlers_own_type()
        {
            var exported = await ExportHandler().HandleAsync(new object[]
            {
                new FolderEntityDto<QueueDto> { Entity = Orders, FolderIds = new long[] { 3 } },
                new FolderEntityDto<object> { Entity = new object(), FolderIds = new long[] { 1 } },
                "other",
            });

            Assert.Equal("Sales", Assert.IsType<QueueResource>(Assert.Single(exported)).Folders);
        }

        [Fact]
        public async Task Commit_collects_ids_across_the_folder_tree_then_handles_each_folder_in_its_own_scope()
        {
            using var host = new CoreTestHost();
            var unitOfWorkManager = host.Resolve<IUnitOfWorkManager>();
            var folderKey = Guid.NewGuid();
            long? sessionFolder = null;
            var session = Proxy.Of<IUiSession>(call =>
            {
                var previous = sessionFolder;
                sessionFolder = (long)call.Arguments[0];
                return new DisposeAction(() => sessionFolder = previous);
            });
            var folders = Proxy.Of<IFoldersHierarchyCache>(call =>
                Task.FromResult<IList<long>>((Guid)call.Arguments[0] == folderKey ? new List<long> { 4, 5 } : new List<long>()));
            var handler = new QueueCommitHandler(folders, unitOfWorkManager, session, () => sessionFolder);

            await ((IResourcesCommitHandler)handler).HandleAsync(folderKey);

            Assert.Equal(new long[] { 4, 5 }, handler.AskedFolders);
            Assert.False(handler.FolderFiltersOnWhileCollecting);
            Assert.Equal(new (long?, long?, long[])[] { (4, 4, new long[] { 40, 41 }), (5, 5, new long[] { 50, 51 }) }, handler.Handled);
            Assert.Null(sessionFolder);
            Assert.Null(unitOfWorkManager.Current);
        }
    }
}
