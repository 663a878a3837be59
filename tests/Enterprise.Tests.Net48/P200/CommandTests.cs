using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.App.Desktop.Analytics;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using Xunit;

namespace Enterprise.Tests.P200
{
    public class CommandTests
    {
        private sealed class Analytics : IAnalyticsProvider
        {
            public bool IsEnabled { get; set; } = true;

            public List<string> Actions { get; } = new List<string>();

            public Task<bool> TrackEvent(AnalyticsEvents evt, AnalyticsPropertiesDictionary extraProperties)
            {
                Actions.Add(evt + ":" + extraProperties[AnalyticsEventsProperties.ActionName]);
                return Task.FromResult(true);
            }
        }

        [Fact]
        public void Commands_of_the_factory_report_each_execution_under_their_action_name_while_analytics_is_on()
        {
            var analytics = new Analytics();
            var factory = new CommandFactory(analytics);
            var runs = 0;
            var named = factory.CreateCommand(() => runs++).WithAnalytics("OpenProject");
            var unnamed = factory.CreateCommand<int>(n => runs += n, n => n > 0);

            named.Execute(null);
            unnamed.Execute(2);
            analytics.IsEnabled = false;
            named.Execute(null);

            Assert.Equal(4, runs);
            Assert.Equal(new[] { "Action_Executed:OpenProject" }, analytics.Actions);
            Assert.False(unnamed.CanExecute((object)0));
            Assert.False(unnamed.CanExecute((object)"not a number"));
        }

        [Fact]
        public void A_handler_of_Executing_can_cancel_the_execution()
        {
            var runs = 0;
            var command = new Command(() => runs++);
            object seen = null;
            command.Executing += (s, e) => { seen = e.Parameter; e.Cancel = runs > 0; };

            command.Execute("first");
            command.Execute("second");

            Assert.Equal(1, runs);
            Assert.Equal("second", seen);
        }

        [Fact]
        public async Task A_task_command_run_as_a_command_traces_its_failure_instead_of_throwing()
        {
            var started = new TaskCompletionSource<bool>();
            var command = new TaskCommand<string>(async text =>
            {
                started.SetResult(true);
                await Task.Yield();
                throw new InvalidOperationException(text);
            });

            command.Execute("failed");
            Assert.True(await started.Task);
            await Assert.ThrowsAsync<InvalidOperationException>(() => command.ExecuteAsync("awaited"));

            IAsyncCommandBase save = new TaskCommand(() => Task.CompletedTask, () => false);
            Assert.False(save.CanExecute());
            await save.ExecuteAsync();
        }
    }
}
