/*
 * An exception that carries two activity-keyed maps: inserted activities paired with a string, and
 * failed ones paired with their exception. Both maps start empty.
 */
using System.Collections.Generic;

namespace System.Activities.ViewModels.Interfaces;

public class InsertIntoWorkflowException : Exception
{
    public InsertIntoWorkflowException()
    {
        Inserted = new Dictionary<Activity, string>();
        Failed = new Dictionary<Activity, Exception>();
    }

    public Dictionary<Activity, string> Inserted { get; init; }
    public Dictionary<Activity, Exception> Failed { get; init; }
}
