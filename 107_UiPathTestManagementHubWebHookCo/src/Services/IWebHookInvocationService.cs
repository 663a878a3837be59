/*
 * Sends an event to a given webhook connection's endpoint and returns the JSON reply.
 */
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UiPath.TestManagementHub.WebHook.Connector.Abstractions.DTOs;

namespace UiPath.TestManagementHub.WebHook.Connector.Services;

public interface IWebHookInvocationService
{
    Task<JObject> InvokeWebHookAsync(WebHookConnectionDto connection, EventDto payload);
}
