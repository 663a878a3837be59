/*
 * Asynchronously hands out an IAutomationSolutionsClient, through GetS2SClientAsync, for posting
 * callback messages.
 */
using System.Threading.Tasks;
using System.Net.Http;
using Castle.Core.Logging;

namespace UiPath.Orchestrator.AutomationSolutions.Services;

public interface IAutomationSolutionsClientFactory
{
	Task<IAutomationSolutionsClient> GetS2SClientAsync();
}
