/*
 * Exception type for business-rule failures raised in view-model code. It has the standard
 * constructors plus the serialization constructor that the Serializable attribute calls for.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace System.Activities.ViewModels
{
    /// <summary>
    /// Business logic exception (meant to be shown during view-model binding)
    /// </summary>
    [ExcludeFromCodeCoverage]
    [Serializable]
    public class ViewModelBusinessException : Exception
    {
        public ViewModelBusinessException()
        {
        }

        public ViewModelBusinessException(string message) : base(message)
        {
        }

        public ViewModelBusinessException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Used by formatter-based serialization to rebuild the exception from its
        /// SerializationInfo.
        /// </summary>
        protected ViewModelBusinessException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
