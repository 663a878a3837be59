/*
 * Contract for fetching the global variables designer service; the implementing factory returns
 * null when the project has no global variables.
 */
namespace UiPath.Studio.Plugin.Workflow.Business.DataManager.Services;

public interface IGlobalVariablesDesignerServiceFactory
{
	IGlobalVariablesDesignerService GetService();
}
