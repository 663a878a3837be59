namespace UiPath.ResourceCatalogService.Core.Exceptions;

/// <summary>
/// The catalog's error codes.
/// </summary>
public enum ErrorCode
{
    InvalidInput,
}
