using System;
using System.Activities;
using System.Activities.Validation;
using System.Net;
using System.Runtime.Serialization;

namespace UiPath.Core.Activities
{
    /// <summary>
    /// An element needed for an action wasn't specified. Usually occurs for synthetic events (click,
    /// text, etc.)
    /// </summary>
    [Serializable]
    public class ElementNotSetException : Exception
    {
        /// <summary>
        /// The message comes from resources, so it follows the resource language.
        /// </summary>
        public ElementNotSetException()
            : base(Properties.Resources.ElementNotSetException)
        {
        }

        public ElementNotSetException(Exception innerException)
            : base(Properties.Resources.ElementNotSetException, innerException)
        {
        }

        /// <summary>
        /// Serialization constructor, used to rebuild the exception from serialized data.
        /// </summary>
        protected ElementNotSetException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// An attempt was made to get text out of an image, and it couldn't be retrieved.
    /// </summary>
    [Serializable] // Do not delete this! For serialization of exceptions in exception handlers (like a Global Handler).
    public class TextNotFoundException : Exception
    {
        public TextNotFoundException()
            : base(Properties.Resources.TextNotFoundMessage)
        {
        }

        protected TextNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// A Web browser for an operation hasn't been specified.
    /// </summary>
    [Serializable] // Do not delete this! For serialization of exceptions in exception handlers (like a Global Handler).
    public class BrowserNotSetException : Exception
    {
        public BrowserNotSetException()
            : base(Properties.Resources.BrowserNotSetMessage)
        {
        }

        protected BrowserNotSetException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// A window target for an operation hasn't been specified.
    /// </summary>
    [Serializable] // Do not delete this! For serialization of exceptions in exception handlers (like a Global Handler).
    public class WindowNotSetException : Exception
    {
        public WindowNotSetException()
            : base(Properties.Resources.WindowNotSetMessage)
        {
        }

        protected WindowNotSetException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// An error communicating with Orchestrator over HTTP.
    /// </summary>
    [Serializable] // Do not delete this! For serialization of exceptions in exception handlers (like a Global Handler).
    public class OrchestratorHttpException : Exception
    {
        /// <summary>
        /// Not read by the serialization constructor, so a deserialized instance keeps the default
        /// value 0. The parameterless constructor leaves it at 0 too.
        /// </summary>
        public HttpStatusCode StatusCode { get; private set; }
        public OrchestratorHttpException()
        {
        }

        protected OrchestratorHttpException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// The only constructor that sets StatusCode.
        /// </summary>
        public OrchestratorHttpException(string message, HttpStatusCode statusCode)
            : base(message)
        {
            this.StatusCode = statusCode;
        }
    }

    /// <summary>
    /// A property needed for an activity wasn't specified.
    /// </summary>
    [Serializable] // Do not delete this! For serialization of exceptions in exception handlers (like a Global Handler).
    public class PropertyNotSetException : ValidationError
    {
        /// <summary>
        /// A validation error rather than an exception. For example, name Image gives the message
        /// "Image must be set".
        /// </summary>
        public PropertyNotSetException(string name)
            : base($"{name} must be set")
        {
        }
    }

    /// <summary>
    /// A registration error occurred.
    /// </summary>
    [Serializable] // Do not delete this! For serialization of exceptions in exception handlers (like a Global Handler).
    public class RegistrationException : Exception
    {
        /// <summary>
        /// The message comes from resources.
        /// </summary>
        public RegistrationException()
            : base(Properties.Resources.RegistrationErrorMessage)
        {
        }

        protected RegistrationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// An activity timeout occurred.
    /// </summary>
    [Serializable] // Do not delete this! For serialization of exceptions in exception handlers (like a Global Handler).
    public class ActivityTimeoutException : Exception
    {
        /// <summary>
        /// The message comes from resources.
        /// </summary>
        public ActivityTimeoutException()
            : base(Properties.Resources.ActivityTimeoutMessage)
        {
        }

        protected ActivityTimeoutException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
