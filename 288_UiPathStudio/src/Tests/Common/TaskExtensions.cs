/*
 * Adds awaiting helpers for tests. One asserts that a task ended canceled, and the other fails
 * when a task hasn't finished within a timeout given in milliseconds.
 */
#pragma warning disable CA1062 // Validate arguments of public methods

using System;
using System.Threading.Tasks;
using Shouldly;
namespace UiPath.Studio.Tests.Common;
public static class TaskExtensions
{
	public static async Task ShouldBeCanceledAsync(this Task t)
	{
		try
		{
			await t;
		}
		catch (OperationCanceledException)
		{ }
		// Other exceptions still propagate. A task that completes normally fails this status
		// check.
		t.Status.ShouldBe(TaskStatus.Canceled);
	}

	public static async Task WaitWithTimeout(this Task task, int timeout, string? message = null)
	{
		// A task that faults in time still passes, and on timeout the task keeps running.
		var completedTask = await Task.WhenAny(task, Task.Delay(timeout));
		completedTask.ShouldBe(task, message ?? "waiting the task failed with timeout");
	}
}
#pragma warning restore CA1062
