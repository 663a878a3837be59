using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;

namespace UiPath.ClipboardAI.Services;

/// <summary>
/// The context of the operation in progress, as the strategy set at start gives it. Before the strategy is set,
/// one empty context stands (so that early callers can still read and change it).
/// </summary>
internal class OperationContextService : IOperationContextService
{
    private IOperationContextStrategy _strategy = new SyncOperationContextStrategy(new OperationContext());

    public void Initialize(IOperationContextStrategy strategy) => _strategy = strategy ?? throw new ArgumentNullException(nameof(strategy));

    public OperationContext GetCurrentContext() => _strategy.GetCurrentContext();
}

/// <summary>
/// Makes the program's operation context strategies.
/// </summary>
internal class OperationContextStrategyFactory : IOperationContextStrategyFactory
{
    public IOperationContextStrategy CreateSyncStrategy(OperationContextParameters parameters) =>
        new SyncOperationContextStrategy(new OperationContext
        {
            Consumer = parameters.Consumer,
            SessionId = parameters.SessionId,
            ProcessName = parameters.ProcessName,
            TargetFramework = parameters.TargetFramework,
            JobId = parameters.JobId,
            FolderId = parameters.FolderId,
            InitiatedBy = parameters.InitiatedBy,
        });
}

/// <summary>
/// One context shared by every operation of the program (they run one after the other).
/// </summary>
internal class SyncOperationContextStrategy : IOperationContextStrategy
{
    private readonly OperationContext _context;

    public SyncOperationContextStrategy(OperationContext context)
    {
        _context = context;
    }

    public OperationContext GetCurrentContext() => _context;
}
