/*
 * An exception type for design view model failures, with the standard constructors, including the
 * protected one used for serialization.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace System.Activities.DesignViewModels
{
    [Serializable]
    [ExcludeFromCodeCoverage]
    public class DesignViewModelException : Exception
    {
        public DesignViewModelException()
        { }

        protected DesignViewModelException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        public DesignViewModelException(string message) : base(message) { }

        public DesignViewModelException(string message, Exception innerException) : base(message, innerException) { }
    }
}
