/*
 * Picks the export handler for a resource kind and falls back to one that yields an unknown
 * resource.
 */
using UiPath.Orchestrator.AutomationSolutions.Dtos;
using UiPath.Orchestrator.AutomationSolutions.Resources;

namespace UiPath.Orchestrator.AutomationSolutions.Services.ExportHandlers;

public class ExportHandlerFactory : IExportHandlerFactory
{
    private readonly Dictionary<Kind, IResourceExportHandler> _resourceExports;

    public ExportHandlerFactory(IEnumerable<IResourceExportHandler> exportTypes)
    {
        // Handlers are grouped by SupportedKind. When several claim one kind, the first one
        // enumerated is kept and the others are ignored.
        _resourceExports = exportTypes.GroupBy(t => t.SupportedKind).ToDictionary(g => g.Key, g => g.ToList().First());
    }

    public IResourceExportHandler GetHandler(Kind kind)
    {
        if (!_resourceExports.TryGetValue(kind, out var handler))
        {
            // An unregistered kind does not fail. The resource goes back as an
            // UnknownSolutionResource instead.
            return new UnknownResourceExport();
        }

        return handler;
    }
    private class UnknownResourceExport : IResourceExportHandler
    {
        public Kind SupportedKind => Kind.Unknown;
        public Task<ISolutionResource> ExportAsync(ResourceIdentificationDto resource)
        {
            return Task.FromResult((ISolutionResource)new UnknownSolutionResource(resource));
        }
    }
}
