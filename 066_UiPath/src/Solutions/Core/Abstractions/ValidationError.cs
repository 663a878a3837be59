/*
 * Carries an error code, a message and optional extra data from validation. ResourceError attaches
 * the resource's kind, name and key as that data.
 */
namespace UiPath.Solutions.Core.Abstractions;

public class ValidationError
{
    public ValidationError(string errorCode, string message, object? data = null)
    {
        this.ErrorCode = errorCode;
        this.Message = message;
        this.Data = data;
    }

    public string ErrorCode { get; }

    public string Message { get; }

    public object? Data { get; }

    /// <summary>
    /// Packs the three resource fields into a ResourceValidationErrorData instance, which becomes
    /// Data.
    /// </summary>
    public static ValidationError ResourceError(string errorCode, string message, string resourceKind, string resourceName, string resourceKey)
    {
        return new ValidationError(errorCode, message, new ResourceValidationErrorData(resourceKind, resourceName, resourceKey));
    }
}
