/*
 * A contract that computes how long to wait before retrying, from the retry arguments.
 */
using System;

namespace UiPath.Scheduler.Core.BackgroundTasks;

public interface IBackgroundTaskRetryPolicy
{
    TimeSpan GetRetryInterval(RetryPolicyArgs args);
}
