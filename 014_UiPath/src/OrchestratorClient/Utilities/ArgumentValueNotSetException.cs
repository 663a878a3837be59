/*
 * Defines an ArgumentException for an argument left without a value, its message built from a
 * resource format string filled with the argument name; the second constructor restores it from
 * serialized data.
 */
using System;
using System.Runtime.Serialization;
using UiPath.Core.Activities.Properties;

namespace UiPath.OrchestratorClient.Utilities
{
    [Serializable]
    public class ArgumentValueNotSetException : ArgumentException
    {
        public ArgumentValueNotSetException(string argumentName)
            : base(string.Format(Resources.ValueNotSetForArgument, argumentName))
        {
            
        }

        public ArgumentValueNotSetException(SerializationInfo info, StreamingContext context)
            :base(info, context)
        {
            
        }
    }
}
