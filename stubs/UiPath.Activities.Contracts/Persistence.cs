using System;

namespace UiPath.Activities.Contracts.Persistence
{
    /// <summary>Marks an activity that suspends the workflow (its state is persisted until it resumes).</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class PersistentActivityAttribute : Attribute
    {
    }
}
