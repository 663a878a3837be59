using System;

namespace UiPath.Studio.Contracts
{
    /// <summary>
    /// Named priorities of an implementation; the higher value wins where several are registered for one contract.
    /// </summary>
    public enum ImplementationPriority
    {
        VeryHigh = 100,
        Test = 200
    }

    /// <summary>
    /// Marks an implementation with the priority that decides which one is chosen when several are registered
    /// for the same contract (document factories).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class ImplementationPriorityAttribute : Attribute
    {
        public ImplementationPriorityAttribute(int priority)
        {
            Priority = priority;
        }

        public ImplementationPriorityAttribute(ImplementationPriority priority)
            : this((int)priority)
        {
        }

        public int Priority { get; }
    }
}
