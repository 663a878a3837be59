/*
 * Intercepts HTTP requests in tests using rules read from mockRequests.json in the test files
 * root. A background loop started by the private constructor polls the file every 50 ms and swaps
 * in a new rule list whenever the file's write time passes the last processed one, or clears the
 * list when the file is gone. Handle returns null when no rule's key occurs in the request URI,
 * which leaves the caller to send normally. Otherwise it either fabricates a response or forwards
 * the request, then waits the rule's Duration.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UiPath.Shared;
using UiPath.Shared.Threading;

namespace UiPath.Robot.Core.TestHelpers;

internal class TestHttpHandler
{
    private static readonly Lazy<TestHttpHandler> _instance = new(() => new TestHttpHandler());

    private readonly string _configPath = Path.Combine(Constants.TestFilesRootDirectory, "mockRequests.json");
    /// <summary>
    /// Replaced as a whole list rather than changed in place, so Handle always enumerates a
    /// complete snapshot while the loop swaps it.
    /// </summary>
    private volatile IReadOnlyList<Rule> _rules = [];

    private TestHttpHandler()
    {
        // The polling task never ends and is not awaited; its errors are only traced.
        _ = ReloadRules().TraceError();
    }

    public static TestHttpHandler Instance => _instance.Value;

    public async Task<HttpResponseMessage> Handle(HttpRequestMessage request, Func<HttpRequestMessage, CancellationToken, Task<HttpResponseMessage>> originalSendAsync, CancellationToken ct)
    {
        var rule = _rules.FirstOrDefault(r => r.Match(request));
        if (rule is null)
        {
            return null;
        }

        var response = rule.Response;

        Trace.TraceInformation($"Test http rule matched. Response: {response}");

        // A rule with a status code answers without any network call; without one, the real send
        // runs and only the delay is added.
        var newResponse = response.StatusCode.HasValue
            ? new HttpResponseMessage(response.StatusCode.Value)
            : await originalSendAsync(request, ct);

        if (response.StatusCode.HasValue && !response.Content.IsNullOrEmpty())
        {
            newResponse.Content = new StringContent(response.Content);
        }

        // A zero Duration, the default, adds no wait; cancelling ct throws here.
        await Task.Delay(response.Duration, ct); // simulate network latency

        return newResponse;
    }

    private async Task ReloadRules()
    {
        DateTime lastProcessed = DateTime.MinValue;
        while (true)
        {
            await Task.Delay(TimeSpan.FromMilliseconds(50)); // check file every 50ms
            ReloadRulesFromFile(ref lastProcessed);
        }
    }

    private void ReloadRulesFromFile(ref DateTime processedAt)
    {
        if (!File.Exists(_configPath))
        {
            if (_rules.Any())
            {
                Trace.TraceInformation("Clearing mock rules ");
                _rules = [];
            }
            return;
        }
        
        var writeTime = File.GetLastWriteTimeUtc(_configPath);
        // processedAt advances only after GetNewRules returns, so an exception it does not catch
        // keeps the old rules, and the file is read again on the next tick.
        if (processedAt < writeTime)
        {
            try
            {
                _rules = GetNewRules();
                processedAt = writeTime;
            }
            catch (Exception e)
            {
                e.Trace("Exception caught while trying to read the mock rules");
            }
        }
    }

    private IReadOnlyList<Rule> GetNewRules()
    {
        try
        {
            Trace.TraceInformation("Mock Requests - Reading " + _configPath);
            var newConfig = JsonConvert.DeserializeObject<MockRulesConfiguration>(File.ReadAllText(_configPath));
            Trace.TraceInformation("Updating mock rules with Identifier: '" + newConfig?.Identifier + "', rules: " + (newConfig?.Rules is not null ? string.Join(Environment.NewLine, newConfig.Rules) : "Null"));
            // A missing file or invalid JSON yields an empty list, which then counts as processed
            // for that write time.
            return newConfig?.RulesArray ?? [];
        }
        catch (FileNotFoundException) { /* just try again a little later */ }
        catch (JsonException ex) { ex.Trace(); }
        return [];
    }

    private sealed class MockRulesConfiguration
    {
        public string Identifier { get; }
        public Dictionary<string, Response> Rules { get; }
        public IReadOnlyList<Rule> RulesArray { get; }

        /// <summary>
        /// Json.NET calls this during deserialization; it throws when the identifier is empty or
        /// any rule key is empty, which rejects the whole file.
        /// </summary>
        public MockRulesConfiguration(string identifier, Dictionary<string, Response> rules)
        {
            Identifier = identifier;
            Rules = rules;

            if (!IsValid())
                throw new ArgumentException("Invalid mock rules. Check rules file! Identifier was " + Identifier);

            RulesArray = Rules?.Select(input => new Rule
            {
                Match = r => r.RequestUri!.AbsoluteUri.Contains(input.Key),
                Response = input.Value,
            })?.ToArray();

            bool IsValid()
            {
                return !Identifier.IsNullOrEmpty() && Rules!.Keys.All(key => !key.IsNullOrEmpty());
            }
        }
    }

    private sealed class Rule
    {
        public Func<HttpRequestMessage, bool> Match { get; set; }
        public Response Response { get; set; }
    }

    private sealed record Response
    {
        /// <summary>
        /// Null means the request is forwarded to originalSendAsync, and Content is then ignored.
        /// </summary>
        public HttpStatusCode? StatusCode { get; set; }
        public string Content { get; set; }
        public TimeSpan Duration { get; set; }
    }
}
