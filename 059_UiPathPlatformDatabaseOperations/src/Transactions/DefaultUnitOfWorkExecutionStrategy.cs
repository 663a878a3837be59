namespace UiPath.Platform.DatabaseOperations.Core.Transactions;

/// <summary>
/// The default implementation for <see cref="IUnitOfWorkExecutionStrategy"/>
/// </summary>
public class DefaultUnitOfWorkExecutionStrategy : IUnitOfWorkExecutionStrategy
{
    /// <summary>
    /// Initializes a new instance of the <see cref="DefaultUnitOfWorkExecutionStrategy"/> class.
    /// </summary>
    /// <param name="unitOfWorkProvider">The <see cref="IUnitOfWorkProvider"/> to be used by the strategy.</param>
    public DefaultUnitOfWorkExecutionStrategy(IUnitOfWorkProvider unitOfWorkProvider)
    {
        UnitOfWorkProvider = unitOfWorkProvider;
    }

    /// <summary>
    /// Gets the <see cref="IUnitOfWorkProvider"/> used by this instance.
    /// </summary>
    public IUnitOfWorkProvider UnitOfWorkProvider { get; }

    /// <inheritdoc/>
    public async Task<T> ExecuteWithUowAsync<T>(Func<IUnitOfWork, Task<T>> func,
        IUnitOfWorkOptions? options = null, bool autoComplete = true,
        CancellationToken ct = default, bool requiresNew = false)
    {
        // A unit of work that is already current is joined as it is: its creator completes and
        // disposes it.
        if (!requiresNew && UnitOfWorkProvider.Current is { } current)
        {
            return await func(current);
        }

        // When no options are given the unit of work requires a transaction.
        var uow = options != null ? UnitOfWorkProvider.Create(options) : UnitOfWorkProvider.Create(TransactionOption.Required);
        try
        {
            var ret = await func(uow);

            // Without autoComplete, the caller must call CompleteAsync itself, or Dispose will
            // roll back.
            if (autoComplete)
            {
                await uow.CompleteAsync(ct);
            }

            return ret;
        }
        finally
        {
            // Runs even when func throws, so an uncompleted unit of work is always released and
            // rolled back.
            uow?.Dispose();
        }
    }

    /// <inheritdoc/>
    public Task ExecuteWithUowAsync(Func<IUnitOfWork, Task> func,
        IUnitOfWorkOptions? options = null, bool autoComplete = true,
        CancellationToken ct = default, bool requiresNew = false)
    {
        return ExecuteWithUowAsync<object?>(async uow =>
        {
            await func(uow);
            return null;
        }, options, autoComplete, ct, requiresNew);
    }
}
