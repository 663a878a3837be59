/*
 * CheckTrue and CheckFalse throw this exception when an assertion fails. The protected constructor
 * supports deserialization, which the Serializable attribute relies on.
 */
using System;
using System.Runtime.Serialization;

namespace UiPath.Core.Activities
{
    [Serializable]
    public class CheckpointException : Exception
    {
        public CheckpointException()
        {
        }

        public CheckpointException(string message) : base(message)
        {
        }

        protected CheckpointException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
