/*
 * Exception whose message names the resource whose lock could not be acquired.
 */
using System;
namespace UiPath.Scheduler.Core.Common;

public class LockAcquireException : Exception
{
    public LockAcquireException(string resourceName) : base($"Failed to acquire lock for resource: {resourceName}")
    {

    }
}
