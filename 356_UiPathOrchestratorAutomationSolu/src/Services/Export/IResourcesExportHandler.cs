using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Orchestrator.AutomationSolutions.Core.Resources;

namespace UiPath.Orchestrator.AutomationSolutions.Core.Services.Export;

/// <summary>
/// Any export handler, whatever its type; the solutions service takes them all and picks by type.
/// </summary>
public interface IResourcesExportHandler
{
}

/// <summary>
/// Exports the resources of one type, given by their identifiers or as loaded folder entities.
/// </summary>
public interface IResourcesExportHandler<TDto> : IResourcesExportHandler where TDto : class
{
    Enums.Type? ExportType { get; }

    Task<IEnumerable<ISolutionResource>> HandleAsync(IEnumerable<ExportableResourceIdentifier> solutionResources);

    Task<IEnumerable<ISolutionResource>> HandleAsync(IEnumerable<object> folderResources);
}
