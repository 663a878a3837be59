namespace UiPath.ResourceCatalogService.Core.Exceptions;

/// <summary>
/// Raised when a request conflicts with what the catalog accepts; carries its error code.
/// </summary>
public class BusinessConflictException : Exception
{
    public BusinessConflictException(ErrorCode errorCode, string message) : base(message)
    {
        ErrorCode = errorCode;
    }

    public ErrorCode ErrorCode { get; }
}
