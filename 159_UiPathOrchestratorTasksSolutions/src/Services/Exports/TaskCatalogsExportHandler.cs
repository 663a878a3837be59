using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Dependency;
using UiPath.Orchestrator.Application.Dto;
using UiPath.Orchestrator.Application.Dto.Tasks;
using UiPath.Orchestrator.Application.Interfaces;
using UiPath.Orchestrator.AutomationSolutions.Core.Resources;
using UiPath.Orchestrator.AutomationSolutions.Core.Services.Export;
using UiPath.Orchestrator.Core.Services.OrganizationUnits;
using UiPath.Orchestrator.Tasks.Solutions.Resources;

namespace UiPath.Orchestrator.Tasks.Solutions.Services.Exports
{
    /// <summary>
    /// Exports task catalogs, one resource per folder that holds the catalog.
    /// </summary>
    public class TaskCatalogsExportHandler : ResourcesExportHandler<TaskCatalogResource, TaskCatalogDto>, ITransientDependency
    {
        public TaskCatalogsExportHandler(IOrganizationUnitCache organizationUnitCache, IFolderEntityService<TaskCatalogDto> taskCatalogService)
            : base(organizationUnitCache, taskCatalogService)
        {
        }

        protected override Func<FolderEntityDto<TaskCatalogDto>, Guid> GetKeySelector() => x => x.Entity.Key;

        protected override Task<List<ISolutionResource>> AddResources(IEnumerable<FolderEntityDto<TaskCatalogDto>> folderResources, Dictionary<long, string> foldersDict)
        {
            var resources = folderResources
                .SelectMany(r => r.FolderIds.Select(folderId => (ISolutionResource)new TaskCatalogResource
                {
                    Key = r.Entity.Key,
                    Name = r.Entity.Name,
                    Description = r.Entity.Description,
                    FolderPath = foldersDict.GetValueOrDefault(folderId),
                }))
                .ToList();
            return Task.FromResult(resources);
        }
    }
}
