using System;
using System.Runtime.Serialization;
using UiPath.TestManager.Provisioner.IdentityServer.Api.LocalizationResources;

namespace UiPath.TestManager.Provisioner.IdentityServer.Api;

/// <summary>
/// Custom exception class to pass further the HTTP error from a api
/// </summary>
[Serializable]
public class HttpException : Exception
{
    public HttpException() : base(strings.GenericHttpError)
    {
    }

    public HttpException(string message) : base(message)
    {
    }

    public HttpException(string message, Exception innerException)
        : base(message, innerException)
    {
    }

    /// <summary>
    /// The base message carries only the status code. The server's own text is appended by Message.
    /// </summary>
    public HttpException(HttpErrorMessage response, System.Net.HttpStatusCode statusCode) :
        base(string.Format(strings.HttpError, statusCode))
    {
        ErrorMessage = response;
        StatusCode = statusCode;
    }

    /// <summary>
    /// Restores ErrorMessage from the "errorMessage" entry that GetObjectData writes.
    /// </summary>
    protected HttpException(SerializationInfo info, StreamingContext context) : base(info, context)
    {
        ErrorMessage = (HttpErrorMessage)info.GetValue("errorMessage", typeof(HttpErrorMessage));
    }

    /// <summary>
    /// Error message from API
    /// </summary>
    public HttpErrorMessage ErrorMessage { get; }

    /// <summary>
    /// Exception message.
    /// Adds the actual error message from API
    /// </summary>
    public override string Message
    {
        // Joins the lines with newlines: the base message, then a header with the server's Message
        // and ErrorMessage when present. For example, a 400 whose body has only ErrorMessage "x"
        // yields three lines.
        get
        {
            var errorMessages = new System.Collections.Generic.List<string>();

            if (!string.IsNullOrEmpty(base.Message))
            {
                errorMessages.Add(base.Message);
            }
                
            if (ErrorMessage != null)
            {
                errorMessages.Add(strings.ErrorMessages);
                if (ErrorMessage.Message != null)
                {
                    errorMessages.Add(ErrorMessage.Message);
                }
                    
                if (ErrorMessage.ErrorMessage != null)
                {
                    errorMessages.Add(ErrorMessage.ErrorMessage);
                }

            }
            return string.Join(Environment.NewLine, errorMessages);;
        }
    }

    /// <summary>
    /// Status code from the response
    /// </summary>
    public System.Net.HttpStatusCode StatusCode { get; }

    /// <summary>
    /// When the exception is serialized, the type's constructor is called, so the exception can be deserialized.
    /// It calls the base class GetObjectData, serializing the exception object in its implementation.
    /// </summary>
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        info.AddValue("errorMessage", ErrorMessage, typeof(string));
        base.GetObjectData(info, context);
    }
}
