/*
 * Derives unit-of-work options from a template by cloning it and applying an optional configure
 * action to the result.
 */
namespace UiPath.Scheduler.Core.Transactions;

public static class UnitOfWorkOptionsExtensions
{
    public static UnitOfWorkOptions Configure(this UnitOfWorkOptions templateOptions, Action<UnitOfWorkOptions> configure)
    {
        // The cast yields null if Clone returns another type, and a null configure returns the
        // clone unchanged.
        var options = templateOptions.Clone() as UnitOfWorkOptions;
        configure?.Invoke(options);
        return options;
    }
}
