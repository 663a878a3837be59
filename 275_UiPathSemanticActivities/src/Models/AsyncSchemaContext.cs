using UiPath.Semantic.Activities.Models.Contracts;

namespace UiPath.Semantic.Activities.Models;

/// <summary>
/// A schema context whose schema is still being detected in the background.
/// </summary>
internal interface IAsyncSchemaContext : ISchemaContext
{
    /// <summary>Raised when the detection ends (with a schema or with an exception).</summary>
    event EventHandler IsLoadingChanged;

    bool IsLoaded { get; }

    /// <summary>Completes once the detection has ended.</summary>
    Task CompleteAsync(CancellationToken token);

    void Cancel();

    /// <summary>Runs the detection again and completes once it has ended.</summary>
    Task RetryAsync(CancellationToken token);
}

/// <summary>
/// The context of an indication whose schema a detection operation gives: until the operation is done there is no
/// schema and the detection type is the requested one; then the operation's result stands. Never confirmed: a
/// confirmed context is a plain one made from the loaded schema.
/// </summary>
internal class AsyncSchemaContext : IAsyncSchemaContext
{
    private readonly ISchemaDetectionOperation _operation;

    private AsyncSchemaContext(IndicateElementData indicateData, ISchemaDetectionOperation operation)
    {
        IndicateData = indicateData;
        _operation = operation;
        _operation.Completed += OnOperationCompleted;
    }

    public event EventHandler IsLoadingChanged;

    public IndicateElementData IndicateData { get; }

    public Schema Schema => _operation.IsDone ? _operation.Result?.Schema : null;

    public Exception Exception => _operation.IsDone ? _operation.Result?.Exception : null;

    public DetectionTypeData DetectionTypeData => Schema?.DetectionTypeData ?? _operation.DetectionTypeData;

    public bool IsConfirmed => false;

    public bool IsLoaded => _operation.IsDone;

    public static AsyncSchemaContext From(IndicateElementData indicateData, ISchemaDetectionOperation operation) =>
        new AsyncSchemaContext(indicateData, operation);

    public Task CompleteAsync(CancellationToken token) => _operation.WaitAsync(token);

    public void Cancel() => _operation.Cancel();

    public Task RetryAsync(CancellationToken token)
    {
        _operation.Retry();
        return _operation.WaitAsync(token);
    }

    /// <summary>Stops a detection still running and releases the detected schema.</summary>
    public void Dispose()
    {
        _operation.Completed -= OnOperationCompleted;
        if (!_operation.IsDone)
        {
            _operation.Cancel();
            return;
        }

        _operation.Result?.Dispose();
    }

    private void OnOperationCompleted(object sender, EventArgs e) => IsLoadingChanged?.Invoke(this, EventArgs.Empty);
}
