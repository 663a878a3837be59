using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.DataContracts;
using OpenTelemetry;
using OpenTelemetry.Trace;
using UiPath.OpenTelemetry.ApplicationInsights;
using UiPath.Robot.Core;
using UiPath.Robot.Core.Telemetry;
using UiPath.Robot.Core.TestHelpers;
using Xunit;

namespace Enterprise.Tests.P078
{
    /// <summary>
    /// The robot's test files (mock request rules, telemetry) live under one folder of the local
    /// application data; the fixture removes what the tests made there.
    /// </summary>
    public sealed class TestFilesFixture : IDisposable
    {
        private readonly string[] _made = new[] { Path.Combine(Constants.TestFilesRootDirectory, "Telemetry"), Constants.TestFilesRootDirectory }
            .Where(d => !Directory.Exists(d)).ToArray();

        public void Dispose()
        {
            File.Delete(Path.Combine(Constants.TestFilesRootDirectory, "mockRequests.json"));
            foreach (var dir in _made.Where(Directory.Exists))
                Directory.Delete(dir, true);
        }
    }

    [CollectionDefinition(Name)]
    public sealed class TestFilesCollection : ICollectionFixture<TestFilesFixture>
    {
        public const string Name = "P078 test files";
    }

    /// <summary>
    /// These tests set the running-tests variable of the process, so they run one at a time.
    /// </summary>
    [Collection(TestFilesCollection.Name)]
    public class TestFilesTests : IDisposable
    {
        private const string RunningTests = "UIPATH_ROBOT_RUNNING_TESTS";

        public void Dispose()
        {
            Environment.SetEnvironmentVariable(RunningTests, null);
            FeatureFlags.ResetInstance();
        }

        private sealed class ReplyHandler : HttpMessageHandler
        {
            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken ct) =>
                Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent("real") });
        }

        [Fact]
        public async Task TestingHttpHandler_AnswersMatchingRequestsFromTheRulesFile()
        {
            var rulesFile = Path.Combine(Constants.TestFilesRootDirectory, "mockRequests.json");
            Directory.CreateDirectory(Constants.TestFilesRootDirectory);
            File.WriteAllText(rulesFile, @"{ ""Identifier"": ""p078"", ""Rules"": {
                ""p078-mock/limited"": { ""StatusCode"": 503, ""Content"": ""busy"", ""Duration"": ""00:00:00"", ""AvailableHitCountForProcess"": 1 },
                ""p078-mock/slow"": { ""Duration"": ""00:00:00.05"" } } }");
            try
            {
                var probe = new HttpRequestMessage(HttpMethod.Get, "http://localhost/p078-mock/limited");
                for (var i = 0; i < 400 && TestingHttpRules.Instance.GetRuleResponse(probe) is null; i++)
                    await Task.Delay(50);

                using var client = new HttpClient(new TestingHttpHandler { InnerHandler = new ReplyHandler() });

                var mocked = await client.GetAsync("http://localhost/p078-mock/limited");
                Assert.Equal(HttpStatusCode.ServiceUnavailable, mocked.StatusCode);
                Assert.Equal("busy", await mocked.Content.ReadAsStringAsync());
                // The rule had one hit: the next request goes out.
                Assert.Equal("real", await client.GetStringAsync("http://localhost/p078-mock/limited"));
                // A rule without a status code sends the request on, then waits.
                var watch = Stopwatch.StartNew();
                Assert.Equal("real", await client.GetStringAsync("http://localhost/p078-mock/slow"));
                Assert.True(watch.ElapsedMilliseconds >= 45);
                Assert.Equal("real", await client.GetStringAsync("http://localhost/other"));
            }
            finally
            {
                File.Delete(rulesFile);
            }
        }

        [Fact]
        public void RunningTestsChecker_TellsWhetherTheVariableIsSet()
        {
            Assert.False(RunningTestsChecker.RunningTests());
            Environment.SetEnvironmentVariable(RunningTests, "1");
            Assert.True(RunningTestsChecker.RunningTests());
        }

        [Fact]
        public void FileTelemetryProcessor_TakesTheExporterItemsOnlyWhileTestsRun()
        {
            var options = new ApplicationInsightsExporterOptions();
            FileTelemetryProcessor.WithTestProcessorIfTests(options);
            Assert.Null(options.CustomProcessor);

            Environment.SetEnvironmentVariable(RunningTests, "1");
            FileTelemetryProcessor.WithTestProcessorIfTests(options);

            Assert.Same(FileTelemetryProcessor.Process, options.CustomProcessor);
            Assert.True(Directory.Exists(Path.GetDirectoryName(FileTelemetryProcessor.FilePath)));
        }

        [Fact]
        public void FileTelemetryProcessorExtensions_CreateTheTelemetryFileWhileTestsRun()
        {
            Environment.SetEnvironmentVariable(RunningTests, "1");
            FeatureFlags.ResetInstance();
            var options = new ApplicationInsightsExporterOptions();

            Assert.Same(options, FileTelemetryProcessorExtensions.WithTestProcessorIfTests(options));

            Assert.Same(FileTelemetryProcessor.Process, options.CustomProcessor);
            Assert.True(File.Exists(FileTelemetryProcessor.FilePath));
        }

        [Fact]
        public void DefaultExporter_HandsItsItemsToTheTestProcessorWhileTestsRun()
        {
            Environment.SetEnvironmentVariable(RunningTests, "1");
            var items = new List<ITelemetry>();
            var process = FileTelemetryProcessor.Process;
            FileTelemetryProcessor.Process = items.Add;
            try
            {
                using var source = new ActivitySource("P078.DefaultExporter");
                using (Sdk.CreateTracerProviderBuilder().AddSource(source.Name)
                           .AddProcessor(new SimpleActivityExportProcessor(TelemetryExporters.CreateDefaultExporter())).Build())
                {
                    using (var activity = source.StartActivity("Job.Start", ActivityKind.Server))
                        activity.SetTag("JobId", "42");
                }

                var request = Assert.IsType<RequestTelemetry>(Assert.Single(items));
                Assert.Equal("Job.Start", request.Name);
                Assert.Equal("42", request.Properties["JobId"]);
            }
            finally
            {
                FileTelemetryProcessor.Process = process;
            }
        }
    }
}
