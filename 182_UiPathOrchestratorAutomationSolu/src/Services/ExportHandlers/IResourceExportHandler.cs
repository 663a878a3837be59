/*
 * Each handler reports the Kind it supports and asynchronously exports an identified resource into
 * an ISolutionResource.
 */
using System.Threading.Tasks;
using UiPath.Orchestrator.AutomationSolutions.Dtos;
using UiPath.Orchestrator.AutomationSolutions.Resources;

namespace UiPath.Orchestrator.AutomationSolutions.Services.ExportHandlers
{
	public interface IResourceExportHandler
	{
		Kind SupportedKind { get; }

		Task<ISolutionResource> ExportAsync(ResourceIdentificationDto resource);
	}
}
