/*
 * Answers outgoing HTTP requests with canned status codes while rules loaded from a JSON file
 * match them. The single lazily built instance starts a background loop that checks the file every
 * 50 milliseconds. It swaps in a new rule list whenever the file's last write time advances, or an
 * empty list once the file is gone. Handle only reads that list, so callers see whichever snapshot
 * the loop last published.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UiPath.Service.Api;
using UiPath.Shared;
using UiPath.Shared.Threading;

namespace UiPath.Robot.Core;

internal class TestHttpHandler
{
    private sealed class MockRulesConfiguration
    {
        public string Identifier { get; }
        public Dictionary<string, HttpStatusCode> Rules { get; }
        public IReadOnlyList<Rule> RulesArray { get; }

        /// <summary>
        /// Json.NET fills this through the constructor by parameter name, and invalid input throws,
        /// which GetNewRules turns into an empty rule list.
        /// </summary>
        public MockRulesConfiguration(string identifier, Dictionary<string, HttpStatusCode> rules)
        {
            Identifier = identifier;
            Rules = rules;

            if (!IsValid())
            {
                throw new ArgumentException("Invalid mock rules. Check rules file! Identifier was " + Identifier);
            }

            // Each rule matches when the request's absolute URI contains its key as a substring,
            // so the key "jobs" matches any URL with "jobs" anywhere in it.
            RulesArray = Rules?.Select(input => new Rule { Match = r => r.RequestUri.AbsoluteUri.Contains(input.Key), HttpStatusCode = input.Value }).ToArray();
            bool IsValid()
            {
                return !Identifier.IsNullOrEmpty() && Rules.Keys.All(key => !key.IsNullOrEmpty());
            }
        }
    }
    private sealed class Rule
    {
        public Func<HttpRequestMessage, bool> Match { get; set; }
        public HttpStatusCode HttpStatusCode { get; set; }
    }
    public static TestHttpHandler Instance => _instance.Value;
    private static readonly Lazy<TestHttpHandler> _instance
        = new(() => new());
    private readonly string _configPath = Path.Combine(Environment.GetFolderPath(RobotDeployment.IsServiceMode ? Environment.SpecialFolder.CommonApplicationData : Environment.SpecialFolder.LocalApplicationData), "UiPathTest", "mockRequests.json");
    /// <summary>
    /// Volatile so that the polling loop's reference swap is seen by threads calling Handle; the
    /// list is replaced as a whole and is never changed in place.
    /// </summary>
    private volatile IReadOnlyList<Rule> _rules = Array.Empty<Rule>();
    private TestHttpHandler()
    {
        ReloadRules().TraceError();
    }
    public HttpResponseMessage Handle(HttpRequestMessage request)
    {
        // The first matching rule wins, and when nothing matches the method returns null.
        Rule rule = _rules.FirstOrDefault(r => r.Match(request));
        HttpResponseMessage response = null;
        if (rule != null)
        {
            response = new HttpResponseMessage(rule.HttpStatusCode);
            Trace.TraceInformation($"Matched rule, will return {rule.HttpStatusCode}");
        }

        return response;
    }
    private async Task ReloadRules()
    {
        // Starts at the minimum date so that the first existing file is always loaded.
        DateTime processedAt = DateTime.MinValue;
        while (true)
        {
            try
            {
                await Task.Delay(TimeSpan.FromMilliseconds(50));
                ReloadRulesFromFile(ref processedAt);
            }
            catch (Exception ex)
            {
                ex.Trace();
            }
        }
    }
    private void ReloadRulesFromFile(ref DateTime processedAt)
    {
        if (!File.Exists(_configPath))
        {
            if (_rules.Any())
            {
                Trace.TraceInformation("Clearing mock rules ");
                _rules = Array.Empty<Rule>();
            }
            return;
        }
        DateTime lastWrite = File.GetLastWriteTimeUtc(_configPath);
        if (processedAt < lastWrite)
        {
            processedAt = lastWrite;
            // processedAt advances before parsing, so a file that fails to parse leaves the rules
            // empty until it is written again.
            _rules = GetNewRules();
        }
    }
    private IReadOnlyList<Rule> GetNewRules()
    {
        try
        {
            Trace.TraceInformation("Mock Requests - Reading " + _configPath);
            MockRulesConfiguration mockRequests = JsonConvert.DeserializeObject<MockRulesConfiguration>(File.ReadAllText(_configPath));
            Trace.TraceInformation("Updating mock rules with Identifier " + mockRequests.Identifier + ", rules: " + string.Join(Environment.NewLine, mockRequests.Rules));
            return mockRequests.RulesArray;
        }
        catch (FileNotFoundException) //written while reading
        {
        }
        catch (Exception ex)
        {
            ex.Trace();
        }
        return Array.Empty<Rule>();
    }
}
