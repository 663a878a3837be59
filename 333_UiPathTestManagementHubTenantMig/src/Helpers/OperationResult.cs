/*
 * A pass or fail outcome that can be built only through its two factories, because the constructor
 * is private. A success carries an empty Error string; a failure carries the given message.
 */
namespace UiPath.TestManagementHub.TenantMigration.Abstractions.Helpers;

public class OperationResult
{
    private OperationResult(bool success, string error)
    {
        Success = success;
        Error = error;
    }
    public bool Success { get; }
    public string Error { get; }
    
    public static OperationResult Successful()
    {
        return new OperationResult(true, string.Empty);
    }

    public static OperationResult Failure(string error)
    {
        return new OperationResult(false, error);
    }
}
