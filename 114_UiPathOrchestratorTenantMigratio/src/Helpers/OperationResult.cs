namespace UiPath.Orchestrator.TenantMigrations.Helpers;

/// <summary>
/// Outcome of a migration step: success, or the error that stopped it.
/// </summary>
public class OperationResult
{
    protected OperationResult(bool success, string error)
    {
        Success = success;
        Error = error;
    }

    public bool Success { get; }

    public string Error { get; }

    public static OperationResult Successful() => new(true, string.Empty);

    public static OperationResult Failure(string error) => new(false, error);
}

/// <summary>
/// Outcome of a migration step that yields a value on success.
/// </summary>
public class OperationResult<T> : OperationResult
{
    private OperationResult(bool success, string error, T value)
        : base(success, error)
    {
        Value = value;
    }

    public T Value { get; }

    public static OperationResult<T> Successful(T value) => new(true, string.Empty, value);

    public static new OperationResult<T> Failure(string error) => new(false, error, default);
}
