/*
 * Runs one schema detection request in the background and exposes its progress, outcome and
 * cancellation to callers. Run starts the work on the thread pool and keeps the request so Retry
 * can replay it after completion, and WaitAsync lets callers await it. On every exit path the body
 * stores a schema context in Result, then clears IsRunning and raises Completed.
 */
using UiPath.Semantic.Activities.Exceptions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Models.Contracts;
using UiPath.Semantic.Activities.Services.Contracts;

namespace UiPath.ClipboardAI.Services;

internal class SchemaDetectionOperation : ISchemaDetectionOperation
{
    private readonly ISchemaDetectionService _schemaDetectionService;

    private Task? _operation;
    private CancellationTokenSource? _cancellationTokenSource;
    private IDetectSchemaRequest? _request;

    public SchemaDetectionOperation(ISchemaDetectionService schemaDetectionService)
    {
        _schemaDetectionService = schemaDetectionService;
    }

    public event EventHandler<EventArgs>? Completed;

    public bool IsRunning { get; private set; }
    public bool IsDone => _operation != null && _operation.IsCompleted;
    /// <summary>
    /// Null until the background work stores a context, so read it only after Completed or
    /// WaitAsync.
    /// </summary>
    public ISchemaContext Result { get; private set; } = null!;
    public DetectionTypeData DetectionTypeData => _request?.DetectionTypeData!;

    public void Run(IDetectSchemaRequest request)
    {
        if (IsRunning || IsDone)
            throw new InvalidOperationException();
        
        _request = request;
        _operation = RunOperation(request);
    }

    /// <summary>
    /// Allowed only after the previous run has finished. Clearing _operation makes IsDone false, so
    /// Run's guard passes and the stored request is replayed with a new token source.
    /// </summary>
    public void Retry()
    {
        if (!IsDone)
            throw new InvalidOperationException();
        
        _operation = null;
        Run(_request!);
    }

    /// <summary>
    /// The token cancels only this wait and not the detection, which Cancel stops. A faulted run
    /// rethrows its exception here.
    /// </summary>
    public async Task WaitAsync(CancellationToken token)
    {
        await _operation!.WaitAsync(token);
    }

    public void Cancel()
    {
        _cancellationTokenSource?.Cancel();
        _cancellationTokenSource?.Dispose();
        _cancellationTokenSource = null;
    }

    private Task RunOperation(IDetectSchemaRequest request)
    {
        _cancellationTokenSource = new CancellationTokenSource();
        var token = _cancellationTokenSource.Token;
        return Task.Run(async () =>
        {
            try
            {
                IsRunning = true;

                var result = await _schemaDetectionService.RunDetectionAsync(request, token);
                Result = result;
            }
            catch (OperationCanceledException e)
            {
                // If Cancel requested this, the task ends normally with a halted context in
                // Result. Any other OperationCanceledException is rethrown as the halted
                // exception.
                var halted = new DetectionHaltedException(request.DetectionTypeData.DetectionType, e);
                Result = SchemaContext.From(request.IndicateElement, new Schema(request.DetectionTypeData) { IndicateElementData = request.IndicateElement }, false, halted);
                
                if(token.IsCancellationRequested)
                    return;
                
                throw halted;
            }
            catch (Exception e)
            {
                Result = SchemaContext.From(request.IndicateElement, new Schema(request.DetectionTypeData) { IndicateElementData = request.IndicateElement }, false, e);
                throw;
            }
            finally
            {
                // Completed is raised inside the task body, so handlers run on a pool thread and
                // may still see IsDone as false.
                IsRunning = false;
                Completed?.Invoke(this, EventArgs.Empty);
            }
        });
    }
}
