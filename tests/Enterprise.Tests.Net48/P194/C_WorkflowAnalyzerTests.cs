using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Analyzer.Shared;
using UiPath.Analyzer.Shared.Args;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Plugin.Workflow.WorkflowAnalyzer;
using UiPath.Studio.Plugin.Workflow.WorkflowAnalyzer.CLI;
using Xunit;
using Locator = UiPath.Studio.App.ServiceLocator.ServiceLocator;

namespace Enterprise.Tests.P194
{
    /// <summary>The analyzer's reports: to the command's output on the command line, as events to the studio's analyzer service.</summary>
    public class C_WorkflowAnalyzerTests
    {
        [Fact]
        public async Task The_command_line_writes_each_reported_message_under_its_own_keys_and_leaves_out_those_without_severity()
        {
            var output = new Output();
            var callback = new CliAnalyzerCallback(output);
            var found = new AnalyzerMessage
            {
                FilePath = "Main.xaml", ErrorCode = "ST-NMG-001", ErrorSeverity = ErrorSeverity.Warning,
                ActivityDisplayName = "Assign", Description = "Variable naming", Recommendation = "Rename it",
            };

            await callback.SendMessages(new[] { found, new AnalyzerMessage { FilePath = "Other.xaml", ErrorSeverity = ErrorSeverity.None } });

            var prefix = output.Values.Keys.Single(k => k.EndsWith("-FilePath")).Replace("-FilePath", "");
            Assert.All(output.Values.Keys, k => Assert.StartsWith(prefix, k));
            Assert.Equal("Main.xaml", output.Values[prefix + "-FilePath"]);
            Assert.Equal("ST-NMG-001", output.Values[prefix + "-ErrorCode"]);
            Assert.Equal("Assign, of type Activity", output.Values[prefix + "-Item"]);
            Assert.Equal("Warning", output.Values[prefix + "-ErrorSeverity"]);
            Assert.Equal("Rename it", output.Values[prefix + "-Recommendation"]);
        }

        [Fact]
        public async Task A_message_names_its_analyzed_item_first_then_its_activity_then_its_workflow_and_none_without_them()
        {
            var output = new Output();
            var callback = new CliAnalyzerCallback(output);

            await callback.SendMessages(new[]
            {
                new AnalyzerMessage { ErrorSeverity = ErrorSeverity.Error, Item = new AnalyzerItem { Name = "x", Type = AnalyzerItemType.Project }, ActivityDisplayName = "Assign" },
                new AnalyzerMessage { ErrorSeverity = ErrorSeverity.Error, WorkflowDisplayName = "Main" },
                new AnalyzerMessage { ErrorSeverity = ErrorSeverity.Info },
            });

            var items = output.Values.Where(p => p.Key.EndsWith("-Item")).Select(p => p.Value).OrderBy(v => v).ToList();
            Assert.Equal(new object[] { "Main, of type Workflow", "x, of type Project" }, items);
            Assert.Single(output.Values, p => p.Key.EndsWith("-ActivityDisplayName"));
        }

        [Fact]
        public async Task The_studio_callback_raises_each_completed_job_and_the_end_of_the_analyzer_process()
        {
            var callback = new WorkflowAnalyzerCallback();
            var jobs = new List<WorkItem>();
            var ended = 0;
            callback.JobCompletedHandler += (s, item) => jobs.Add(item);
            callback.OnProcessTerminated += (s, e) => ended++;
            var job = new WorkItem();

            await callback.JobCompleted(job);
            callback.HandleProcessTerminated();

            Assert.Same(job, jobs.Single());
            Assert.Equal(1, ended);
        }

        [Fact]
        public void The_command_line_profile_reports_to_the_command_and_the_others_to_the_studio()
        {
            using (var console = Locator.New())
            using (var studio = Locator.New())
            {
                console.RegisterInstance<ICommandLineExecutionContext>(new Output());
                ServiceRegistry.RegisterProjectServices(console, Profile("Console"));
                ServiceRegistry.RegisterProjectServices(studio, Profile("Development"));

                Assert.IsType<CliAnalyzerCallback>(console.ResolveType<IStudioAnalyzerCallback>());
                Assert.IsType<WorkflowAnalyzerCallback>(studio.ResolveType<IStudioAnalyzerCallback>());
                Assert.IsType<AnalyzerAssemblyFilter>(studio.ResolveType<IAnalyzerAssemblyFilter>());
            }
        }

        private static IProfile Profile(string key)
        {
            var profile = new Moq.Mock<IProfile>();
            profile.SetupGet(p => p.ProfileKey).Returns(key);
            return profile.Object;
        }

        private sealed class Output : ICommandLineExecutionContext
        {
            public Dictionary<string, object> Values { get; } = new Dictionary<string, object>();

            public void SetValue(string key, object value) => Values[key] = value;

            public bool TryGetValue<T>(string key, out T value)
            {
                var found = Values.TryGetValue(key, out var stored) && stored is T;
                value = found ? (T)stored : default;
                return found;
            }
        }
    }
}
