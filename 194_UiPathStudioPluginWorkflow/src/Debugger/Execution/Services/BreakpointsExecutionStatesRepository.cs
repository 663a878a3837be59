/*
 * Counts hits per breakpoint id and decides whether the current hit should stop execution.
 * Counters persist until Clear. CheckIncrementedHitCounter both increments and tests, so it must
 * be called exactly once per hit.
 */
using System.Collections.Generic;
using UiPath.Studio.Plugin.Workflow.Debugger.Breakpoints.Models;
using UiPath.Studio.Plugin.Workflow.Debugger.Execution.Models;

namespace UiPath.Studio.Plugin.Workflow.Debugger.Execution.Services
{
    public class BreakpointsExecutionStatesRepository
    {
        private readonly Dictionary<string, BreakpointExecutionState> _statesDictionary = new Dictionary<string, BreakpointExecutionState>();

        public void Clear()
        {
            _statesDictionary.Clear();
        }

        public bool CheckIncrementedHitCounter(Breakpoint breakpoint)
        {
            string key = breakpoint?.Id;
            if (string.IsNullOrEmpty(key))
            {
                return false;
            }

            if (!_statesDictionary.TryGetValue(key, out var state))
            {
                state = new BreakpointExecutionState();
                _statesDictionary[key] = state;
            }

            state.HitCounter++;

            // A null ExpectedHitCounter stops on every hit. With 3, hits 1 and 2 return false, hit
            // 3 returns true, and later hits return false again because the counter keeps rising.
            return breakpoint.ExpectedHitCounter == null ||
                   state.HitCounter == breakpoint.ExpectedHitCounter.GetValueOrDefault();
        }
    }
}
