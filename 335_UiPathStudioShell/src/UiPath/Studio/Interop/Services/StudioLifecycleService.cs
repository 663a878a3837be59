using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.Contracts;
using UiPath.Studio.DataBaseServer.Shared.Interfaces;
using UiPath.Studio.Interop.Shared;

namespace UiPath.Studio.Interop.Services;

/// <summary>
/// Owns the terminal-driven database hand-off. For the duration of a handoff it holds exclusive
/// database access on behalf of a borrower process, until that process exits or the terminal releases it.
/// </summary>
internal sealed class StudioLifecycleService : IStudioLifecycleService
{
    private readonly Func<IExclusiveDatabaseAccessExecutor?> _executorFactory;
    private readonly IProcessService _processService;
    private readonly Dictionary<string, Handoff> _handoffs = new();

    public StudioLifecycleService(Func<IExclusiveDatabaseAccessExecutor?> _executorFactory, IProcessService _processService)
    {
        this._executorFactory = _executorFactory;
        this._processService = _processService;
    }

    // Superseded by the AcquireDatabaseAccess/ReleaseDatabaseAccess handoff; kept as a no-op.
    public Task<bool> PauseDatabaseAccess() => Task.FromResult(false);

    /// <summary>
    /// Joins an existing handoff with the same id instead of starting a second one, so a retried
    /// call never enters exclusive access twice. A different borrower reusing an id gets false.
    /// </summary>
    public async Task<bool> AcquireDatabaseAccess(string handoffId, int borrowerProcessId)
    {
        if (string.IsNullOrWhiteSpace(handoffId))
        {
            throw handoffId is null ? new ArgumentNullException(nameof(handoffId)) : new ArgumentException("The value cannot be empty or white space.", nameof(handoffId));
        }

        Handoff handoff;
        lock (_handoffs)
        {
            if (_handoffs.TryGetValue(handoffId, out var existing))
            {
                // Retry of an in-flight acquire (e.g. a lost reply) — join it, but only for the same borrower.
                if (existing.BorrowerProcessId != borrowerProcessId)
                    return false;
                handoff = existing;
            }
            else
            {
                // Called under the lock so two concurrent first calls cannot both create an
                // executor and register the same id.
                var executor = _executorFactory();
                if (executor is null)
                    return false;

                // The run delegate is wrapped in a Lazy so the handoff is registered before any
                // work starts, and forcing Completion from several callers starts it only once.
                handoff = new Handoff(borrowerProcessId,
                    h => RunHandoffAsync(handoffId, h, executor));
                _handoffs.Add(handoffId, handoff);
            }
        }

        // Forced outside the lock; RunHandoffAsync's finally takes the same lock to remove the
        // entry.
        _ = handoff.Completion.Value; // start it
        return await handoff.Acquired.Task.ConfigureAwait(false); // fires once exclusive access is held
    }

    /// <summary>
    /// Unknown ids return true, so releasing twice or after the borrower exited is harmless.
    /// </summary>
    public async Task<bool> ReleaseDatabaseAccess(string handoffId)
    {
        Handoff? handoff;
        lock (_handoffs)
        {
            if (!_handoffs.TryGetValue(handoffId, out handoff))
                return true; // unknown/already finished — nothing to do
        }

        // Release is signalled before awaiting Completion; the result is the handoff's own
        // outcome, false when it failed or the borrower was already gone.
        handoff.Released.TrySetResult(true);
        return await handoff.Completion.Value.ConfigureAwait(false);
    }

    // Enters exclusive database access, signals that it is held, then waits until the borrower process
    // exits or the terminal releases the handoff.
    private async Task<bool> RunHandoffAsync(string id, Handoff handoff, IExclusiveDatabaseAccessExecutor executor)
    {
        try
        {
            using var process = _processService.GetProcessById(handoff.BorrowerProcessId);
            using var watch = new CancellationTokenSource();
            // The exit watch is started before entering exclusive access so a borrower that dies
            // while we wait for access still ends the handoff.
            var exited = process.WaitForExitAsync(watch.Token);

            try
            {
                if (exited.IsCompleted)
                    return false; // borrower already gone — nothing to hand off

                return await executor.ExecuteWithExclusiveDatabaseAccess(async () =>
                {
                    handoff.Acquired.TrySetResult(true);
                    // The outer await picks whichever finished first; the inner await surfaces a
                    // fault from it, and the catch below turns that into false.
                    await (await Task.WhenAny(handoff.Released.Task, exited).ConfigureAwait(false)).ConfigureAwait(false);
                    return true;
                }, CancellationToken.None).ConfigureAwait(false);
            }
            finally
            {
                // Cancelling and then awaiting the watcher keeps its wait from outliving the
                // disposed process and token source.
                watch.Cancel(); // stop the watcher

                try
                {
                    await exited.ConfigureAwait(false);
                }
                catch (OperationCanceledException) when (watch.IsCancellationRequested)
                {
                    // expected
                }
            }
        }
        catch (Exception ex)
        {
            Trace.TraceWarning($"Database handoff {id} failed: {ex}");
            return false;
        }
        finally
        {
            // Unblock the acquirer on every failure path.
            handoff.Acquired.TrySetResult(false);

            // Removed only after the run ends, so a retry during the handoff joins it rather than
            // starting anew.
            lock (_handoffs)
                _handoffs.Remove(id);
        }
    }

    private sealed class Handoff
    {
        public Handoff(int borrowerProcessId, Func<Handoff, Task<bool>> run)
        {
            BorrowerProcessId = borrowerProcessId;
            // Passes this instance to run, which needs Acquired and Released; a plain constructor
            // argument could not refer to the object being built.
            Completion = new Lazy<Task<bool>>(() => run(this));
        }

        public int BorrowerProcessId { get; }

        // Signalled once exclusive database access is held.
        public TaskCompletionSource<bool> Acquired { get; } =
            new(TaskCreationOptions.RunContinuationsAsynchronously);

        // Signalled by the terminal when it is done with the database.
        public TaskCompletionSource<bool> Released { get; } =
            new(TaskCreationOptions.RunContinuationsAsynchronously);

        public Lazy<Task<bool>> Completion { get; }
    }
}
