/*
 * An HTTP delegating handler for tests that asks TestingHttpRules for a canned response to each
 * request. A matching rule either returns its own status code and optional body, or passes the
 * real call through when it has no status code, and in both cases waits for the rule's Duration.
 * Requests with no matching rule pass through unchanged.
 */
using static UiPath.Robot.Core.TestHelpers.TestingHttpRules;

namespace UiPath.Robot.Core.TestHelpers;

internal class TestingHttpHandler : DelegatingHandler
{
    private readonly TestingHttpRules _httpRules = TestingHttpRules.Instance;

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken ct)
    {
        var ruleResponse = _httpRules.GetRuleResponse(request);

        HttpResponseMessage response;
        // The remaining-hits call runs each time a rule matches, and the rule applies only while
        // the value it returns is zero or more.
        if (ruleResponse is not null &&
            ruleResponse.DecrementAndGetRemainingHits() >= 0)
        {
            Trace.TraceInformation($"Test http rule matched. Response: {ruleResponse}");

            if (ruleResponse.StatusCode is null)
            {
                response = await base.SendAsync(request, ct);
            }
            else
            {
                response = new HttpResponseMessage(ruleResponse.StatusCode.Value);
                if (!ruleResponse.Content.IsNullOrEmpty())
                    response.Content = new StringContent(ruleResponse.Content);
            }

            // The delay comes after the response is ready. If ct is cancelled during the delay,
            // Task.Delay throws and no response is returned.
            await Task.Delay(ruleResponse.Duration, ct);
        }
        else
        {
            response = await base.SendAsync(request, ct);
        }

        return response;
    }
}
