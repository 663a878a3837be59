/*
 * Exception carrying a caller-chosen error code and an optional payload object. Both constructors
 * overwrite the "0004" initializer, so that default is never observed. Create builds the message
 * from a resource key and arguments via LocalizableMessage.
 */
using System;
using UiPath.ResourceBuilder.Localization;

namespace UiPath.ResourceBuilder.Exceptions;

[Serializable]
public class BadRequestException : Exception
{

    public string ErrorCode { get; } = "0004";
    public BadRequestException(string errorCode, string message) : base(message) => ErrorCode = errorCode;

    public BadRequestException(string errorCode, string message, Exception innerException) : base(message, innerException) =>  ErrorCode = errorCode;

    public object ExceptionData { get; set; }

    public static BadRequestException Create(string errorCode, string resource, params object[] parameters)
    {
        return new BadRequestException(errorCode, LocalizableMessage.CreateString(resource, parameters));
    }
}
