/*
 * Turns a user prompt and a captured page DOM into a list of UI steps by posting them as JSON to a
 * remote text-to-workflow service. Generate gets a bearer token and the service URL from the
 * access provider and sends one POST through a shared HttpClient. On a 401 it retries once with a
 * refreshed token, then hands the response text to PromptToActivitiesParser and copies the parsed
 * steps into the result type. Failures inside the request block become an error result rather than
 * an exception. Errors raised while building the body or fetching the token and URL reach the
 * caller.
 */
using Newtonsoft.Json;

using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Extensions;
using UiPath.UIAutomationNext.Logger;
using UiPath.UIAutomationNext.Properties;


namespace UiPath.Semantic.Activities.Contracts.Wingman;

using UiPath.Semantic.Activities.Contracts.Models;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

internal class PromptToActivitiesGeneratorService : IPromptToActivitiesGeneratorService
{
    public PromptToActivitiesGeneratorService(IAccessProviderService accessProvider, IBaseLogger log)
    {
        _accessProvider = accessProvider;
        _log = log;
    }

    public async Task<PromptToActivitiesResult> Generate(PromptToActivitiesRequest msg,
        CancellationToken token)
    {
        // Each variable name becomes a property valued "str", e.g. ["city","zip"] gives
        // {"city":"str","zip":"str"}; this runs before the try, so a null array throws to the
        // caller.
        var inputVariablesObject = new JObject(msg.InputVariables.Select(v => new JProperty(v, "str")));
        var outputVariablesObject = new JObject(msg.OutputVariables.Select(v => new JProperty(v, "str")));
        
        // ask_questions is always sent empty, and html carries the DOM element array from the
        // request.
        var body = new
        {
            ask_questions = Array.Empty<string>(),
            prompt = msg.Prompt,
            page_title = msg.PageTitle,
            url = msg.Url,
            input_variables = inputVariablesObject,
            output_variables = outputVariablesObject,
            html = msg.Dom
        }.ToJson(Formatting.None);

        var accessToken = await _accessProvider.GetAiFabricAccessTokenAsync(forceRefresh: false);
        var serviceUrl = await _accessProvider.GetTextToWorkflowUrl();
        try
        {
            // Logs the whole body, DOM included, but only when verbose logging is enabled.
            _log.Verbose?.Write("POST " + serviceUrl + "\n " + body);
            var response = await SendRequest(serviceUrl, accessToken, body, token);

            // Only one retry is made: a second 401 falls through to the status check below and
            // becomes an error result.
            if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
            {
                _log.Info?.Write("Unauthorized, retrying with new bearer token... ");
                accessToken = await _accessProvider.GetAiFabricAccessTokenAsync(forceRefresh: true);
                response = await SendRequest(serviceUrl, accessToken, body, token);
            }

            string content = await response.Content.ReadAsStringAsync(token);

            // A success status with an empty or whitespace body also counts as failure; the status
            // code is formatted into the user-facing message.
            if (!response.IsSuccessStatusCode || string.IsNullOrWhiteSpace(content))
            {
                _log.Error?.Write($"Error while calling {serviceUrl}: {response.StatusCode}\n{content}");
                return PromptToActivitiesResult.Error(
                    string.Format(UiPath_UIAutomationNext.ErrorGeneratingActivities, response.StatusCode));
            }


            // Malformed JSON, or a method string the parser cannot split, throws here and lands in
            // the general catch, whose message then carries the exception text.
            var actions = PromptToActivitiesParser.ParseResponse(content);

            return new PromptToActivitiesResult {
                Actions = actions.Select(x => new PromptToActivitiesResult.StepAction(x.Description,
                    x.Method,
                    x.ElementId,
                    x.Value,
                    x.Variable,
                    x.VariableDefaultValue)).ToArray()
            };
        }
        catch (TaskCanceledException)
        {
            // Both cancellation through the caller's token and HttpClient's own timeout surface as
            // TaskCanceledException, so either one yields an empty action list with no error
            // message.
            return PromptToActivitiesResult.Empty;
        }
        catch (Exception ex)
        {
            _log.Error?.Write($"Error while calling {serviceUrl}: {ex}");
            return PromptToActivitiesResult.Error(string.Format(UiPath_UIAutomationNext.ErrorGeneratingActivities,
                ex.Message));
        }
    }


    /// <summary>
    /// One client is shared by all instances, and the three-minute timeout applies to each send
    /// separately, so the retry gets its own three minutes.
    /// </summary>
    private static readonly HttpClient s_http = new() { Timeout = new TimeSpan(hours: 0, minutes: 3, seconds: 0) };

    /// <summary>
    /// A new HttpRequestMessage is built on every call because HttpClient refuses to send the same
    /// message twice, and the retry depends on that.
    /// </summary>
    private static async Task<HttpResponseMessage> SendRequest(string serviceUrl, string accessToken, string body,
        CancellationToken cancellationToken)
    {
        return await s_http.SendAsync(new HttpRequestMessage(HttpMethod.Post, serviceUrl) {
            Headers = { Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", accessToken) },
            Content = new StringContent(body, Encoding.UTF8, "application/json")
        }, cancellationToken);
    }
    
    private readonly IAccessProviderService _accessProvider;
    private readonly IBaseLogger _log;

    /// <summary>
    /// Intermediate step shape that PromptToActivitiesParser produces; Generate copies Method into
    /// the result's ActionName, and the parser's method-string path leaves Variable and
    /// VariableDefaultValue null.
    /// </summary>
    public record StepAction (
        string Description, string Method, int ElementId, string? Value, string? Variable = null,
        string? VariableDefaultValue = null);
}
