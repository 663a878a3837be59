/*
 * Signals that saving failed because of an optimistic concurrency conflict; the parameterless
 * constructor supplies a fixed message, and the others take a message and an optional inner
 * exception.
 */
using System;

namespace UiPath.Orchestrator.Core.Exceptions
{
    [Serializable]
    public class ConcurrencyViolationException : Exception
    {
        public ConcurrencyViolationException()
            :
                base("Changes cannot be saved due to a optimistic concurrency violation")
        {
        }

        public ConcurrencyViolationException(string message)
            : base(message)
        {
        }

        public ConcurrencyViolationException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
