using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Moq;
using UiPath.Models;
using UiPath.Studio.Contracts;
using LogEventArgs = UiPath.Studio.Contracts.Logs.LogEventArgs;
using UiPath.Studio.Plugin.Workflow.Common.Services;
using UiPath.Studio.Plugin.Workflow.Debugger.Breakpoints.Models;
using UiPath.Studio.Plugin.Workflow.Debugger.Breakpoints.Services;
using UiPath.Studio.Plugin.Workflow.Debugger.Common.Models;
using UiPath.Studio.Plugin.Workflow.Debugger.Execution.Models;
using UiPath.Studio.Plugin.Workflow.Debugger.Execution.Services;
using UiPath.Studio.Plugin.Workflow.Robot.Models;
using UiPath.Studio.Plugin.Workflow.Robot.Services;
using Xunit;

namespace Enterprise.Tests.P194
{
    /// <summary>
    /// Where a debugged run pauses: enabled breakpoints (their conditions, hit counts and log
    /// actions), stepping, and a one-shot break at an activity.
    /// </summary>
    public class B1_DebuggerTests
    {
        private const string Workflow = "/work/p/Main.xaml";

        /// <summary>The robot's answers to the breakpoint expressions, by expression.</summary>
        private sealed class Evaluator : IExpressionEvaluator
        {
            public readonly Dictionary<string, ExpressionResult> Results = new Dictionary<string, ExpressionResult>();

            public Task<ExpressionResult> EvaluateExpressionAsync(string expression, CancellationToken cancellationToken = default) =>
                Task.FromResult(Results[expression]);

            public Task<ExpressionResult> EvaluateAssignmentExpressionAsync(string toExpression, string fromExpression, CancellationToken cancellationToken = default) =>
                throw new NotSupportedException();
        }

        private readonly Evaluator _evaluator = new Evaluator();
        private readonly Mock<IExecutionMessagingService> _messages = new Mock<IExecutionMessagingService>();
        private readonly List<string> _log = new List<string>();
        private readonly Dictionary<string, Breakpoint> _breakpoints = new Dictionary<string, Breakpoint>();
        private readonly ExecutionBreakEvaluator _breaks;

        public B1_DebuggerTests()
        {
            var breakpoints = new Mock<IProjectBreakpointsService>();
            breakpoints.Setup(b => b.GetBreakpoint(It.IsAny<IWorkflowContext>()))
                       .Returns<IWorkflowContext>(c => _breakpoints.TryGetValue(c.ActivityId, out var breakpoint) ? breakpoint : null);
            var logger = new Mock<IOutputLoggerService>();
            logger.Setup(l => l.Log(It.IsAny<LogEventArgs>())).Callback<LogEventArgs>(e => _log.Add(e.Message));
            _breaks = new ExecutionBreakEvaluator(breakpoints.Object, _evaluator, logger.Object, _messages.Object);
            // A run starts cleared: only breakpoints, stepping or a break context pause it.
            _breaks.Clear();
        }

        private const string Executing = "Executing";
        private const string Closed = "Closed";

        /// <summary>The robot's tracking record type that the evaluator takes (a part of the tests' references holds another of that name).</summary>
        private static readonly MethodInfo s_shouldPause = typeof(ExecutionBreakEvaluator).GetMethod(nameof(ExecutionBreakEvaluator.ShouldPauseOnRecord));

        private static ITrackRecord Record(string activityId, string state = Executing, string instance = "1")
        {
            var record = Activator.CreateInstance(s_shouldPause.GetParameters()[0].ParameterType);
            foreach (var (name, value) in new[] { ("ActivityId", activityId), ("ActivityInstanceId", instance), ("WorkflowFilePath", Workflow), ("State", state) })
            {
                record.GetType().GetProperty(name).SetValue(record, value);
            }
            return (ITrackRecord)record;
        }

        private Task<bool> Pauses(ITrackRecord record) => (Task<bool>)s_shouldPause.Invoke(_breaks, new object[] { record });

        private Breakpoint Breakpoint(string activityId, bool enabled = true)
        {
            var breakpoint = new Breakpoint { Id = "bp" + activityId, ActivityId = activityId, IsEnabled = enabled };
            _breakpoints[activityId] = breakpoint;
            return breakpoint;
        }

        [Fact]
        public async Task A_run_pauses_before_an_activity_with_an_enabled_breakpoint_only()
        {
            Breakpoint("1.2");
            Breakpoint("1.3", enabled: false);

            Assert.True(await Pauses(Record("1.2")));
            Assert.False(await Pauses(Record("1.2", Closed)));
            Assert.False(await Pauses(Record("1.3")));
            Assert.False(await Pauses(Record("1.4")));
        }

        [Fact]
        public async Task A_conditional_breakpoint_pauses_when_its_condition_is_true_and_a_condition_that_is_no_boolean_pauses_with_its_error_shown()
        {
            Breakpoint("1.2").ConditionalExpression = "count > 2";
            _evaluator.Results["count > 2"] = new ExpressionResult { Value = "False" };
            Assert.False(await Pauses(Record("1.2")));

            _evaluator.Results["count > 2"] = new ExpressionResult { Value = "true" };
            Assert.True(await Pauses(Record("1.2")));

            _evaluator.Results["count > 2"] = new ExpressionResult { Error = "'count' is not declared." };
            Assert.True(await Pauses(Record("1.2")));
            _messages.Verify(m => m.ShowConditionError("count > 2", "'count' is not declared."), Times.Once);
        }

        [Fact]
        public async Task A_breakpoint_with_a_hit_count_pauses_only_at_that_hit_and_a_clear_starts_the_count_again()
        {
            Breakpoint("1.2").ExpectedHitCounter = 3;

            Assert.False(await Pauses(Record("1.2")));
            Assert.False(await Pauses(Record("1.2")));
            Assert.True(await Pauses(Record("1.2")));
            Assert.False(await Pauses(Record("1.2")));
            _breaks.Clear();
            Assert.False(await Pauses(Record("1.2")));
        }

        [Fact]
        public async Task A_breakpoint_action_logs_its_value_or_error_and_pauses_unless_it_says_continue()
        {
            var logging = Breakpoint("1.2");
            logging.ActionExpression = "name";
            logging.ShouldContinueAfterAction = true;
            Breakpoint("1.3").ActionExpression = "total";
            _evaluator.Results["name"] = new ExpressionResult { Value = "Ann" };
            _evaluator.Results["total"] = new ExpressionResult { Error = "'total' is not declared." };

            Assert.False(await Pauses(Record("1.2")));
            Assert.True(await Pauses(Record("1.3")));
            Assert.Equal(new[] { "Ann", "'total' is not declared." }, _log);
        }

        [Fact]
        public async Task A_step_pauses_at_the_next_activity_and_a_break_context_pauses_once_at_its_activity()
        {
            var current = Record("1.2");
            _breaks.SetPauseCondition(PauseConditionType.OnActivityChanged, current);
            Assert.False(await Pauses(Record("1.2", Closed)));
            Assert.True(await Pauses(Record("1.3")));

            _breaks.SetPauseCondition(PauseConditionType.OnNone);
            _breaks.BreakContext = new WorkflowContext(Workflow, "1.4");
            Assert.False(await Pauses(Record("1.3")));
            Assert.True(await Pauses(Record("1.4")));
            Assert.Null(_breaks.BreakContext);
            Assert.False(await Pauses(Record("1.4")));
        }
    }
}
