/*
 * Signals that a save was rejected by a uniqueness constraint. The constructors chain to the
 * message-and-inner form and use a fixed default message when none is given. Only the constructor
 * that takes an entity records the offending object; otherwise Entity stays null.
 */
using System;

namespace UiPath.Orchestrator.Core.Exceptions
{
    [Serializable]
    public class UniquenessViolationException : Exception
    {
        public UniquenessViolationException()
            : this("Changes cannot be saved due to a uniqueness constraint violation", null)
        { }

        public UniquenessViolationException(string message)
            : this(message, null)
        { }

        public UniquenessViolationException(string message, Exception inner)
            : base(message, inner)
        { }

        public UniquenessViolationException(string message, object entity, Exception inner)
            : base(message, inner)
        {
            Entity = entity;
        }

        public object Entity { get; }
    }
}
