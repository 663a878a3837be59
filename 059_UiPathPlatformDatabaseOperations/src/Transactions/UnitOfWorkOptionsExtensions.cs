/*
 * Configure clones the template and applies the callback only to the copy, so shared templates
 * stay unchanged; a null callback returns a plain copy.
 */
namespace UiPath.Platform.DatabaseOperations.Core.Transactions;

public static class UnitOfWorkOptionsExtensions
{
    public static UnitOfWorkOptions Configure(this UnitOfWorkOptions templateOptions,
        Action<UnitOfWorkOptions>? configure)
    {
        var options = templateOptions.Clone() as UnitOfWorkOptions;

        configure?.Invoke(options!);

        return options!;
    }
}
