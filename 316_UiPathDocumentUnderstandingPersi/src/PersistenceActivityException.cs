/*
 * Defines a message-only exception, marked serializable and given the protected constructor that
 * runtime serialization uses to rebuild it.
 */
using System;
using System.Runtime.Serialization;

namespace UiPath.DocumentUnderstanding.Persistence
{
    [Serializable]
    public class PersistenceActivityException : Exception
    {
        public PersistenceActivityException(string message)
            : base(message)
        {
        }

        protected PersistenceActivityException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
