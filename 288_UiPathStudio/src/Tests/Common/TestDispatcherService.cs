/*
 * Stands in for a UI dispatcher in tests by running every invoked delegate at once on the calling
 * thread. Each invoke overload records which operation and options were used in State. It then
 * raises DispatcherBeforeActionInvoked and runs the delegate while CurrentThreadIsDispatcher
 * reports true. Afterwards it raises DispatcherActionInvoked and clears State. The exception is
 * the Func<Task> BeginInvokeAsync overloads, which leave State holding the started task so a test
 * can await it. Tasks started through ExecuteAsync are tracked until they finish so
 * WaitActiveAsyncInvokes can await every one still pending.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using UiPath.Studio.Contracts.Desktop.MVVM;

namespace UiPath.Studio.Tests.Common;

public sealed class TestDispatcherService : IDispatcherService, IDisposable
{
	/// <summary>
	/// Maps sequence ids from _idGen to the inner tasks started by ExecuteAsync. Each entry is
	/// removed in a finally once its task ends.
	/// </summary>
	private readonly ConcurrentDictionary<int, Task> _activeTasks = new();
	private readonly bool _simulatePushFrame;
	/// <summary>
	/// Set while a delegate runs, and for async delegates it stays set until the awaited task
	/// completes, not just its synchronous part.
	/// </summary>
	private bool _isDispatcher;
	private int _idGen = 0;
	public TestDispatcherService() : this(false) { }

	public TestDispatcherService(bool simulatePushFrame)
	{
		// When false, PushFrame throws NotImplementedException; when true, it returns without
		// doing anything.
		_simulatePushFrame = simulatePushFrame;
	}
	/// <summary>
	/// Describes the latest invoke call. It is null after synchronous invokes, after async
	/// InvokeAsync completes, and after WaitActiveAsyncInvokes.
	/// </summary>
	public TestDispatcherState State { get; set; }
	public event DispatcherUnhandledExceptionEventHandler? DispatcherUnhandledException;
	public event EventHandler DispatcherBeforeActionInvoked;
	public event EventHandler DispatcherActionInvoked;

	public void BeginInvokeAsync(Func<Task> action)
	{
		State = new TestDispatcherState { Operation = TestDispatcherOperation.BeginInvokeAsync };
		NotifyBeforeActionInvoked();
		State.Task = ExecuteAsync(action);
		// Passing false keeps State, so State.Task can be awaited later. The after-event fires
		// once the delegate has started, which may be before its task finishes.
		NotifyActionInvoked(false);
	}

	public void BeginInvokeAsync(Action action)
	{
		State = new TestDispatcherState { Operation = TestDispatcherOperation.BeginInvokeAsync };
		InvokeInternal(action);
	}

	public void BeginInvokeAsync(Func<Task> action, DispatcherPriority priority)
	{
		State = new TestDispatcherState { Operation = TestDispatcherOperation.BeginInvokeAsync, Priority = priority };
		NotifyBeforeActionInvoked();
		State.Task = ExecuteAsync(action);
		NotifyActionInvoked(false);
	}

	public void BeginInvoke(Action action, bool onlyBeginInvokeWhenNoAccess = true)
	{
		// The flag is only recorded in State for tests to inspect, and the action runs regardless.
		State = new TestDispatcherState { Operation = TestDispatcherOperation.BeginInvoke, OnlyInvokeWhenNoAccess = onlyBeginInvokeWhenNoAccess };
		InvokeInternal(action);
	}

	public void BeginInvoke(Action action, DispatcherPriority priority)
	{
		State = new TestDispatcherState { Operation = TestDispatcherOperation.BeginInvoke, Priority = priority };
		InvokeInternal(action);
	}
	public bool CurrentThreadIsDispatcher()
	{
		return _isDispatcher;
	}
	public void EnsureConfigurationContext() { }
	public async Task WaitActiveAsyncInvokes()
	{
		// Awaits a snapshot of the tracked tasks, so tasks started afterwards aren't awaited. If
		// any awaited task faults, WhenAll throws and State is left as it was.
		await Task.WhenAll(_activeTasks.Values.ToArray());
		State = null;
	}

	public void Invoke(Action action)
	{
		State = new TestDispatcherState { Operation = TestDispatcherOperation.Invoke };
		InvokeInternal(action);
	}

	public void Invoke(Action action, bool onlyInvokeWhenNoAccess = true)
	{
		State = new TestDispatcherState { Operation = TestDispatcherOperation.Invoke, OnlyInvokeWhenNoAccess = onlyInvokeWhenNoAccess };
		InvokeInternal(action);
	}

	public void Invoke(Action action, DispatcherPriority priority)
	{
		State = new TestDispatcherState { Operation = TestDispatcherOperation.Invoke, Priority = priority };
		InvokeInternal(action);
	}

	public Task InvokeAsync(Action action)
	{
		State = new TestDispatcherState { Operation = TestDispatcherOperation.InvokeAsync };
		// The action has already run, so any exception is thrown from this call rather than
		// carried by the returned task.
		InvokeInternal(action);
		return Task.CompletedTask;
	}
	public Task InvokeAsync(Delegate method, params object[] args)
	{
		State = new TestDispatcherState { Operation = TestDispatcherOperation.InvokeAsync };
		NotifyBeforeActionInvoked();
		// DynamicInvoke discards the return value, and an exception thrown by the method reaches
		// the caller wrapped in TargetInvocationException.
		Execute(() => method.DynamicInvoke(args));
		NotifyActionInvoked();
		return Task.CompletedTask;
	}

	public Task InvokeAsync(Func<Task> func, DispatcherPriority dispatcherPriority)
	{
		// Forwards without the priority, so State records no Priority for this call, unlike the
		// Func<Task<T>> priority overload.
		return InvokeAsync(func);
	}

	public Task<T> InvokeAsync<T>(Func<T> func)
	{
		State = new TestDispatcherState { Operation = TestDispatcherOperation.InvokeAsync };
		T result = default;
		NotifyBeforeActionInvoked();
		Execute(() => { result = func(); });
		NotifyActionInvoked();
		// The returned task is already complete, and an exception from func escapes synchronously
		// instead.
		return Task.FromResult(result);
	}

	public async Task<T> InvokeAsync<T>(Func<Task<T>> func)
	{
		State = new TestDispatcherState { Operation = TestDispatcherOperation.InvokeAsync };
		NotifyBeforeActionInvoked();
		var result = await ExecuteAsync(func);
		NotifyActionInvoked();
		return result;
	}

	public async Task InvokeAsync(Func<Task> func)
	{
		State = new TestDispatcherState { Operation = TestDispatcherOperation.InvokeAsync };
		NotifyBeforeActionInvoked();
		await ExecuteAsync(func);
		NotifyActionInvoked();
	}

	public void PushFrame(DispatcherFrame frame)
	{
		if (!_simulatePushFrame)
		{
			throw new NotImplementedException();
		}
	}
	public Task<bool> ShutdownAsync() => Task.FromResult(true);

	public void OnDispatcherUnhandledException(DispatcherUnhandledExceptionEventArgs e)
	{
		DispatcherUnhandledException?.Invoke(this, e);
	}
	#region Helpers
	/// <summary>
	/// The finally resets the flag even when the action throws.
	/// </summary>
	private void Execute(Action action)
	{
		try
		{
			_isDispatcher = true;
			action();
		}
		finally
		{
			_isDispatcher = false;
		}
	}
	private async Task ExecuteAsync(Func<Task> action)
	{
		// The id is taken before the action runs. If the action throws before returning a task,
		// nothing is registered and TryRemove finds nothing.
		var taskId = _idGen++;
		try
		{
			_isDispatcher = true;
			var t = action();
			// The inner task is registered, not this wrapper, so WaitActiveAsyncInvokes awaits the
			// caller's own work.
			_activeTasks[taskId] = t;
			await t;
		}
		finally
		{
			_isDispatcher = false;
			_activeTasks.TryRemove(taskId, out _);
		}
	}

	private async Task<T> ExecuteAsync<T>(Func<Task<T>> action)
	{
		var taskId = _idGen++;
		try
		{
			_isDispatcher = true;
			var t = action();
			_activeTasks[taskId] = t;
			return await t;
		}
		finally
		{
			_isDispatcher = false;
			_activeTasks.TryRemove(taskId, out _);
		}
	}

	public async Task<T> InvokeAsync<T>(Func<Task<T>> func, DispatcherPriority dispatcherPriority)
	{
		State = new TestDispatcherState { Operation = TestDispatcherOperation.InvokeAsync, Priority = dispatcherPriority };
		NotifyBeforeActionInvoked();
		var result = await ExecuteAsync(func);
		NotifyActionInvoked();
		return result;
	}

	private void InvokeInternal(Action action)
	{
		NotifyBeforeActionInvoked();
		Execute(action);
		NotifyActionInvoked();
	}
	private void NotifyBeforeActionInvoked()
	{
		DispatcherBeforeActionInvoked?.Invoke(this, EventArgs.Empty);
	}
	/// <summary>
	/// Only the Func&lt;Task&gt; BeginInvokeAsync overloads pass false.
	/// </summary>
	private void NotifyActionInvoked(bool clearState = true)
	{
		DispatcherActionInvoked?.Invoke(this, EventArgs.Empty);
		if (clearState)
		{
			State = null;
		}
	}
	public void Dispose() { }

	#endregion
}

public static class TestDispatcherExtensions
{
	/// <summary>
	/// Expects the latest dispatcher call to be a Func&lt;Task&gt; BeginInvokeAsync overload. Other
	/// calls leave State null or its Task unset, and awaiting then throws.
	/// </summary>
	public static async Task WaitTestDispatcherTask(this AutoMockTestBase test)
	{
		var dispatcherService = test.Create<IDispatcherService>();
		if (dispatcherService is TestDispatcherService ts)
		{
			await ts.State.Task;
		}
	}
}

/// <summary>
/// Priority and OnlyInvokeWhenNoAccess are nullable, so null means the call didn't pass that
/// option.
/// </summary>
public class TestDispatcherState
{
	public TestDispatcherOperation Operation { get; set; }
	public DispatcherPriority? Priority { get; set; }
	public bool? OnlyInvokeWhenNoAccess { get; set; }
	public Task Task { get; set; }
}
