/*
 * Serves canned HTTP responses for tests from a JSON file in the test files directory. The
 * singleton's constructor starts a background loop that checks the file every 50 ms. The loop
 * reloads the rules when the file's last-write time is newer than the last load, and clears them
 * when the file is gone. GetRuleResponse returns the response of the first rule whose key is found
 * in the request URI. Rules are replaced as a whole list through a volatile field, so a reader
 * sees either the old list or the new one.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Shared.Threading;

namespace UiPath.Robot.Core.TestHelpers
{
    internal class TestingHttpRules
    {
        private static readonly Lazy<TestingHttpRules> _instance = new (() => new ());
        public static TestingHttpRules Instance => _instance.Value;
        private readonly string _configPath = Path.Combine(Constants.TestFilesRootDirectory, "mockRequests.json");
        private volatile IReadOnlyList<Rule> _rules = Array.Empty<Rule>();

        private TestingHttpRules()
        {
            // The polling task is not awaited and has no exit condition, so it keeps running in
            // the background until it faults.
            ReloadRules().TraceError();
        }

        public Response GetRuleResponse(HttpRequestMessage request)
        {
            // First match wins in the order the JSON keys were read, so a key such as "api" would
            // shadow a later "api/jobs".
            var result = _rules.FirstOrDefault(r => r.Match(request));
            return result?.Response;
        }

        private async Task ReloadRules()
        {
            // Starting at MinValue makes the first existing file always load.
            var processedAt = DateTime.MinValue;

            while (true)
            {
                await Task.Delay(TimeSpan.FromMilliseconds(50));
                ReloadRulesFromFile(ref processedAt);
            }
        }

        private void ReloadRulesFromFile(ref DateTime processedAt)
        {
            if (!File.Exists(_configPath))
            {
                if (_rules.Any())
                {
                    Trace.TraceInformation($"Clearing mock rules ");
                    _rules = Array.Empty<Rule>();
                }

                return;
            }

            var lastWriteUtc = File.GetLastWriteTimeUtc(_configPath);
            // processedAt advances only when GetNewRules returns, so an exception it lets through,
            // such as an IO error while the file is being written, is retried on the next tick.
            if (processedAt < lastWriteUtc)
            {
                try
                {
                    _rules = GetNewRules();
                    processedAt = lastWriteUtc;
                }
                catch (Exception e)
                {
                    e.Trace($"Exception caught while trying to read the mock rules");
                }
            }
        }
        
        private IReadOnlyList<Rule> GetNewRules()
        {
            try
            {
                Trace.TraceInformation($"Mock Requests - Reading {_configPath}");
                var contents = File.ReadAllText(_configPath);
                var rules = JsonConvert.DeserializeObject<MockRulesConfiguration>(contents);
                Trace.TraceInformation($"Updating mock rules with Identifier: '{rules?.Identifier}', rules: {(rules?.Rules != null ? string.Join(Environment.NewLine, rules.Rules) : "Null")}");
                // A JSON null literal yields no configuration and therefore an empty rule list.
                return rules?.RulesArray ?? Array.Empty<Rule>();
            }
            catch (FileNotFoundException) { }
            catch (JsonException je)
            {
                je.Trace();
            }

            // Malformed JSON, or a file deleted between the existence check and the read, produces
            // an empty rule set that still counts as processed.
            return Array.Empty<Rule>();
        }

        private sealed class MockRulesConfiguration
        {
            public string Identifier { get; }
            public IReadOnlyList<Rule> RulesArray { get; }
            public Dictionary<string, Response> Rules { get; }

            public MockRulesConfiguration(string identifier, Dictionary<string, Response> rules)
            {
                Identifier = identifier;
                Rules = rules;

                if (!IsValid())
                {
                    throw new ArgumentException($"Invalid mock rules. Check rules file! Identifier was {Identifier}");
                }

                RulesArray = Rules?.Select(input =>
                    new Rule(r => r.RequestUri.AbsoluteUri.Contains(input.Key), input.Value))
                    .ToArray();

                bool IsValid()
                {
                    return !Identifier.IsNullOrEmpty() && Rules.Keys.All(key => !key.IsNullOrEmpty());
                }
            }
        }

        internal sealed class Response
        {
            private int _hitCountRemaining;
            public HttpStatusCode? StatusCode { get; }

            public string Content { get; }

            public TimeSpan Duration { get; }

            public Response(
                HttpStatusCode? statusCode,
                string content,
                TimeSpan duration,
                int? availableHitCountForProcess = null)
            {
                // A null limit means unlimited and is stored as int.MaxValue.
                _hitCountRemaining = availableHitCountForProcess ?? int.MaxValue;

                StatusCode = statusCode;
                Content = content;
                Duration = duration;
            }
            
            public int DecrementAndGetRemainingHits()
            {
                // Unlimited responses never count down, and a negative counter stops changing, so
                // a limit of 2 returns 1, 0, -1, -1, and so on.
                if (_hitCountRemaining == int.MaxValue || _hitCountRemaining < 0)
                {
                    return _hitCountRemaining;
                }

                return Interlocked.Decrement(ref _hitCountRemaining);
            }
        }

        private sealed record Rule(Func<HttpRequestMessage, bool> Match, Response Response);
    }
}
