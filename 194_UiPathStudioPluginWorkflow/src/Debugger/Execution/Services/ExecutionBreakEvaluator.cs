/*
 * Decides for each tracking record whether execution pauses. It combines user breakpoints, which
 * are checked only before an activity executes, the current step pause condition, and a one-shot
 * break context. Breakpoints can have a condition, a hit-count check through the states
 * repository, and a logged action that may let execution continue. Clear resets hit-count state,
 * switches to OnNone and drops the break context. The initial condition is OnAny, so a new
 * evaluator pauses on its first record until another condition is set.
 */
using System;
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.Common.Services;
using UiPath.Studio.Plugin.Workflow.Debugger.Breakpoints.Models;
using UiPath.Studio.Plugin.Workflow.Debugger.Breakpoints.Services;
using UiPath.Studio.Plugin.Workflow.Debugger.Common.Models;
using UiPath.Studio.Plugin.Workflow.Debugger.Execution.Models;
using UiPath.Studio.Plugin.Workflow.Execution.Services;
using UiPath.Studio.Plugin.Workflow.Robot.Services;
using UiPath.Studio.Plugin.Workflow.Shared.Debugger.Bookmarks.Models;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Logs;
using UiPath.Models;
using UiPath.Studio.Plugin.Workflow.Robot.Models;

namespace UiPath.Studio.Plugin.Workflow.Debugger.Execution.Services
{
    internal class ExecutionBreakEvaluator : IExecutionBreakEvaluator
    {
        private readonly IProjectBreakpointsService _breakpointsService;
        private readonly IExpressionEvaluator _expressionEvaluator;
        private readonly IOutputLoggerService _outputLogger;
        private readonly IExecutionMessagingService _messagingService;
        /// <summary>
        /// Hit-count state lives as long as the evaluator and is reset only by Clear.
        /// </summary>
        private readonly BreakpointsExecutionStatesRepository _breakpointsExecutionStatesRepo = new BreakpointsExecutionStatesRepository();
        private PauseCondition _pauseCondition = new PauseCondition(PauseConditionType.OnAny);

        public ExecutionBreakEvaluator(IProjectBreakpointsService breakpointsService, IExpressionEvaluator expressionEvaluator, IOutputLoggerService outputLogger, IExecutionMessagingService messagingService)
        {
            _breakpointsService = breakpointsService;
            _expressionEvaluator = expressionEvaluator;
            _outputLogger = outputLogger;
            _messagingService = messagingService;
        }

        /// <summary>
        /// When a record's context equals this value, execution pauses. The value is cleared on any
        /// pause, not only when it matches.
        /// </summary>
        public IWorkflowContext BreakContext { get; set; }

        public void Clear()
        {
            _breakpointsExecutionStatesRepo.Clear();
            SetPauseCondition((PauseConditionType.OnNone));

            BreakContext = null;
        }

        public void SetPauseCondition(PauseConditionType condition, ITrackRecord sourceRecord = null)
        {
            _pauseCondition = new PauseCondition(condition, sourceRecord);
        }

        public async Task<bool> ShouldPauseOnRecord(TrackRecord record)
        {
            var context = new WorkflowContext(record.WorkflowFilePath, record.ActivityId);
            var shouldPause = false;

            if (record.IsBeforeExecuting)
            {
                shouldPause = await EvaluateBreakpoint(context);
            }

            // Evaluation short-circuits: if a breakpoint already pauses, the pause condition is
            // not consulted, so the stateful ignore-children flags do not see that record.
            shouldPause = shouldPause || _pauseCondition.ShouldPause(record) || context.Equals(BreakContext);

            if (shouldPause)
            {
                BreakContext = null;
            }

            return shouldPause;
        }

        /// <summary>
        /// Returns true only for an enabled breakpoint whose condition holds (if it has one) and
        /// whose hit-count check passes, unless its action is set to continue. Example: an enabled
        /// breakpoint with a continue-after-action action and a true condition logs its action and
        /// returns false.
        /// </summary>
        private async Task<bool> EvaluateBreakpoint(IWorkflowContext context)
        {
            var breakpoint = _breakpointsService.GetBreakpoint(context);
            var isBreakpoint = breakpoint?.IsEnabled ?? false;
            var shouldContinue = isBreakpoint && breakpoint.HasAction && breakpoint.ShouldContinueAfterAction;

            try
            {
                if (isBreakpoint && breakpoint.HasCondition)
                {
                    isBreakpoint = await EvaluateBreakpointConditionAsync(breakpoint);
                }

                if (isBreakpoint)
                {
                    isBreakpoint = _breakpointsExecutionStatesRepo.CheckIncrementedHitCounter(breakpoint);
                }
            }
            catch (InvalidOperationException e)
            {
                _messagingService.ShowConditionError(breakpoint.ConditionalExpression, e.Message);
                isBreakpoint = true;
                shouldContinue = false;
            }

            if (isBreakpoint && breakpoint.HasAction)
            {
                await EvaluateBreakpointActionAsync(breakpoint);
            }

            return isBreakpoint && !shouldContinue;
        }

        /// <summary>
        /// The result must parse with bool.TryParse, which accepts "true" or "false" in any case.
        /// Anything else, including a null result, throws with the error or value as the message.
        /// </summary>
        private async Task<bool> EvaluateBreakpointConditionAsync(Breakpoint breakpoint)
        {
            var result = true;
            var expressionResult = await _expressionEvaluator.EvaluateExpressionAsync(breakpoint.ConditionalExpression);

            if (!bool.TryParse(expressionResult?.Value, out result))
            {
                throw new InvalidOperationException(expressionResult?.ErrorOrValue);
            }

            return result;
        }

        /// <summary>
        /// Logs the action's value or error at Info level with the current local time.
        /// </summary>
        private async Task EvaluateBreakpointActionAsync(Breakpoint breakpoint)
        {
            var actionResult = await _expressionEvaluator.EvaluateExpressionAsync(breakpoint.ActionExpression);
            _outputLogger.Log(new LogEventArgs(DateTime.Now, actionResult?.ErrorOrValue, UiPath.Models.LogLevel.Info));
        }
    }
}
