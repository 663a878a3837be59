/*
 * Looks up the export handler responsible for a given resource Kind.
 */
using UiPath.Orchestrator.AutomationSolutions.Resources;

namespace UiPath.Orchestrator.AutomationSolutions.Services.ExportHandlers
{
	public interface IExportHandlerFactory
	{
		IResourceExportHandler GetHandler(Kind kind);
	}
}
