/*
 * Sends an event payload to a webhook and returns the JSON response.
 */
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UiPath.TestManagementHub.WebHook.Connector.Abstractions.DTOs;

namespace UiPath.TestManagementHub.WebHook.Connector.ApiClient;

public interface IWebHookHttpClient
{
    Task<JObject> InvokeWebHookAsync(EventDto payload);
}
