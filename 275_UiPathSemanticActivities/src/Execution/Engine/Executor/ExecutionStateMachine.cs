/*
 * Runs a graph of states using a stack of ExecutionState objects. Each pass takes the top state's
 * next strategy and runs it. On success, it tries that strategy's transitions in order until one
 * succeeds. The destination either ends the run (success or failed state), unwinds the stack to an
 * earlier entry for the same state, or is pushed. Every attempted strategy is recorded as an
 * ExecutionStep, and the result's Path and, on success, a loop-free Trace of strategy ids are
 * built from these steps. A state that runs out of strategies throws.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelemetryClient.Util;

namespace UiPath.Semantic.Activities.Execution.Engine.Executor
{
    using UiPath.Semantic.Activities.Execution.Engine.Contracts;
    using UiPath.Semantic.Activities.Execution.Engine.Executor.Models;
    using UiPath.UIAutomationNext.Logger;

    internal class ExecutionStateMachine : IExecutionStateMachine
    {
        private readonly ExecutionDefinition _executionDefinition;
        private readonly ITaggedLogger _logger;

        public ExecutionStateMachine(ExecutionDefinition executionDefinition, ITaggedLogger logger)
        {
            _executionDefinition = executionDefinition;
            _logger = logger;
        }

        public async Task<ExecutionResult> ExecuteAsync(string startState, IExecutionContext context, IExecutionOptions options, CancellationToken token)
        {
            var result = new ExecutionResult();
            // Reorders the shared definition before the start state is looked up; Trace is null
            // when options is null.
            _executionDefinition.OrderFromTrace(options?.Trace);

            var startStateDefinition = _executionDefinition.GetState(startState);
            if (startStateDefinition == null)
            {
                throw new InvalidOperationException("StartState not found");
            }

            var executionSteps = new List<ExecutionStep>();
            var executionStack = new Stack<ExecutionState>();
            executionStack.Push(new ExecutionState(startStateDefinition));

            var stopWatch = Stopwatch.StartNew();
            // The stack never empties here, because backtracking keeps the matching entry, so the
            // loop ends through the break on a final state or through an exception.
            while (executionStack.Any())
            {
                var currentState = executionStack.Peek();
                _logger?.Debug?.Write($"[State] '{currentState.StateDefinition.State}'");

                // Each pass consumes one strategy of the top state; a failed strategy or
                // transition leaves that state on top, so the next pass tries its following
                // strategy.
                if (!currentState.NextStrategy())
                {
                    // No strategies were executed for this state, which means it now does not have any valid transitions
                    throw new InvalidOperationException($"State '{currentState.StateDefinition.State}' did not transition at the end.");
                }

                // Check if cancelled
                token.ThrowIfCancellationRequested();

                var step = new ExecutionStep(currentState.StateDefinition, currentState.StrategyDefinition);
                executionSteps.Add(step);

                // The step is recorded before running, so failed attempts also appear in Path.
                step.StrategySuccessful = await ExecuteStrategy(currentState, context, token);

                if (!step.StrategySuccessful)
                {
                    continue;
                }

                // Check if cancelled
                token.ThrowIfCancellationRequested();

                var nextState = await ExecuteTransitions(currentState, context, token);

                step.TransitionSuccessful = nextState != null;

                if (!step.TransitionSuccessful)
                {
                    continue;
                }

                // Also sets result.IsSuccessful depending on whether the destination is the
                // success or the failed state.
                if (IsExecutionDone(nextState, result))
                {
                    break;
                }

                // Example: stack A,B,C and a transition to A pops C and B, and A resumes with its
                // remaining strategies rather than restarting. A transition that stays in C keeps
                // the existing C, discards the new instance, and C continues with its next
                // strategy.
                if (!TryBacktrackToState(nextState, executionStack))
                {
                    executionStack.Push(nextState);
                }
            }

            result.Duration = stopWatch.Elapsed;
            _logger?.Debug?.Write($"Done execution. Took: {result.Duration:c}");

            // Every attempted step is included, failed ones too, with blank ids dropped.
            result.Path.AddRange(GetExecutionPath(executionSteps));

            if (result.IsSuccessful)
            {
                result.Trace.AddRange(GetExecutionSteps(executionSteps));
            }

            return result;
        }

        private async Task<bool> ExecuteStrategy(ExecutionState currentState, IExecutionContext context, CancellationToken token)
        {
            var strategyStopWatch = Stopwatch.StartNew();
            var success = await currentState.GetStrategy(context.ServiceResolver).ExecuteAsync(context, token);
            _logger?.Debug?.Write($"  [Strategy] '{currentState.StrategyDefinition.Strategy.ValueType.Name}' ({currentState.StrategyDefinition.GetId()}). Took {strategyStopWatch.Elapsed:c}");

            if (success)
            {
                return true;
            }

            _logger?.Verbose?.Write($"         - No transition will be executed");
            return false;
        }

        private async Task<ExecutionState> ExecuteTransitions(ExecutionState currentState, IExecutionContext context, CancellationToken token)
        {
            // A strategy with no transitions cannot move on even when it succeeds.
            if (!currentState.StrategyDefinition.Transitions.Any())
            {
                _logger?.Verbose?.Write($"         - No transition found");
                return null;
            }

            // The first pass reads the enumerator at its current position, which may yield no
            // transition; in that case the loop simply advances with NextTransition.
            do
            {
                var transition = currentState.GetTransition(context.ServiceResolver);
                if (transition != null)
                {
                    token.ThrowIfCancellationRequested();

                    var success = await transition.ExecuteAsync(context, token);
                    _logger?.Verbose?.Write($"        [Transition] ({success}) {currentState.TransitionDefinition} ");

                    if (success)
                    {
                        // The first successful transition wins and later ones are not tried.
                        return GetNextExecutionState(currentState, currentState.TransitionDefinition);
                    }
                }
            }
            while (currentState.NextTransition());

            _logger?.Verbose?.Write($"        No valid transition Found.");

            return null;
        }

        private ExecutionState GetNextExecutionState(ExecutionState currentState, TransitionDefinition transition)
        {
            // An empty or whitespace destination means staying in the current state; an unknown
            // name throws below.
            var nextState = currentState.StateDefinition;
            if (!string.IsNullOrWhiteSpace(transition.DestinationState))
            {
                nextState = _executionDefinition.GetState(transition.DestinationState);
            }

            if (nextState == null)
            {
                throw new InvalidOperationException($"Cannot find state to transition: '{transition.DestinationState}'");
            }

            return new ExecutionState(nextState);
        }

        /// <summary>
        /// Builds the Trace. Successful non-end steps are folded in with AddStepToTrace, so
        /// revisiting a state cuts away everything recorded after its earlier entry.
        /// </summary>
        private static IEnumerable<string> GetExecutionSteps(List<ExecutionStep> executionPath)
        {
            var executionTrace = new List<ExecutionStep>();
            executionPath
                .Where(step => step.StrategySuccessful && step.StrategyDefinition is not EndStrategyDefinition)
                .ForEach(step => AddStepToTrace(executionTrace, step));
            var endStep = executionPath.LastOrDefault(e => e.StrategyDefinition is EndStrategyDefinition);
            // The end step matters only when the trace is non-empty and its last entry belongs to
            // a different state object.
            if (endStep != null &&
                executionTrace.Any() &&
                !ReferenceEquals(executionTrace.Last().StateDefinition, endStep.StateDefinition))
            {
                AddStepToTrace(executionTrace, endStep);
                // Adding and then removing the end step keeps only its cutting effect: entries
                // from an earlier step with the same state name onward are dropped, and the end
                // step itself is not kept in the trace.
                executionTrace.Remove(endStep);
            }

            return executionTrace.Select(es => es.StrategyDefinition.GetId());
        }

        private static IEnumerable<string> GetExecutionPath(List<ExecutionStep> executionSteps)
        {
            return executionSteps
                .Select(step => step.StrategyDefinition.GetId())
                .Where(s => !string.IsNullOrWhiteSpace(s));
        }

        private static bool IsExecutionDone(ExecutionState nextState, ExecutionResult result)
        {
            // The success state is checked first.
            if (SuccessStateDefinition.IsState(nextState.StateDefinition))
            {
                result.IsSuccessful = true;
                return true;
            }

            if (FailedStateDefinition.IsState(nextState.StateDefinition))
            {
                result.IsSuccessful = false;
                return true;
            }

            return false;
        }

        private static bool TryBacktrackToState(ExecutionState nextState, Stack<ExecutionState> currentExecutionStack)
        {
            // Returns false without touching the stack when the state is not on it; otherwise it
            // pops down to the topmost matching entry.
            if (!currentExecutionStack.Any(es => ReferenceEquals(es.StateDefinition, nextState.StateDefinition)))
            {
                return false;
            }

            while (!ReferenceEquals(currentExecutionStack.Peek().StateDefinition, nextState.StateDefinition))
            {
                currentExecutionStack.Pop();
            }

            return true;
        }

        /// <summary>
        /// Matches by state name. Example: adding a step for B to trace [A,B,C] removes B and C,
        /// giving [A, new B].
        /// </summary>
        internal static void AddStepToTrace(List<ExecutionStep> trace, ExecutionStep currentStep)
        {
            var index = trace.FindIndex(es => es.StateDefinition.IsSameStateName(currentStep.StateDefinition));
            if (index >= 0)
            {
                var count = trace.Count - index;
                if (count > 0)
                {
                    trace.RemoveRange(index, count);
                }
            }

            trace.Add(currentStep);
        }
    }
}
