/*
 * Keeps a stack of editor states whose top is CurrentState, starting from an initial state that
 * cannot be replaced. Pushing, replacing and reverting are allowed only on the thread that created
 * the manager, read through IEnvironment. States leaving the stack are disposed if they are
 * IDisposable. Pushed states that implement IHasAdvanceState are advanced right after becoming
 * current.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UiPath.Studio.Forms.Models.EditorStates;

namespace UiPath.Studio.Forms.Shared;

public class StateManager<TState>
{
    public IList<TState> StateStack { get; } = new List<TState>();
    private readonly int _associatedThreadId;
    private readonly IEnvironment _environment;

    public StateManager(TState initialState, IEnvironment environment)
    {
        StateStack.Add(initialState);
        CurrentState = initialState;
        _environment = environment;
        _associatedThreadId = _environment.CurrentManagedThreadId;
    }

    public TState CurrentState { get; private set; }

    public void PushState(TState state)
    {
        AssertThread();
        PushStateInternal(state);
    }

    public void ReplaceState(TState oldState, TState newState)
    {
        AssertThread();
        ReplaceStateInternal(oldState, newState);
    }

    private void AssertThread()
    {
        if (_environment.CurrentManagedThreadId != _associatedThreadId)
            throw new InvalidOperationException($"{nameof(StateManager<TState>)} is associated with thread {_associatedThreadId}. Current thread is {_environment.CurrentManagedThreadId}");
    }

    public void RevertToState<T>() where T : TState
    {
        AssertThread();
        // Keeps the lowest state of type T and pops everything above it, top first. For a stack
        // [A, B, C, D] where B and D match T, D and then C are removed and CurrentState becomes B.
        // First throws if no state matches.
        var stateOfTypeT = StateStack.OfType<T>().First();
        var indexOfStateToKeep = StateStack.IndexOf(stateOfTypeT);
        for (var i = StateStack.Count - 1; i > indexOfStateToKeep; i--)
        {
            var state = StateStack.ElementAt(i);
            StateStack.RemoveAt(i);
            (state as IDisposable)?.Dispose();
        }

        CurrentState = StateStack.Last();
    }

    private void PushStateInternal(TState state)
    {
        StateStack.Add(state);
        CurrentState = state;
        if (state is IHasAdvanceState advanceState)
            advanceState.Advance();
    }

    private void ReplaceStateInternal(TState oldState, TState newState)
    {
        var index = StateStack.IndexOf(oldState);
        // Index 0 is the initial state; an oldState that is not on the stack gives -1 and fails
        // the last-state check.
        if (index == 0)
            throw new InvalidOperationException("Cannot replace initial state");
        if (index != StateStack.Count - 1)
            throw new InvalidOperationException($"Can only replace last state");
        StateStack.Remove(oldState);
        (oldState as IDisposable)?.Dispose();
        PushStateInternal(newState);
    }
}
