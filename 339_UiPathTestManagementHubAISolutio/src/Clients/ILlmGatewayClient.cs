/*
 * Declares one call that posts system and user prompts for a model and returns a JObject.
 */
using Newtonsoft.Json.Linq;
using UiPath.TestManagementHub.Common.DTOs;

namespace UiPath.TestManagementHub.AISolutions.Clients;

public interface ILlmGatewayClient
{
    Task<JObject> PostAsync(AIModelDto aiModel, string systemPrompt, string userPrompt);
}
