using System.Threading.Tasks;
using System.Net.Http;
using System.Net.Http.Json;

namespace UiPath.Orchestrator.AutomationSolutions.Services;

public interface IAutomationSolutionsClient
{
	/// <summary>
	/// Name under which the service-to-service HTTP client is registered; it must match the
	/// registration exactly.
	/// </summary>
	public const string S2SHttpClientKey = "AUTOMATION_SOLUTIONS_S2S_CLIENT";

	/// <summary>
	/// Issues a POST call to the specified callback url
	/// </summary>
	/// <typeparam name="T">DTO to serialize and attach to the callback rquest</typeparam>
	/// <param name="callbackUrl">Callback url as received by the WatchRelease callback url</param>
	/// <param name="message">DTO instance to serialize and attach to the request</param>
	Task PostAsync<T>(string callbackUrl, T message);
}
