/*
 * Tracks progress through one state's strategies, and through the current strategy's transitions,
 * using two enumerators. NextStrategy advances to the next strategy and replaces the transition
 * enumerator with that strategy's transitions. NextTransition then steps through those
 * transitions. StrategyDefinition and TransitionDefinition expose the enumerators' current items,
 * and the Get methods resolve them into runnable objects through the service resolver.
 */
using System.Collections.Generic;
using System.Linq;

namespace UiPath.Semantic.Activities.Execution.Engine.Executor
{
    using UiPath.Semantic.Activities.Execution.Engine.Contracts;
    using UiPath.Semantic.Activities.Execution.Engine.Executor.Models;
    using UiPath.UIAutomationNext.Contracts;

    internal class ExecutionState
    {
        private IEnumerator<StrategyDefinition> _strategyEnumerator;
        private IEnumerator<TransitionDefinition> _transitionEnumerator;

        public ExecutionState(StateDefinition stateDefinition)
        {
            StateDefinition = stateDefinition;

            Initialize();
        }

        public StateDefinition StateDefinition { get; }

        public StrategyDefinition StrategyDefinition => _strategyEnumerator?.Current;

        public TransitionDefinition TransitionDefinition => _transitionEnumerator?.Current;

        public IStrategy GetStrategy(IServiceResolver serviceResolver)
        {
            return StrategyDefinition?.GetStrategy(serviceResolver);
        }

        public ITransition GetTransition(IServiceResolver serviceResolver)
        {
            return TransitionDefinition?.GetTransition(serviceResolver);
        }

        public bool NextStrategy()
        {
            // Reset first, so that once strategies run out TransitionDefinition no longer reports
            // a transition left over from the previous strategy.
            _transitionEnumerator = Enumerable.Empty<TransitionDefinition>().GetEnumerator();
            if (!_strategyEnumerator.MoveNext())
            {
                // No more strategies
                return false;
            }

            // The new enumerator sits before its first item, so callers need NextTransition before
            // Current names a transition; a null current strategy leaves no enumerator at all.
            _transitionEnumerator = _strategyEnumerator.Current?.Transitions.GetEnumerator();
            return true;
        }

        public bool NextTransition()
        {
            // False when transitions are exhausted or there is no transition enumerator.
            return _transitionEnumerator?.MoveNext() ?? false;
        }

        private void Initialize()
        {
            _strategyEnumerator = StateDefinition.Strategies.GetEnumerator();
            _transitionEnumerator = Enumerable.Empty<TransitionDefinition>().GetEnumerator();
        }
    }
}
